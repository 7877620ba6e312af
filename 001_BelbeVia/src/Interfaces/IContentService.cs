/*
 * Content API contract keyed by content id: filtered and searchable paged lists, details, related
 * content and related stories, comments, likes, view marking, and posting comments.
 */
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IContentService
    {
        /// <summary>
        /// The filter is a string that defaults to "Relevant"; pages start at 1 with 10 items, and
        /// the search defaults to empty.
        /// </summary>
        Task<RequestResult<ListResponse<Content>>> GetContent(int[] tagIds = null, string contentFilter = "Relevant", int currentPage = 1, int pageSize = 10, string search = "");
        Task<RequestResult<ListResponse<Content>>> GetRelatedContent(int id, int page = 1, int pageSize = 4);
        Task<RequestResult<ListResponse<Story>>> GetRelatedStories(int id, int page = 1, int pageSize = 4);
        Task<RequestResult<ContentDetails>> GetContentDetails(int id);
        Task<RequestResult<ListResponse<Comment>>> GetComments(int id, int page = 1, int pageSize = 20);
        Task<RequestResult<object>> LikeContent(int id, bool like);
        /// <summary>
        /// Reports only a bare bool, not a RequestResult.
        /// </summary>
        Task<bool> MarkContentAsViewed(int id);
        Task<RequestResult<object>> SaveComment(int id, string comment);
    }
}
