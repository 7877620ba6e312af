/*
 * Events API contract: lists of past and upcoming events with identical filter parameters, a
 * featured event, and event details by id. FAQ, overview, exhibitors, speakers, pricing and
 * schedule are each fetched by their own call.
 */
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IEventsService
    {
        /// <summary>
        /// Sorting defaults to "Newest" with 8 items per page; myEvents is a nullable bool, so it
        /// has three possible states instead of two.
        /// </summary>
        Task<RequestResult<ListResponse<Event>>> GetPastEvents(int[] tagIds = null, string sortBy = "Newest", int page = 1, int pageSize = 8, bool? myEvents = null, string searchText = "");
        Task<RequestResult<ListResponse<Event>>> GetUpcomingEvents(int[] tagIds = null, string sortBy = "Newest", int page = 1, int pageSize = 8, bool? myEvents = null, string searchText = "");
        Task<RequestResult<Event>> GetFeaturedEvent();
        Task<RequestResult<EventDetails>> GetEventDetails(int id);
        Task<RequestResult<EventFAQModel>> GetEventFaq(int id);
        Task<RequestResult<EventOverviewModel>> GetEventOverview(int id);
        Task<RequestResult<EventExhibitorsModel>> GetEventExhibitors(int id);
        Task<RequestResult<EventSpeakersModel>> GetEventSpeakers(int id);
        Task<RequestResult<EventPricingModel>> GetEventPricing(int id);
        Task<RequestResult<EventScheduleModel>> GetEventSchedule(int id);
    }
}
