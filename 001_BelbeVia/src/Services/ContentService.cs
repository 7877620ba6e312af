/*
 * Wraps the contents API: each method builds a query or path suffix and calls the injected HTTP
 * client on the v1/contents resource. It returns a RequestResult, or a bool for
 * MarkContentAsViewed. Reads of listings, related items, details and comments convert the DTO to
 * its UI model with Map only when the call succeeded. Writes send either no body or a small JSON
 * object built from LikeDto or CommentDto, and they pass back the client's ErrorMessage. An
 * exception inside a method is logged through Log and becomes a failed result, with a fixed
 * message for writes and no message for reads.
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
    public class ContentService : IContentService
    {
        /// <summary>
        /// Assigned in the constructor and shared by all methods; the service holds no other state.
        /// </summary>
        private readonly ITaldeRexHttpClient _taldeRexHttpClient;

        public ContentService(ITaldeRexHttpClient taldeRexHttpClient)
        {
            _taldeRexHttpClient = taldeRexHttpClient;
        }

        /// <summary>
        /// Works like the challenge listing but has no MyChallenges flag; sortBy "Relevant", page 3
        /// and pageSize 20 give ?Sort=Relevant&amp;Page=3&amp;PageSize=20 before tags and keyword
        /// are added.
        /// </summary>
        public async Task<RequestResult<ListResponse<Content>>> GetContent(int[] tagIds = null, string sortBy = "Relevant", int page = 1, int pageSize = 10,
            string searchText = "")
        {
            try
            {
                var endpointSuffix = $"?Sort={sortBy}&Page={page}&PageSize={pageSize}";
                // Null adds nothing; otherwise each id becomes its own TagIds parameter, so {1, 2}
                // gives &TagIds=1&TagIds=2, and an empty array leaves a trailing &TagIds= with no
                // value.
                if (tagIds != null)
                {
                    endpointSuffix += "&TagIds=";
                    endpointSuffix += string.Join("&TagIds=", tagIds);
                }

                // Keyword is appended with URL encoding.
                if (!string.IsNullOrEmpty(searchText))
                {
                    endpointSuffix += "&Keyword=" + Uri.EscapeDataString(searchText);
                }

                var apiResult = await _taldeRexHttpClient.Get<ListResponseDto<ContentDto>>("v1/contents", endpointSuffix, true);
                var result = new RequestResult<ListResponse<Content>>
                {
                    Data = apiResult.IsSuccessful ? (apiResult.Data).Map() : null,
                    IsRequestSuccessful = apiResult.IsSuccessful,
                };

                return result;
            }
            catch (Exception e)
            {
                // A logged exception ends as a failed result with neither data nor message.
                e.Log();
                return new RequestResult<ListResponse<Content>>
                {
                    IsRequestSuccessful = false,
                };
            }
        }

        /// <summary>
        /// Content linked to content item id, four per page by default; the suffix matches the
        /// challenge version and only the v1/contents resource differs.
        /// </summary>
        public async Task<RequestResult<ListResponse<Content>>> GetRelatedContent(int id, int page = 1, int pageSize = 4)
        {
            try
            {
                var endpointSuffix = $"/{id}/contents?Page={page}&PageSize={pageSize}";

                var apiResult = await _taldeRexHttpClient.Get<ListResponseDto<ContentDto>>("v1/contents", endpointSuffix, true);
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
        /// Stories linked to the content item, with the same paging defaults as the related
        /// content.
        /// </summary>
        public async Task<RequestResult<ListResponse<Story>>> GetRelatedStories(int id, int page = 1, int pageSize = 4)
        {
            try
            {
                var endpointSuffix = $"/{id}/stories?Page={page}&PageSize={pageSize}";

                var apiResult = await _taldeRexHttpClient.Get<ListResponseDto<StoryDto>>("v1/contents", endpointSuffix, true);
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

        public async Task<RequestResult<ContentDetails>> GetContentDetails(int id)
        {
            try
            {
                // Details use their own DTO and model, ContentDetailsDto to ContentDetails, unlike
                // the list methods, which map ContentDto to Content.
                var apiResult = await _taldeRexHttpClient.Get<ContentDetailsDto>("v1/contents", $"/{id}", true);
                var result = new RequestResult<ContentDetails>
                {
                    IsRequestSuccessful = apiResult.IsSuccessful,
                    Data = apiResult.IsSuccessful ? apiResult.Data.Map() : null,
                };

                return result;
            }
            catch (Exception e)
            {
                e.Log();
                return new RequestResult<ContentDetails>
                {
                    IsRequestSuccessful = false,
                };
            }
        }

        /// <summary>
        /// Comments default to 20 per page, more than the related-item lists; id 9 gives
        /// /9/comments?Page=1&amp;PageSize=20.
        /// </summary>
        public async Task<RequestResult<ListResponse<Comment>>> GetComments(int id, int page = 1, int pageSize = 20)
        {
            try
            {
                var endpointSuffix = $"/{id}/comments?Page={page}&PageSize={pageSize}";
                var apiResult = await _taldeRexHttpClient.Get<ListResponseDto<CommentDto>>("v1/contents", endpointSuffix, true);
                var result = new RequestResult<ListResponse<Comment>>
                {
                    IsRequestSuccessful = apiResult.IsSuccessful,
                    Data = apiResult.IsSuccessful ? apiResult.Data.Map() : null,
                };

                return result;
            }
            catch (Exception e)
            {
                e.Log();
                return new RequestResult<ListResponse<Comment>>
                {
                    IsRequestSuccessful = false,
                };
            }
        }

        public async Task<RequestResult<object>> LikeContent(int id, bool like)
        {
            try
            {
                // The like state travels in the body rather than the query string: the bool is
                // wrapped in LikeDto and serialized to JSON.
                var requestContent = new StringContent(JsonConvert.SerializeObject(new LikeDto<bool>(like)), Encoding.UTF8, "application/json");
                // The response is typed as string, but only IsSuccessful and ErrorMessage are read
                // from it.
                var result = await _taldeRexHttpClient.Post<string>("v1/contents", $"/{id}/likes", requestContent, true);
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
                    ResponseMessage = "Error liking content!"
                };
            }
        }

        /// <summary>
        /// Posts no body to /views; any failure, including an exception, collapses to false.
        /// </summary>
        public async Task<bool> MarkContentAsViewed(int id)
        {
            try
            {
                var result = await _taldeRexHttpClient.Post<object>("v1/contents", $"/{id}/views", null, true);
                return result.IsSuccessful;
            }
            catch (Exception e)
            {
                e.Log();
                return false;
            }
        }

        public async Task<RequestResult<object>> SaveComment(int id, string comment)
        {
            try
            {
                // The text is wrapped in the generic CommentDto<string>, a different type from the
                // non-generic CommentDto used when reading comments.
                var requestContent = new StringContent(JsonConvert.SerializeObject(new CommentDto<string>(comment)), Encoding.UTF8, "application/json");
                // This post passes false as the client's last argument, where the other content
                // calls pass true.
                var result = await _taldeRexHttpClient.Post<object>("v1/contents", $"/{id}/comments", requestContent, false);
                return new RequestResult<object>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    ResponseMessage = result.ErrorMessage
                };
            }
            catch (Exception e)
            {
                // An exception yields a fixed message instead of the client's ErrorMessage.
                e.Log();
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error saving a comment!"
                };
            }
        }
    }
}
