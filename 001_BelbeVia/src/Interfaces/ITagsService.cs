/*
 * Loads interest groups for users or for organizations, and saves the user's tag sets while
 * reporting only a bool.
 */
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface ITagsService
    {
        Task<RequestResult<List<InterestGroup>>> GetTags();
        Task<RequestResult<List<InterestGroup>>> GetOrganizationTags();
        Task<bool> UpdateUserTags(List<TagSetDto> tagSetsDto);
    }
}
