/*
 * Wraps the group endpoints of the remote API behind async methods that each build a path or query
 * suffix, send one request through the injected client under the "v1/groups" root, and turn the
 * reply into a RequestResult. Read methods map the returned DTO into a UI model with Map() only
 * when the request succeeded, leaving Data null otherwise. Write methods copy the success flag and
 * error message and pass along or convert the returned data. Every method catches any exception,
 * logs it with Log() and returns a result flagged as unsuccessful, so callers get failures as
 * results rather than exceptions.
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
    public class GroupsService : IGroupsService
    {
        /// <summary>
        /// The one client every method sends its request through; it is set once in the constructor
        /// and never replaced in this class.
        /// </summary>
        private readonly ITaldeRexHttpClient _client;

        public GroupsService(ITaldeRexHttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Builds the list query from sorting, paging, the my-groups flag, optional tag filters and
        /// an optional keyword, then asks for one page of groups. With the defaults the query is
        /// "?Sort=Relevant&amp;Page=1&amp;PageSize=10&amp;MyGroups=False", since a bool
        /// interpolates as "True" or "False".
        /// </summary>
        public async Task<RequestResult<ListResponse<Group>>> GetGroups(int[] tagIds = null, string sortBy = "Relevant", int page = 1, int pageSize = 10, bool myGroups = false, string searchText = "")
        {
            try
            {
                string queryString = $"?Sort={sortBy}&Page={page}&PageSize={pageSize}&MyGroups={myGroups}";
                if (tagIds != null)
                {
                    // Each tag id becomes its own repeated TagIds parameter, so {3, 7} appends
                    // "&TagIds=3&TagIds=7". An empty array still leaves a bare "&TagIds=" because
                    // joining no items gives an empty string, while a null array adds nothing.
                    queryString += "&TagIds=";
                    queryString += string.Join("&TagIds=", tagIds);
                }

                // The keyword is added only when the text is non-empty, escaped for use in the
                // query string.
                if (!string.IsNullOrEmpty(searchText))
                {
                    // For the text "tea & cake" the escaped value is "tea%20%26%20cake", so the
                    // ampersand cannot split the query into another parameter.
                    queryString = $"{queryString}&Keyword={Uri.EscapeDataString(searchText)}";
                }

                // The query, beginning with "?", goes to the client as the suffix for the
                // "v1/groups" root, and the reply is read as a paged list of group DTOs.
                var response = await _client.Get<ListResponseDto<GroupDto>>("v1/groups", queryString);

                // Because Map() runs only on success, a failed request gives IsRequestSuccessful
                // false and Data null, and no error message is copied.
                return new RequestResult<ListResponse<Group>>()
                {
                    Data = response.IsSuccessful ? response.Data.Map() : null,
                    IsRequestSuccessful = response.IsSuccessful
                };
            }
            catch (Exception ex)
            {
                // An exception from building the query, from the request or from mapping is logged
                // and turned into a plain failure result instead of being rethrown.
                ex.Log();
                return new RequestResult<ListResponse<Group>>() { IsRequestSuccessful = false };
            }
        }

        public async Task<RequestResult<GroupDetails>> GetGroupDetails(int id)
        {
            try
            {
                // The suffix is only the id, so id 42 gives "/42" under the group root.
                var response = await _client.Get<GroupDetailsDto>("v1/groups", $"/{id}");

                return new RequestResult<GroupDetails>()
                {
                    Data = response.IsSuccessful ? response.Data.Map() : null,
                    IsRequestSuccessful = response.IsSuccessful
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<GroupDetails>() { IsRequestSuccessful = false };
            }
        }

        public async Task<RequestResult<ListResponse<Organization>>> GetGroupOrganizations(int id)
        {
            try
            {
                // The group's organizations come from "/{id}/organizations" with no paging query.
                var response = await _client.Get<ListResponseDto<OrganizationDto>>("v1/groups", $"/{id}/organizations");

                return new RequestResult<ListResponse<Organization>>()
                {
                    Data = response.IsSuccessful ? response.Data.Map() : null,
                    IsRequestSuccessful = response.IsSuccessful
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<ListResponse<Organization>>() { IsRequestSuccessful = false };
            }
        }

        public async Task<RequestResult<ListResponse<Member>>> GetGroupMembers(int id, int page = 1, int pageSize = 10)
        {
            try
            {
                string queryString = $"?Page={page}&PageSize={pageSize}";

                // Unlike GetGroups, the paging query is folded into the path suffix itself, so id
                // 5, page 2 and pageSize 10 give "/5/members?Page=2&PageSize=10".
                var response = await _client.Get<ListResponseDto<MemberDto>>("v1/groups", $"/{id}/members{queryString}");

                return new RequestResult<ListResponse<Member>>()
                {
                    Data = response.IsSuccessful ? response.Data.Map() : null,
                    IsRequestSuccessful = response.IsSuccessful
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<ListResponse<Member>>() { IsRequestSuccessful = false };
            }
        }

        public async Task<RequestResult<ListResponse<Discussion>>> GetGroupDiscussions(int id, int page = 1)
        {
            try
            {
                string queryString = $"?Page={page}";

                // Only the page number is sent here and no page size, so id 5 and page 1 give
                // "/5/discussions?Page=1".
                var response = await _client.Get<ListResponseDto<DiscussionDto>>("v1/groups", $"/{id}/discussions{queryString}");

                return new RequestResult<ListResponse<Discussion>>()
                {
                    Data = response.IsSuccessful ? response.Data.Map() : null,
                    IsRequestSuccessful = response.IsSuccessful
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<ListResponse<Discussion>>() { IsRequestSuccessful = false };
            }
        }

            public async Task<RequestResult<ListResponse<Comment>>> GetGroupResourceComments(int id, int resourceId, int page = 1)
            {
                try
                {
                    string queryString = $"?Page={page}";

                    // Comments are addressed by both group id and resource id, so group 5,
                    // resource 8 and page 3 give "/5/resources/8/comments?Page=3".
                    var response = await _client.Get<ListResponseDto<CommentDto>>("v1/groups", $"/{id}/resources/{resourceId}/comments{queryString}");

                    return new RequestResult<ListResponse<Comment>>()
                    {
                        Data = response.IsSuccessful ? response.Data.Map() : null,
                        IsRequestSuccessful = response.IsSuccessful
                    };
                }
                catch (Exception ex)
                {
                    ex.Log();
                    return new RequestResult<ListResponse<Comment>>() { IsRequestSuccessful = false };
                }
            }

        public async Task<RequestResult<ObjectCreationDto>> SaveComment(int id, int resourceId, string comment, int? parentCommentId = null)
        {
            try
            {
                // The JSON body comes from an anonymous object, so its keys are "comment" and
                // "parentCommentId". Under Newtonsoft's default settings a null parent is written
                // as "parentCommentId": null rather than being left out.
                var response = await _client.Post<object>("v1/groups",
                    $"/{id}/resources/{resourceId}/comments",
                    new StringContent(JsonConvert.SerializeObject(new { comment, parentCommentId }), Encoding.UTF8, "application/json"));

                // The reply is read as a plain object and turned into the new comment's id with
                // Convert.ToInt32. A null Data converts to 0, and a value that cannot be converted
                // throws into the catch below. The id is built whether or not IsSuccessful is
                // true.
                return new RequestResult<ObjectCreationDto>()
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage,
                    Data = new ObjectCreationDto() { Id = Convert.ToInt32(response.Data) }
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<ObjectCreationDto>() { IsRequestSuccessful = false, ResponseMessage = "Error saving a comment!" };
            }
        }

        public async Task<RequestResult<object>> MarkGroupViewed(int id)
        {
            try
            {
                // Marking a group viewed is a post with no body to the group's own path "/{id}".
                // Only the success flag and the error message come back.
                var response = await _client.Post<object>("v1/groups", $"/{id}");

                return new RequestResult<object>()
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<object>() { IsRequestSuccessful = false, ResponseMessage = "Error marking group as viewed!" };
            }
        }

        public async Task<RequestResult<JoinGroupResponse>> JoinGroup(int id)
        {
            try
            {
                // Joining posts to "/{id}/join" with no body and copies only the Status of the
                // returned DTO into the UI result.
                var response = await _client.Post<JoinGroupResponseDto>("v1/groups", $"/{id}/join");

                return new RequestResult<JoinGroupResponse>()
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage,
                    Data = new JoinGroupResponse() { Status = response.Data.Status }
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<JoinGroupResponse>() { IsRequestSuccessful = false, ResponseMessage = "Error joining group!" };
            }
        }

        public async Task<RequestResult<JoinGroupResponse>> LeaveGroup(int id)
        {
            try
            {
                // Leaving does the same as JoinGroup against "/{id}/leave" and returns the same
                // response shape, so callers read Status in the same way.
                var response = await _client.Post<JoinGroupResponseDto>("v1/groups", $"/{id}/leave");

                return new RequestResult<JoinGroupResponse>()
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage,
                    Data = new JoinGroupResponse() { Status = response.Data.Status }
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<JoinGroupResponse>() { IsRequestSuccessful = false, ResponseMessage = "Error joining group!" };
            }
        }

        public async Task<RequestResult<object>> LikeGroup(int id)
        {
            try
            {
                // Liking posts to "/{id}/like" with no body and passes the raw reply object
                // through as Data without mapping.
                var response = await _client.Post<object>("v1/groups", $"/{id}/like");

                return new RequestResult<object>()
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage,
                    Data = response.Data
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<object>() { IsRequestSuccessful = false, ResponseMessage = "Error joining group!" };
            }
        }

        public async Task<RequestResult<Discussion>> CreateDiscussion(int id, CreateDiscussionDto createDiscussionDto)
        {
            try
            {
                // The caller's CreateDiscussionDto is serialized whole as the JSON body, and the
                // reply is read as a DiscussionDto.
                var response = await _client.Post<DiscussionDto>("v1/groups",
                    $"/{id}/discussions",
                    new StringContent(JsonConvert.SerializeObject(createDiscussionDto), Encoding.UTF8, "application/json"));

                // Here Map() is applied to the returned DTO directly, not only when the request
                // succeeds.
                return new RequestResult<Discussion>()
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage,
                    Data = response.Data.Map()
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<Discussion>() { IsRequestSuccessful = false, ResponseMessage = "Error joining group!" };
            }
        }

        public async Task<RequestResult<object>> LikeDiscussion(int id, int discussionId)
        {
            try
            {
                // Discussion likes use the nested path "/{id}/discussions/{discussionId}/like" as
                // a post with no body, and the raw reply is passed through.
                var response = await _client.Post<object>("v1/groups", $"/{id}/discussions/{discussionId}/like");

                return new RequestResult<object>()
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage,
                    Data = response.Data
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<object>() { IsRequestSuccessful = false, ResponseMessage = "Error liking group!" };
            }
        }

        public async Task<RequestResult<object>> ToggleNotifications(int id, int? discussionId = null)
        {
            try
            {
                // The target path depends on whether a discussion id is given. Id 5 alone gives
                // "/5/togglenotifications", and id 5 with discussion 9 gives
                // "/5/discussions/9/togglenotifications". One of the two branches always
                // overwrites the empty starting value.
                string urlPart = "";
                if (discussionId.HasValue)
                {
                    urlPart = $"/{id}/discussions/{discussionId}/togglenotifications";
                }
                else
                {
                    urlPart = $"/{id}/togglenotifications";
                }

                // The post carries no body and so names no wanted state, and the raw reply is
                // passed through as Data.
                var response = await _client.Post<object>("v1/groups", urlPart);

                return new RequestResult<object>() 
                { 
                    IsRequestSuccessful = response.IsSuccessful, 
                    ResponseMessage = response.ErrorMessage, 
                    Data = response.Data 
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<object>() { IsRequestSuccessful = false, ResponseMessage = "Error toggling notifications!" };
            }
        }

        public async Task<RequestResult<object>> ContactLeaders(int id, string message)
        {
            try
            {
                // The message is sent in a JSON body with a single "message" key, for example
                // {"message":"Hello"}.
                var response = await _client.Post<object>("v1/groups",
                    $"/{id}/contactLeaders",
                    new StringContent(JsonConvert.SerializeObject(
                        new
                        {
                            message
                        }), Encoding.UTF8, "application/json"));

                return new RequestResult<object>()
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage,
                    Data = response.Data
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<object>() { IsRequestSuccessful = false, ResponseMessage = "Error contacting leaders!" };
            }
        }

        public async Task<RequestResult<object>> DeleteDiscussion(int id, int discussionId)
        {
            try
            {
                // Deletion uses the client's untyped Delete call on the discussion's nested path,
                // and its Data is passed through as it stands.
                var response = await _client.Delete("v1/groups", $"/{id}/discussions/{discussionId}");

                return new RequestResult<object>()
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage,
                    Data = response.Data
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<object>() { IsRequestSuccessful = false, ResponseMessage = "Error contacting leaders!" };
            }
        }

        public async Task<RequestResult<Discussion>> GetDiscussion(int id, int discussionId)
        {
            try
            {
                // A single discussion is fetched from its nested path and mapped only on success,
                // like the other read methods.
                var response = await _client.Get<DiscussionDto>("v1/groups", $"/{id}/discussions/{discussionId}");

                return new RequestResult<Discussion>()
                {
                    Data = response.IsSuccessful ? response.Data.Map() : null,
                    IsRequestSuccessful = response.IsSuccessful
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<Discussion>() { IsRequestSuccessful = false };
            }
        }
    }
}
