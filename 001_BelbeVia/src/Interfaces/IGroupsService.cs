/*
 * Groups API contract keyed by group id. It covers browsing, joining and leaving groups; listing
 * members, organizations, discussions and resource comments; and acting on discussions, comments,
 * likes, views, notifications and messages to leaders.
 */
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IGroupsService
    {
        Task<RequestResult<object>> ContactLeaders(int id, string message);
        Task<RequestResult<Discussion>> CreateDiscussion(int id, CreateDiscussionDto createDiscussionDto);
        Task<RequestResult<object>> DeleteDiscussion(int id, int discussionId);
        Task<RequestResult<Discussion>> GetDiscussion(int id, int discussionId);
        Task<RequestResult<GroupDetails>> GetGroupDetails(int id);
        /// <summary>
        /// Takes only a page number with no page size, as GetGroupResourceComments does;
        /// GetGroupOrganizations takes no paging at all.
        /// </summary>
        Task<RequestResult<ListResponse<Discussion>>> GetGroupDiscussions(int id, int page = 1);
        Task<RequestResult<ListResponse<Member>>> GetGroupMembers(int id, int page = 1, int pageSize = 10);
        Task<RequestResult<ListResponse<Organization>>> GetGroupOrganizations(int id);
        Task<RequestResult<ListResponse<Comment>>> GetGroupResourceComments(int id, int resourceId, int page = 1);
        /// <summary>
        /// Here myGroups is a plain bool that defaults to false, unlike the nullable flags in other
        /// list calls; sorting defaults to "Relevant".
        /// </summary>
        Task<RequestResult<ListResponse<Group>>> GetGroups(int[] tagIds = null, string sortBy = "Relevant", int page = 1, int pageSize = 10, bool myGroups = false, string searchText = "");
        /// <summary>
        /// Join and leave both return a JoinGroupResponse rather than an untyped result.
        /// </summary>
        Task<RequestResult<JoinGroupResponse>> JoinGroup(int id);
        Task<RequestResult<JoinGroupResponse>> LeaveGroup(int id);
        Task<RequestResult<object>> LikeDiscussion(int id, int discussionId);
        Task<RequestResult<object>> LikeGroup(int id);
        Task<RequestResult<object>> MarkGroupViewed(int id);
        /// <summary>
        /// Returns an ObjectCreationDto instead of an object result; parentCommentId is nullable
        /// and may be omitted.
        /// </summary>
        Task<RequestResult<ObjectCreationDto>> SaveComment(int id, int resourceId, string comment, int? parentCommentId = null);
        /// <summary>
        /// The optional discussionId lets the same call be made with only a group id.
        /// </summary>
        Task<RequestResult<object>> ToggleNotifications(int id, int? discussionId = null);
    }
}
