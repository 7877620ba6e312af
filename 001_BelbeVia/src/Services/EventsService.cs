/*
 * Fetches event data from an HTTP API through an injected client and maps the returned transfer
 * objects into UI models. Every method follows one pattern: build a resource path with an optional
 * suffix or query string, await a typed Get, then map Data only when the result reports success.
 * An unsuccessful result passes its flag through with null Data. Any exception raised inside the
 * try is logged under the method's name and turned into a result with IsRequestSuccessful false,
 * so callers check the flag rather than catching.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;

namespace BelbeVia.Services
{
    public class EventsService : IEventsService
    {
        /// <summary>
        /// Set once in the constructor and used by every method; the service holds no other state.
        /// </summary>
        private readonly ITaldeRexHttpClient _taldeRexHttpClient;

        public EventsService(ITaldeRexHttpClient taldeRexHttpClient)
        {
            _taldeRexHttpClient = taldeRexHttpClient;
        }

        /// <summary>
        /// Builds a query string from the filters, then requests the past-events list. With all
        /// defaults the query is "?Sort=Newest&amp;Page=1&amp;PageSize=8".
        /// </summary>
        public async Task<RequestResult<Models.Ui.ListResponse<Event>>> GetPastEvents(int[] tagIds = null,  string sortBy = "Newest", int page = 1, int pageSize = 8, bool? myEvents = null, string searchText = "")
        {
            try
            {
                // Only the two list methods call this before their request; the single-item
                // methods further down use the client as it is.
                _taldeRexHttpClient.ReinstantiateHttpClient();

                // Sort, page and page size are inserted as given, without escaping or range
                // checks, so a zero or negative page is sent unchanged.
                var endpoint = $"?Sort={sortBy}&Page={page}&PageSize={pageSize}";

                if (tagIds != null)
                {
                    // A tag array of {3, 7} produces "&TagIds=3&TagIds=7", one repeated key per
                    // id. An empty array still appends "&TagIds=" with an empty value.
                    endpoint += $"&TagIds=";
                    endpoint += string.Join("&TagIds=", tagIds);
                }

                if (myEvents != null)
                {
                    // A bool interpolates as "True" or "False". Leaving myEvents null omits the
                    // parameter entirely, which differs from sending False.
                    endpoint += $"&MyEvents={myEvents}";
                }
                
                if (!string.IsNullOrEmpty(searchText))
                {
                    // The keyword is URL encoded before it is appended, so spaces, "&" or "#" in
                    // the search text stay part of the Keyword value. An empty or null
                    // search text adds nothing.
                    endpoint += "&Keyword=" + Uri.EscapeDataString(searchText);
                }
                
                // The query string goes as a separate argument from the "v1/pastevents" path.
                var result = await _taldeRexHttpClient.Get<ListResponseDto<EventDto>>($"v1/pastevents", endpoint);
                
                // Data is mapped only on success, so the Data of a failed response is never read.
                // On failure the caller gets null Data alongside the false flag.
                return new RequestResult<Models.Ui.ListResponse<Event>>
                {
                    Data = result.IsSuccessful ? result.Data.Map() : null,
                    IsRequestSuccessful = result.IsSuccessful
                };
            }
            catch (Exception e)
            {
                // The exception is logged with the method name. The caller receives only a failure
                // flag and no error details.
                e.Log("", null, nameof(GetPastEvents));
                return new RequestResult<Models.Ui.ListResponse<Event>>
                {
                    IsRequestSuccessful = false
                };
            }
        }
        
        /// <summary>
        /// Builds its query exactly like GetPastEvents, with the same parameters, defaults and
        /// encoding. Only the requested path differs.
        /// </summary>
        public async Task<RequestResult<Models.Ui.ListResponse<Event>>> GetUpcomingEvents(int[] tagIds = null, string sortBy = "Newest", int page = 1, int pageSize = 8, bool? myEvents = null, string searchText = "")
        {
            try
            {
                _taldeRexHttpClient.ReinstantiateHttpClient();

                var endpoint = $"?Sort={sortBy}&Page={page}&PageSize={pageSize}";

                if (tagIds != null)
                {
                    endpoint += $"&TagIds=";
                    // Each id after the first gets its own "&TagIds=" prefix from the join
                    // separator.
                    endpoint += string.Join("&TagIds=", tagIds);
                }

                if (myEvents != null)
                {
                    endpoint += $"&MyEvents={myEvents}";
                }
                
                if (!string.IsNullOrEmpty(searchText))
                {
                    // The search text is encoded the same way as in GetPastEvents.
                    endpoint += "&Keyword=" + Uri.EscapeDataString(searchText);
                }
                
                // Same query shape as the past-events call, sent to the upcoming-events path.
                var result = await _taldeRexHttpClient.Get<ListResponseDto<EventDto>>($"v1/upcomingevents", endpoint);
                
                return new RequestResult<Models.Ui.ListResponse<Event>>
                {
                    Data = result.IsSuccessful ? result.Data.Map() : null,
                    IsRequestSuccessful = result.IsSuccessful
                };
            }
            catch (Exception e)
            {
                e.Log("", null, nameof(GetUpcomingEvents));
                return new RequestResult<Models.Ui.ListResponse<Event>>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        /// <summary>
        /// Takes no filters or paging, so it passes only the path and no suffix.
        /// </summary>
        public async Task<RequestResult<Event>> GetFeaturedEvent()
        {
            try
            {
                // Unlike the list methods, this call does not reinstantiate the client first.
                var result = await _taldeRexHttpClient.Get<EventDto>($"v1/featuredevent");
                return new RequestResult<Event>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    Data = result.IsSuccessful ? result.Data.Map(): null
                };
            }
            catch (Exception e)
            {
                e.Log("", null, nameof(GetFeaturedEvent));
                return new RequestResult<Event>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        /// <summary>
        /// The id becomes a path suffix, so id 42 yields "/42" after "v1/events". The id is not
        /// validated, and zero or negative values are sent unchanged.
        /// </summary>
        public async Task<RequestResult<EventDetails>> GetEventDetails(int id)
        {
            try
            {
                // The faq, overview, exhibitors, speakers, pricing and schedule methods below
                // reuse this base path. Each appends its own segment after the id.
                var result = await _taldeRexHttpClient.Get<EventDetailsDto>($"v1/events",  $"/{id}");
                return new RequestResult<EventDetails>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    Data = result.IsSuccessful ? result.Data.Map(): null
                };
            }
            catch (Exception e)
            {
                e.Log("", null, nameof(GetEventDetails));
                return new RequestResult<EventDetails>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        /// <summary>
        /// Requests the FAQ sub-resource of one event. For id 42 the suffix is "/42/faq".
        /// </summary>
        public async Task<RequestResult<EventFAQModel>> GetEventFaq(int id)
        {
            try
            {
                var result = await _taldeRexHttpClient.Get<EventFaqDto>($"v1/events", $"/{id}/faq");
                return new RequestResult<EventFAQModel>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    Data = result.IsSuccessful ? result.Data.Map(): null
                };
            }
            catch (Exception e)
            {
                e.Log("", null, nameof(GetEventFaq));
                return new RequestResult<EventFAQModel>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        /// <summary>
        /// Requests the overview sub-resource, with the suffix "/{id}/overview", and maps it into
        /// an overview model.
        /// </summary>
        public async Task<RequestResult<EventOverviewModel>> GetEventOverview(int id)
        {
            try
            {
                var result = await _taldeRexHttpClient.Get<EventOverviewDto>($"v1/events", $"/{id}/overview");
                return new RequestResult<EventOverviewModel>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    Data = result.IsSuccessful ? result.Data.Map(): null
                };
            }
            catch (Exception e)
            {
                e.Log("", null, nameof(GetEventOverview));
                return new RequestResult<EventOverviewModel>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        /// <summary>
        /// Requests the exhibitors sub-resource, with the suffix "/{id}/exhibitors", using the same
        /// success-gated mapping.
        /// </summary>
        public async Task<RequestResult<EventExhibitorsModel>> GetEventExhibitors(int id)
        {
            try
            {
                var result = await _taldeRexHttpClient.Get<EventExhibitorsDto>($"v1/events", $"/{id}/exhibitors");
                return new RequestResult<EventExhibitorsModel>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    Data = result.IsSuccessful ? result.Data.Map(): null
                };
            }
            catch (Exception e)
            {
                e.Log("", null, nameof(GetEventExhibitors));
                return new RequestResult<EventExhibitorsModel>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        /// <summary>
        /// Requests the speakers sub-resource, with the suffix "/{id}/speakers".
        /// </summary>
        public async Task<RequestResult<EventSpeakersModel>> GetEventSpeakers(int id)
        {
            try
            {
                var result = await _taldeRexHttpClient.Get<EventSpeakersDto>($"v1/events", $"/{id}/speakers");
                return new RequestResult<EventSpeakersModel>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    Data = result.IsSuccessful ? result.Data.Map(): null
                };
            }
            catch (Exception e)
            {
                e.Log("", null, nameof(GetEventSpeakers));
                return new RequestResult<EventSpeakersModel>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        /// <summary>
        /// Requests the pricing sub-resource, with the suffix "/{id}/pricing".
        /// </summary>
        public async Task<RequestResult<EventPricingModel>> GetEventPricing(int id)
        {
            try
            {
                var result = await _taldeRexHttpClient.Get<EventPricingDto>($"v1/events", $"/{id}/pricing");
                return new RequestResult<EventPricingModel>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    Data = result.IsSuccessful ? result.Data.Map(): null
                };
            }
            catch (Exception e)
            {
                e.Log("", null, nameof(GetEventPricing));
                return new RequestResult<EventPricingModel>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        /// <summary>
        /// Requests the schedule sub-resource, with the suffix "/{id}/schedule". Failure handling
        /// is the same as in the other single-event methods.
        /// </summary>
        public async Task<RequestResult<EventScheduleModel>> GetEventSchedule(int id)
        {
            try
            {
                var result = await _taldeRexHttpClient.Get<EventScheduleDto>($"v1/events", $"/{id}/schedule");
                return new RequestResult<EventScheduleModel>
                {
                    IsRequestSuccessful = result.IsSuccessful,
                    Data = result.IsSuccessful ? result.Data.Map(): null
                };
            }
            catch (Exception e)
            {
                // As in every method here, the exception is logged and the caller gets a failed
                // result with null Data instead of an exception.
                e.Log("", null, nameof(GetEventSchedule));
                return new RequestResult<EventScheduleModel>
                {
                    IsRequestSuccessful = false
                };
            }
        }
    }
}
