/*
 * Wraps the organization endpoints of the remote API under the "v1/organizations" root, sending
 * each call through the injected client and wrapping the reply in a RequestResult. Reads build a
 * query or path suffix and map the DTO into a UI model only on success. Writes serialize a small
 * anonymous object to JSON and return only the success flag and the error message. Any exception
 * is logged with Log() and becomes an unsuccessful result, and the two writes also set a fixed
 * message.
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
    public class OrganizationsService : IOrganizationsService
    {
        private readonly ITaldeRexHttpClient _taldeRexHttpClient;

        public OrganizationsService(ITaldeRexHttpClient taldeRexHttpClient)
        {
            _taldeRexHttpClient = taldeRexHttpClient;
        }

        public async Task<RequestResult<ListResponse<Organization>>> GetOrganizations(int[] tagIds = null, int[] membershipIds = null, string sortBy = "Relevant", int page = 1, int pageSize = 10, bool? myGroups = null, string searchText = "")
        {
            try
            {
                // Unlike the group list, MyGroups is not part of the base query, so with the
                // defaults this is "?Sort=Relevant&Page=1&PageSize=10".
                string queryString = $"?Sort={sortBy}&Page={page}&PageSize={pageSize}";
                if (tagIds != null)
                {
                    // Tag and membership filters each repeat their parameter once per id: tagIds
                    // {2} and membershipIds {4, 6} append "&TagIds=2&Memberships=4&Memberships=6".
                    // An empty array leaves a bare "&TagIds=" or "&Memberships=", while a null
                    // array adds nothing.
                    queryString += "&TagIds=";
                    queryString += string.Join("&TagIds=", tagIds);
                }
                if (membershipIds != null)
                {
                    queryString += "&Memberships=";
                    queryString += string.Join("&Memberships=", membershipIds);
                }
                // The nullable flag lets callers leave MyGroups out entirely, and when it is set,
                // true appends "&MyGroups=True".
                if (myGroups.HasValue)
                {
                    queryString += $"&MyGroups={myGroups}";
                }
                if (!string.IsNullOrEmpty(searchText))
                {
                    // The keyword is appended last, escaped for use in the query string.
                    queryString = $"{queryString}&Keyword={Uri.EscapeDataString(searchText)}";
                }

                var response = await _taldeRexHttpClient.Get<ListResponseDto<OrganizationDto>>("v1/organizations", queryString);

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

        public async Task<RequestResult<OrganizationDetails>> GetOrganizationDetails(int id)
        {
            try
            {
                // Details use the suffix "/{id}" and are mapped only on success, the same as the
                // list call.
                var response = await _taldeRexHttpClient.Get<OrganizationDetailsDto>("v1/organizations", $"/{id}");

                return new RequestResult<OrganizationDetails>()
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    Data = response.IsSuccessful ? response.Data.Map() : null
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<OrganizationDetails>() { IsRequestSuccessful = false };
            }
        }

        public async Task<RequestResult<ListResponse<Event>>> GetOrganizationEvents(int id)
        {
            try
            {
                // The client is reinstantiated before this request, and this is the only method in
                // this file that does so. The events come back as a plain list of DTOs, which
                // Map() wraps into a ListResponse.
                _taldeRexHttpClient.ReinstantiateHttpClient();

                var response = await _taldeRexHttpClient.Get<System.Collections.Generic.List<EventDto>>("v1/organizations", $"/{id}/events");

                return new RequestResult<ListResponse<Event>>()
                {
                    Data = response.IsSuccessful ? response.Data.Map() : null,
                    IsRequestSuccessful = response.IsSuccessful
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<ListResponse<Event>>() { IsRequestSuccessful = false };
            }
        }

        public async Task<RequestResult<object>> SendMessage(int id, string firstName, string lastName, string email, string comment)
        {
            try
            {
                // The contact body serializes to the keys "firstname", "lastName", "email" and
                // "comment" exactly as written in the anonymous object, so the two name keys are
                // cased differently. The call also passes false as a fourth argument to Post,
                // which no other post in this file does.
                var response = await _taldeRexHttpClient.Post<object>("v1/organizations",
                    $"/{id}/contact",
                    new StringContent(JsonConvert.SerializeObject(
                        new
                        {
                            firstname = firstName,
                            lastName = lastName,
                            email = email,
                            comment = comment
                        }), Encoding.UTF8, "application/json"),
                    false);

                return new RequestResult<object>() 
                { 
                    IsRequestSuccessful = response.IsSuccessful, 
                    ResponseMessage = response.ErrorMessage 
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<object>() { IsRequestSuccessful = false, ResponseMessage = "Error sending a message" };
            }
        }

        public async Task<RequestResult<object>> Like(int id, bool like)
        {
            try
            {
                // The like state is sent explicitly as {"liked":true} or {"liked":false} to
                // "/{id}/likes", so the same call handles both liking and unliking.
                var response = await _taldeRexHttpClient.Post<string>("v1/organizations",
                    $"/{id}/likes",
                    new StringContent(JsonConvert.SerializeObject(
                        new
                        {
                            liked = like
                        }), Encoding.UTF8, "application/json"));

                // The reply, typed as a string, is not copied into Data, and only the success flag
                // and the error message reach the caller.
                return new RequestResult<object>() 
                { 
                    IsRequestSuccessful = response.IsSuccessful, 
                    ResponseMessage = response.ErrorMessage 
                };
            }
            catch (Exception ex)
            {
                ex.Log();
                return new RequestResult<object>() { IsRequestSuccessful = false, ResponseMessage = "Error liking an organization!" };
            }
        }
    }
}
