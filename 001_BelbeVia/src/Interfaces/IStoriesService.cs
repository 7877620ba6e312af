/*
 * Stories API contract: filtered paged lists, details, comments, likes, view marking, creating a
 * story from a DTO, and deleting one by id.
 */
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IStoriesService
    {
        Task<RequestResult<ListResponse<Comment>>> GetComments(int id, int page = 1, int pageSize = 20);
        /// <summary>
        /// myStories is nullable; sorting defaults to "Relevant", with pages starting at 1 and 10
        /// items each.
        /// </summary>
        Task<RequestResult<ListResponse<Story>>> GetStories(int[] tagIds = null, string sortBy = "Relevant", int page = 1, int pageSize = 10, bool? myStories = null, string searchText = "");
        Task<RequestResult<StoryDetails>> GetStoryDetails(int id);
        Task<RequestResult<object>> LikeStory(int id, bool like);
        /// <summary>
        /// Returns a bare bool instead of a RequestResult.
        /// </summary>
        Task<bool> MarkStoryAsViewed(int id);
        Task<RequestResult<object>> SaveComment(int id, string comment);
        Task<RequestResult<object>> SaveStory(CreateStoryDto storyDto);
        Task<RequestResult<object>> DeleteStory(int id);
    }
}
