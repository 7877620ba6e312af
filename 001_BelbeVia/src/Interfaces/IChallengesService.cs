/*
 * Challenge API contract: a detail lookup by id, paged lists of related content, related stories
 * and challenges, bool-flagged accept, complete and skip actions, and creation from a DTO.
 */
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IChallengesService
    {
        Task<RequestResult<Challenge>> GetChallengeDetails(int id);
        /// <summary>
        /// Related lists default to page 1 with 4 items, fewer than the 10 per page that
        /// GetChallenges uses.
        /// </summary>
        Task<RequestResult<ListResponse<Content>>> GetRelatedContent(int id, int page = 1, int pageSize = 4);
        Task<RequestResult<ListResponse<Story>>> GetRelatedStories(int id, int page = 1, int pageSize = 4);
        /// <summary>
        /// orderBy is a string that defaults to "Relevant"; a null tagIds means no tag filter.
        /// </summary>
        Task<RequestResult<ListResponse<Challenge>>> GetChallenges(int[] tagIds = null, string orderBy = "Relevant", int page = 1, int pageSize = 10, bool currentUserChallenges = false, string searchText = "");
        Task<RequestResult<object>> BeginChallenge(int id, bool accepted);
        Task<RequestResult<object>> CompleteChallenge(int id, bool completed);
        /// <summary>
        /// Returns a bare bool instead of a RequestResult, unlike the other calls here.
        /// </summary>
        Task<bool> MarkAsViewed(int id);
        Task<RequestResult<object>> SkipChallenge(int id, bool skipped);
        Task<RequestResult<object>> SaveChallenge(CreateChallengeDto challengeDto);
    }
}
