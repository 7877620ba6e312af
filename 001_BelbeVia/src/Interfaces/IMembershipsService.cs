/*
 * Fetches the membership list with no filter or paging arguments.
 */
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IMembershipsService
    {
        Task<RequestResult<ListResponse<Membership>>> GetMemberships();
    }
}
