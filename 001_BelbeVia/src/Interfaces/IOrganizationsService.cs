using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IOrganizationsService
    {
        /// <summary>
        /// Uses two filter arrays, tags (de) and memberships (me); sd (my groups) is nullable, so null leaves
        /// ownership unfiltered.
        /// </summary>
        Task<RequestResult<ListResponse<Organization>>> GetOrganizations(int[] de = null, int[] me = null, string so = "Relevant", int pg = 1, int pgSz = 10, bool? sd = null, string se = "");
        Task<RequestResult<OrganizationDetails>> GetOrganizationDetails(int id);
        Task<RequestResult<ListResponse<Event>>> GetOrganizationEvents(int id);
        Task<RequestResult<object>> SendMessage(int id, string firstName, string lastName, string email, string comment);
        /// <summary>
        /// The bool decides between like and unlike.
        /// </summary>
        Task<RequestResult<object>> Like(int id, bool like);
    }
}
