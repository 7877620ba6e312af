/*
 * Wraps the challenges API for the UI layer: each public method builds a path suffix or query
 * string and calls the injected HTTP client on the v1/challenges resource. It turns the outcome
 * into a RequestResult, or a bool for MarkAsViewed. Read methods convert the returned DTO to a UI
 * model with Map only when the call succeeded, and leave Data null otherwise. Action methods post
 * with no body, except SaveChallenge, which serializes its DTO to JSON, and they pass the client's
 * ErrorMessage back as ResponseMessage. An exception thrown inside a method is logged through the
 * Log extension and becomes a failed result instead of propagating. The only state is the client
 * set in the constructor, and no method relies on another having been called first.
 */
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BelbeVia.Services
{
    public class ChallengesService : IChallengesService
    {
        /// <summary>
        /// Assigned once in the constructor and used by every method; all requests in this class go
        /// through it.
        /// </summary>
        private readonly ITaldeRexHttpClient _taldeRexHttpClient;

        public ChallengesService(ITaldeRexHttpClient taldeRexHttpClient)
        {
            _taldeRexHttpClient = taldeRexHttpClient;
        }

        /// <summary>
        /// Returns one page of challenges filtered by tags, the ownership flag and a keyword; with
        /// all defaults the query is
        /// ?Sort=Relevant&amp;Page=1&amp;PageSize=10&amp;MyChallenges=False, since C# formats a
        /// bool as True or False.
        /// </summary>
        public async Task<RequestResult<ListResponse<Challenge>>> GetChallenges(int[] tagIds = null, string sortBy = "Relevant",
            int page = 1, int pageSize = 10, bool myChallenges = false, string searchText = "")
        {
            try
            {
                var endpointSuffix = $"?Sort={sortBy}&Page={page}&PageSize={pageSize}&MyChallenges={myChallenges}";
                // Each tag becomes its own TagIds parameter: {3, 7} yields &TagIds=3&TagIds=7.
                // Null adds nothing, while an empty array still appends a bare &TagIds= with no
                // value.
                if (tagIds != null)
                {
                    endpointSuffix += "&TagIds=";
                    endpointSuffix += string.Join("&TagIds=", tagIds);
                }

                // searchText is URL encoded, so characters such as '&', '#' or spaces are escaped
                // in the query string.
                if (!string.IsNullOrEmpty(searchText))
                {
                    endpointSuffix += "&Keyword=" + Uri.EscapeDataString(searchText);
                }

                var apiResult = await _taldeRexHttpClient.Get<ListResponseDto<ChallengeDto>>("v1/challenges", endpointSuffix, true);
                // Map runs only on success, so Data stays null whenever the API reports failure
                // and callers must check IsRequestSuccessful before reading it.
                var result = new RequestResult<ListResponse<Challenge>>
                {
                    Data = apiResult.IsSuccessful ? (apiResult.Data).Map() : null,
                    IsRequestSuccessful = apiResult.IsSuccessful,
                };

                return result;
            }
            catch (Exception e)
            {
                // Exceptions from the client or from Map are logged and reported as a failed
                // request with no data and no message, which callers cannot tell apart from an API
                // failure.
                e.Log();
                return new RequestResult<ListResponse<Challenge>>
                {
                    IsRequestSuccessful = false,
                };
            }
        }

        /// <summary>
        /// Pages through content linked to challenge id, four items per page by default; id 5 and
        /// page 2 give the suffix /5/contents?Page=2&amp;PageSize=4.
        /// </summary>
        public async Task<RequestResult<ListResponse<Content>>> GetRelatedContent(int id, int page = 1, int pageSize = 4)
        {
            try
            {
                var endpointSuffix = $"/{id}/contents?Page={page}&PageSize={pageSize}";

                var apiResult = await _taldeRexHttpClient.Get<ListResponseDto<ContentDto>>("v1/challenges", endpointSuffix, true);
                var result = new RequestResult<ListResponse<Content>>
                {
                    Data = apiResult.IsSuccessful ? (apiResult.Data).Map() : null,
                    IsRequestSuccessful = apiResult.IsSuccessful,
                };

                return result;
            }
            catch (Exception e)
            {
                e.Log();
                return new RequestResult<ListResponse<Content>>
                {
                    IsRequestSuccessful = false,
                };
            }
        }

        /// <summary>
        /// Same pattern as GetRelatedContent, but for stories linked to the challenge.
        /// </summary>
        public async Task<RequestResult<ListResponse<Story>>> GetRelatedStories(int id, int page = 1, int pageSize = 4)
        {
            try
            {
                var endpointSuffix = $"/{id}/stories?Page={page}&PageSize={pageSize}";

                var apiResult = await _taldeRexHttpClient.Get<ListResponseDto<StoryDto>>("v1/challenges", endpointSuffix, true);
                var result = new RequestResult<ListResponse<Story>>
                {
                    Data = apiResult.IsSuccessful ? (apiResult.Data).Map() : null,
                    IsRequestSuccessful = apiResult.IsSuccessful,
                };

                return result;
            }
            catch (Exception e)
            {
                e.Log();
                return new RequestResult<ListResponse<Story>>
                {
                    IsRequestSuccessful = false,
                };
            }
        }

        public async Task<RequestResult<Challenge>> GetChallengeDetails(int id)
        {
            try
            {
                // The suffix is just /{id}, so this fetches a single challenge and maps it to the
                // Challenge model.
                var apiResult = await _taldeRexHttpClient.Get<ChallengeDto>("v1/challenges", $"/{id}", true);
                var result = new RequestResult<Challenge>
                {
                    IsRequestSuccessful = apiResult.IsSuccessful,
                    Data = apiResult.IsSuccessful ? apiResult.Data.Map() : null,
                };

                return result;
            }
            catch (Exception e)
            {
                e.Log();
                return new RequestResult<Challenge>
                {
                    IsRequestSuccessful = false,
                };
            }
        }

        /// <summary>
        /// Sends acceptance or decline through the query flag with no body; the response payload is
        /// ignored and only success and ErrorMessage are kept.
        /// </summary>
        public async Task<RequestResult<object>> BeginChallenge(int id, bool accepted)
        {
            try
            {
                var result = await _taldeRexHttpClient.Post<object>("v1/challenges", $"/{id}/accept?accepted={accepted}", null, true);
                return new RequestResult<object>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    ResponseMessage = result.ErrorMessage
                };
            }
            catch (Exception e)
            {
                // A fixed message is returned instead of the exception text, and the exception
                // itself goes only to Log.
                e.Log();
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error starting a challenge!"
                };
            }
        }

        /// <summary>
        /// Same request shape as BeginChallenge, posting the completed flag to /complete.
        /// </summary>
        public async Task<RequestResult<object>> CompleteChallenge(int id, bool completed)
        {
            try
            {
                var result = await _taldeRexHttpClient.Post<object>("v1/challenges", $"/{id}/complete?completed={completed}", null, true);
                return new RequestResult<object>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    ResponseMessage = result.ErrorMessage
                };
            }
            catch (Exception e)
            {
                e.Log();
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error completing a challenge!"
                };
            }
        }

        /// <summary>
        /// Posts the skipped flag to /skip; as with the other actions, the caller gets only a
        /// success flag and the API's error message.
        /// </summary>
        public async Task<RequestResult<object>> SkipChallenge(int id, bool skipped)
        {
            try
            {
                var result = await _taldeRexHttpClient.Post<object>("v1/challenges", $"/{id}/skip?skipped={skipped}", null, true);
                return new RequestResult<object>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    ResponseMessage = result.ErrorMessage
                };
            }
            catch (Exception e)
            {
                e.Log();
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error skipping a challenge!"
                };
            }
        }

        /// <summary>
        /// Returns only a bool, so the API's error message is dropped, and an exception also yields
        /// false.
        /// </summary>
        public async Task<bool> MarkAsViewed(int id)
        {
            try
            {
                var result = await _taldeRexHttpClient.Post<object>("v1/challenges", $"/{id}/views", null, true);
                return result.IsSuccessful;
            }
            catch (Exception e)
            {
                e.Log();
                return false;
            }
        }

        public async Task<RequestResult<object>> SaveChallenge(CreateChallengeDto challengeDto)
        {
            try
            {
                // The DTO is serialized with Newtonsoft.Json into a UTF-8 JSON body; the empty
                // suffix targets the challenges path itself.
                var requestContent = new StringContent(JsonConvert.SerializeObject(challengeDto), Encoding.UTF8, "application/json");
                // The response is read as LoginResultDto, and this call passes false as the
                // client's last argument where the other challenge calls pass true.
                var response = await _taldeRexHttpClient.Post<LoginResultDto>("v1/challenges", $"", requestContent, false);
                // Success needs both a successful call and non-null response data, so an empty
                // body is reported as a failure that carries the client's ErrorMessage.
                if (!response.IsSuccessful || response.Data == null)
                {
                    return new RequestResult<object>
                    {
                        IsRequestSuccessful = false,
                        ResponseMessage = response.ErrorMessage
                    };
                }
                // The parsed response is not handed back; callers learn only that the save
                // succeeded.
                return new RequestResult<object>
                {
                    IsRequestSuccessful = true,
                };
            }
            catch (Exception e)
            {
                e.Log();
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error saving a challenge!"
                };
            }
        }
    }
}
