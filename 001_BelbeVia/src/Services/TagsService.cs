/*
 * Fetches tag groups from the general and organization tag endpoints and posts the user's chosen
 * tag sets through the shared API client. The two fetch methods share one shape: they request a
 * list of TagGroupDto, map it to InterestGroup models, and turn any exception into a logged,
 * failed result.
 */
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;
using InterestGroup = BelbeVia.Models.Ui.InterestGroup;

namespace BelbeVia.Services
{
    public class TagsService : ITagsService
    {
        private readonly ITaldeRexHttpClient _taldeRexHttpClient;

        public TagsService(ITaldeRexHttpClient taldeRexHttpClient)
        {
            _taldeRexHttpClient = taldeRexHttpClient;
        }

        public async Task<RequestResult<List<InterestGroup>>> GetTags()
        {
            try
            {
                var response = await _taldeRexHttpClient.Get<List<TagGroupDto>>("v1/tags", "", false);
                // Unlike the stories service, Data is mapped whether or not the request succeeded,
                // so Map runs on whatever data the client returned.
                return new RequestResult<List<InterestGroup>>
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    Data = response.Data.Map()
                };
            }
            catch (System.Exception e)
            {
                e.Log();
                return new RequestResult<List<InterestGroup>> {IsRequestSuccessful = false};
            }
        }

        public async Task<RequestResult<List<InterestGroup>>> GetOrganizationTags()
        {
            try
            {
                // Uses the same request shape as GetTags against v1/organizationtags; the result
                // type is identical, so callers can treat both lists alike.
                var response = await _taldeRexHttpClient.Get<List<TagGroupDto>>("v1/organizationtags", "", false);
               
                return new RequestResult<List<InterestGroup>>
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    Data = response.Data.Map()
                };
            }
            catch (System.Exception e)
            {
                e.Log();
                return new RequestResult<List<InterestGroup>> {IsRequestSuccessful = false};
            }
        }

        public async Task<bool> UpdateUserTags(List<TagSetDto> tagSetsDto)
        {
            try
            {
                // The list is wrapped so the body is {"tagSetDtos":[...]}; that key comes from the
                // anonymous member's name and is what the endpoint receives.
                var response = await _taldeRexHttpClient.Post<string>( "v1/tags", "/usertags",
                    new StringContent(JsonConvert.SerializeObject(new {tagSetDtos = tagSetsDto }), Encoding.UTF8, "application/json"),false);
                return response.IsSuccessful;
            }
            catch (System.Exception e)
            {
                e.Log();
                return false;
            }
        }
    }
}
