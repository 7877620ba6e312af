/*
 * Wraps the stories endpoints of the API client: listing, details, comments, likes, views,
 * creation and deletion. Each method builds a relative path or query under v1/stories and sends it
 * through the injected HTTP client. When the call succeeds, the DTO response is mapped to a UI
 * model. Every method catches exceptions, logs them and returns a failed result or false instead
 * of throwing, so callers only need to inspect the success flag and message.
 */
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BelbeVia.Services
{
    public class StoriesService : IStoriesService
    {
        private readonly ITaldeRexHttpClient _taldeRexHttpClient;

        public StoriesService(ITaldeRexHttpClient taldeRexHttpClient)
        {
            _taldeRexHttpClient = taldeRexHttpClient;
        }

        /// <summary>
        /// Builds the query by hand; searchText is URL escaped.
        /// </summary>
        public async Task<RequestResult<ListResponse<Story>>> GetStories(int[] tagIds = null,
            string sortBy = "Relevant", int page = 1, int pageSize = 10, bool? myStories = null, string searchText = "")
        {
            try
            {
                // Example: tagIds {3, 7} with the other defaults gives
                // ?Sort=Relevant&Page=1&PageSize=10&TagIds=3&TagIds=7, so each tag id becomes its
                // own repeated parameter. An empty array still adds a single TagIds= with no
                // value.
                var query = $"?Sort={sortBy}&Page={page}&PageSize={pageSize}";
                if (tagIds != null)
                {
                    query += "&TagIds=";
                    query += string.Join("&TagIds=", tagIds);
                }

                // A bool interpolates as True or False, so myStories true adds &MyStories=True,
                // while null leaves the filter out.
                if (myStories != null) query += $"&MyStories={myStories}";
                // For example, a search for "a&b" is sent as Keyword=a%26b rather than splitting
                // into a new parameter.
                if (!string.IsNullOrEmpty(searchText)) query += "&Keyword=" + System.Uri.EscapeDataString(searchText);

                var response =
                    await _taldeRexHttpClient.Get<ListResponseDto<StoryDto>>("v1/stories", query, true);

                // Data is mapped only on success, so a failed response yields null Data.
                return new RequestResult<ListResponse<Story>>
                {
                    Data = response.IsSuccessful ? response.Data.Map() : null,
                    IsRequestSuccessful = response.IsSuccessful,
                };
            }
            catch (System.Exception e)
            {
                e.Log();
                // The failed result carries no Data, so callers should check IsRequestSuccessful
                // before reading it.
                return new RequestResult<ListResponse<Story>> {IsRequestSuccessful = false};
            }
        }

        public async Task<RequestResult<StoryDetails>> GetStoryDetails(int id)
        {
            try
            {
                // The id is appended as a path segment; for example, id 42 requests v1/stories
                // with the suffix /42.
                var response =
                    await _taldeRexHttpClient.Get<StoryDetailsDto>("v1/stories", $"/{id}", true);
                return new RequestResult<StoryDetails>
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    Data = response.IsSuccessful ? response.Data.Map() : null
                };
            }
            catch (System.Exception e)
            {
                e.Log();
                return new RequestResult<StoryDetails> {IsRequestSuccessful = false};
            }
        }

        public async Task<RequestResult<ListResponse<Comment>>> GetComments(int id, int page = 1, int pageSize = 20)
        {
            try
            {
                // Example: id 5 with defaults gives /5/comments?Page=1&PageSize=20, so the path
                // and the query travel together in one suffix.
                var query = $"/{id}/comments?Page={page}&PageSize={pageSize}";
                var response =
                    await _taldeRexHttpClient.Get<ListResponseDto<CommentDto>>("v1/stories", query, true);
                return new RequestResult<ListResponse<Comment>>
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    Data = response.IsSuccessful ? response.Data.Map() : null
                };
            }
            catch (System.Exception e)
            {
                e.Log();
                return new RequestResult<ListResponse<Comment>> {IsRequestSuccessful = false};
            }
        }

        public async Task<RequestResult<object>> LikeStory(int id, bool like)
        {
            try
            {
                // The anonymous object serializes to a body such as {"like":true}, and unliking
                // sends {"like":false} to the same endpoint.
                var response = await _taldeRexHttpClient.Post<string>("v1/stories", $"/{id}/likes",
                    new StringContent(JsonConvert.SerializeObject(new {like}), Encoding.UTF8,
                        "application/json"), true);
                // Returns no data, only the success flag and the client's error message.
                return new RequestResult<object>
                    {IsRequestSuccessful = response.IsSuccessful, ResponseMessage = response.ErrorMessage};
            }
            catch (System.Exception e)
            {
                e.Log();
                return new RequestResult<object>
                    {IsRequestSuccessful = false, ResponseMessage = "Error liking a story!"};
            }
        }

        public async Task<bool> MarkStoryAsViewed(int id)
        {
            try
            {
                // The view is recorded with a null body, and only the success flag is returned.
                var response =
                    await _taldeRexHttpClient.Post<object>("v1/stories", $"/{id}/views", null, true);
                return response.IsSuccessful;
            }
            catch (System.Exception e)
            {
                e.Log();
                return false;
            }
        }

        public async Task<RequestResult<object>> SaveStory(CreateStoryDto storyDto)
        {
            try
            {
                var result = await _taldeRexHttpClient.Post<StoryDetailsDto>("v1/stories", "",
                    new StringContent(JsonConvert.SerializeObject(storyDto), Encoding.UTF8, "application/json"),false);
                // Success needs both a successful response and non-null data; the returned story
                // details are otherwise discarded.
                if (!result.IsSuccessful || result.Data == null)
                {
                    return new RequestResult<object>
                    {
                        IsRequestSuccessful = false,
                        ResponseMessage = result.ErrorMessage
                    };
                }
                else
                {
                    return new RequestResult<object>
                    {
                        IsRequestSuccessful = true
                    };
                }
            }
            catch (System.Exception e)
            {
                e.Log();
                return new RequestResult<object>
                    {IsRequestSuccessful = false, ResponseMessage = "Error saving a story"};
            }
        }

        public async Task<RequestResult<object>> SaveComment(int id, string comment)
        {
            try
            {
                // The body takes the form {"comment":"..."}, with the key taken from the anonymous
                // object's property name.
                var response = await _taldeRexHttpClient.Post<object>("v1/stories", $"/{id}/comments",
                    new StringContent(JsonConvert.SerializeObject(new {comment}), Encoding.UTF8,
                        "application/json"), false);
                return new RequestResult<object>
                    {IsRequestSuccessful = response.IsSuccessful, ResponseMessage = response.ErrorMessage};
            }
            catch (System.Exception e)
            {
                e.Log();
                return new RequestResult<object>
                    {IsRequestSuccessful = false, ResponseMessage = "Error saving a comment"};
            }
        }

        public async Task<RequestResult<object>> DeleteStory(int id)
        {
            try
            {
                // Delete sends no body and no extra flag; the id alone identifies the story.
                var response = await _taldeRexHttpClient.Delete("v1/stories", $"/{id}");
                return new RequestResult<object>
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage
                };
            }
            catch (System.Exception e)
            {
                // A fixed message is returned because no response message exists after an
                // exception.
                e.Log();
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error saving a comment"
                };
            }
        }
    }
}
