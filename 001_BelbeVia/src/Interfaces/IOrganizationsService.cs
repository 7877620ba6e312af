using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IOrganizationsService
    {
        /// <summary>
        /// Uses two filter arrays, tags (tagIds) and memberships (membershipIds); myGroups is nullable, so null
        /// leaves ownership unfiltered.
        /// </summary>
        Task<RequestResult<ListResponse<Organization>>> GetOrganizations(int[] tagIds = null, int[] membershipIds = null, string sortBy = "Relevant", int page = 1, int pageSize = 10, bool? myGroups = null, string searchText = "");
        Task<RequestResult<OrganizationDetails>> GetOrganizationDetails(int id);
        Task<RequestResult<ListResponse<Event>>> GetOrganizationEvents(int id);
        Task<RequestResult<object>> SendMessage(int id, string firstName, string lastName, string email, string comment);
        /// <summary>
        /// The bool decides between like and unlike.
        /// </summary>
        Task<RequestResult<object>> Like(int id, bool like);
    }
}
