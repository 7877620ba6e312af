/*
 * Fetches the current memberships from "v1/memberships" through the injected client and returns
 * them in a RequestResult. The reply is mapped only when the request succeeded, and any exception
 * is logged and returned as an unsuccessful result.
 */
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System;
using System.Threading.Tasks;

namespace BelbeVia.Services
{
    public class MembershipsService : IMembershipsService
    {
        private readonly ITaldeRexHttpClient _taldeRexHttpClient;

        public MembershipsService(ITaldeRexHttpClient taldeRexHttpClient)
        {
            _taldeRexHttpClient = taldeRexHttpClient;
        }

        public async Task<RequestResult<ListResponse<Membership>>> GetMemberships()
        {
            try
            {
                // No suffix is passed. The reply is a plain list of DTOs rather than a paged list,
                // and Map() turns it into a ListResponse.
                var response = await _taldeRexHttpClient.Get<System.Collections.Generic.List<MembershipDto>>("v1/memberships");

                return new RequestResult<ListResponse<Membership>>()
                {
                    Data = response.IsSuccessful ? response.Data.Map() : null,
                    IsRequestSuccessful = response.IsSuccessful
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<ListResponse<Membership>>() { IsRequestSuccessful = false };
            }
        }
    }
}
