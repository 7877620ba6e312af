using System.Linq;
using BelbeVia.Controls;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Xamarin.Forms;
using Xunit;
using Instrumentation = Android.App.Instrumentation;

namespace BelbeVia.Tests
{
    /// <summary>The Events tab's jobs, from MainActivity's start against the backend stand-in.</summary>
    [Collection("Android start")]
    public class EventJobTests : AppTestBase
    {
        public EventJobTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        static string[] Titles(System.Collections.Generic.IEnumerable<Models.Ui.Event> events) => events.Select(e => e.Title).ToArray();

        EventsPage OpenEventsTab()
        {
            SignIn();
            Launch();
            WaitForTopPage<HomePage>();
            var page = OpenTab<EventsPage>(3);
            CloseHelp();
            var vm = (EventTabPageViewModel)page.BindingContext;
            WaitUntil(() => vm.FeaturedEvent != null && vm.PastEvents != null && !vm.ShowLoader, () => "The events did not load.");
            return page;
        }

        // The events list as the header of the tab's list shows it.
        static Element Header(Page page) => (Element)Descendants(page).OfType<CollectionView>().Single().Header;

        AllEventsPage OpenAll(EventsPage tab, System.Windows.Input.ICommand viewAll, int count)
        {
            Tap(Header(tab), viewAll);
            var page = WaitForTopPage<AllEventsPage>();
            var vm = (AllEventsPageViewModel)page.BindingContext;
            WaitUntil(() => vm.Items?.Count == count && !vm.ShowLoader, () => "All events did not load: " + vm.Items?.Count);
            return page;
        }

        EventDetailsPage OpenEvent(int id)
        {
            var tab = OpenEventsTab();
            Tap(Header(tab), ((EventTabPageViewModel)tab.BindingContext).NavigateToEventDetailsCommand, id);
            var page = WaitForTopPage<EventDetailsPage>();
            var vm = (EventDetailsPageViewModel)page.BindingContext;
            WaitUntil(() => vm.EventOverviewModel != null && !vm.ShowLoader, () => "The event did not load.");
            return page;
        }

        // Picks the item at index in the named (hidden) picker, as the picker dialog does.
        static void Pick(Page page, string picker, int index) =>
            Instrumentation.RunOnMainSync(() => Descendants(page).OfType<Picker>().Single(p => p.StyleId == picker).SelectedIndex = index);

        static string[] Slots(System.Collections.Generic.IEnumerable<Models.Ui.EventSchedule> slots) => slots.Select(s => s.Name).ToArray();

        // Job 8: an event's overview, schedule, sessions (by date, time and type), speakers, exhibitors, pricing, FAQ; a sponsor.
        [Fact]
        public void EventDetails()
        {
            var page = OpenEvent(1);
            var vm = (EventDetailsPageViewModel)page.BindingContext;
            Assert.Equal("Global Volunteer Summit", vm.EventDetails.Title);
            Assert.True(vm.EventOverviewTabVisible);
            Assert.Contains("networking", vm.EventOverviewModel.OverviewCleaned);

            // Schedule: the first day's slots; another day from the date picker.
            Tap(page, vm.ScheduleTabSelectedCommand);
            WaitUntil(() => vm.EventScheduleTabVisible);
            Assert.Equal(new[] { "Opening", "Workshops" }, Slots(vm.SchedulesOnSelectedDate));
            Pick(page, "pck_SelectedScheduleDate", 1);
            Assert.Equal(new[] { "Panel" }, Slots(vm.SchedulesOnSelectedDate));

            // Sessions: by time, by type (in person), by date.
            Tap(page, vm.SessionsTabSelectedCommand);
            WaitUntil(() => vm.EventSessionsTabVisible);
            Assert.Equal(new[] { "Opening", "Workshops" }, Slots(vm.SessionsOnSelectedDate));
            Assert.True(vm.HasMoreSessions);
            Assert.Equal(new[] { "Select Time", "9:00 AM", "11:00 AM" }, vm.EventSessionsModel.PickerScheduledTimes.Select(t => t.ScheduleTimeFormatted));
            Pick(page, "pck_SelectedSessionTime", 2);
            Assert.Equal(new[] { "Workshops" }, Slots(vm.SessionsOnSelectedDate));
            Assert.Equal(2, vm.SessionsOnSelectedDate[0].Sessions.Count);
            Pick(page, "pck_SelectedSessionType", 1);
            Assert.Equal("In Person", vm.SelectedEventTypeFormatted);
            Assert.Equal(new[] { "Workshop: leading volunteers" }, vm.SessionsOnSelectedDate.SelectMany(s => s.Sessions).Select(s => s.Name));
            Pick(page, "pck_SelectedSessionDate", 1);
            Assert.Equal(new[] { "Panel" }, Slots(vm.SessionsOnSelectedDate));
            Assert.Equal("All", vm.SelectedEventTypeFormatted);

            // Speakers, exhibitors, pricing, FAQ.
            Tap(page, vm.SpeakersTabSelectedCommand);
            WaitUntil(() => vm.EventSpeakersTabVisible);
            Assert.Equal(new[] { "Maria Lopez", "Lena Vogel", "Dr. Jin Park" }, vm.EventSpeakersModel.Speakers.Select(s => s.Name));
            Tap(page, vm.ExhibitorsTabSelectedCommand);
            WaitUntil(() => vm.EventExhibitorsTabVisible);
            Assert.Equal(new[] { "Clear Water Alliance", "Health Bridges" }, vm.EventExhibitorsModel.Organizations.Select(o => o.Name));
            Assert.Equal("Booth(s): B4, B5", vm.EventExhibitorsModel.Organizations[1].BoothsFormatted);
            Tap(page, vm.PricingTabSelectedCommand);
            WaitUntil(() => vm.EventPricingTabVisible);
            Assert.Equal(new[] { "Early bird", "Regular" }, vm.EventPricingModel.InPersonPricings.Select(p => p.Title));
            Assert.Equal("$149", vm.EventPricingModel.InPersonPricings[0].Prices[0].AmountFormatted);
            Tap(page, vm.FAQTabSelectedCommand);
            WaitUntil(() => vm.EventFAQTabVisible);
            Assert.Equal(2, vm.EventFAQModel.Items.Count);

            // A sponsor's logo on the overview opens its organization.
            Tap(page, vm.OverviewTabSelectedCommand);
            Assert.True(vm.EventOverviewTabVisible && !vm.EventFAQTabVisible);
            Tap(page, vm.OpenOrganizationCommand, 4);
            var organization = WaitForTopPage<OrganizationDetailsPage>();
            WaitUntil(() => ((OrganizationDetailsPageViewModel)organization.BindingContext).OrganizationDetails?.Name == "Green Futures");
        }

        // Job 7: upcoming, past and featured events; all of either, with sort and paging.
        [Fact]
        public void EventsTab()
        {
            var tab = OpenEventsTab();
            var vm = (EventTabPageViewModel)tab.BindingContext;

            // The featured event, and the upcoming ones (soonest first) without it; the past ones, latest first.
            Assert.Equal("Global Volunteer Summit", vm.FeaturedEvent.Title);
            var upcoming = new[] { "Volunteer Lounge", "Clean Water Day", "Reading Festival for Kids", "Mission Training Weekend" };
            Assert.Equal(upcoming, Titles(vm.UpcomingEvents));
            Assert.Equal(upcoming, Descendants(Header(tab)).OfType<UpcomingEventCard>().Select(c => c.Name));
            Assert.Equal(8, vm.PastEvents.Count);
            Assert.Equal("Fundraising Masterclass", vm.PastEvents[0].Title);

            // All past events: eight a page, the end of the list brings the ninth; sorted oldest first.
            var all = OpenAll(tab, vm.ViewAllPastEventsCommand, 8);
            var allVm = (AllEventsPageViewModel)all.BindingContext;
            Assert.Equal("PAST EVENTS", allVm.Name);
            var list = Descendants(all).OfType<ListView>().Single(l => l.IsVisible);
            ScrollToEnd(list);
            WaitUntil(() => allVm.Items.Count == 9);
            Tap(list.HeaderElement, allVm.SetOrderingCommand);
            var popup = WaitForTopPage<SelectOrderingPopup>();
            Tap(popup, ((SelectOrderingPopupViewModel)popup.BindingContext).SelectOrderingCommand, "Oldest");
            WaitUntil(() => allVm.CurrentOrdering == "Oldest" && allVm.Items[0].Title == "Spring Food Drive");
            Assert.Equal(8, allVm.Items.Count);
            ScrollToEnd(list);
            WaitUntil(() => allVm.Items.Count == 9);
            Assert.Equal("Fundraising Masterclass", allVm.Items[8].Title);

            // All upcoming events, the featured one among them.
            Tap(all, allVm.GoBackCommand);
            WaitForTopPage<EventsPage>();
            all = OpenAll(tab, vm.ViewAllUpcomingEventsCommand, 5);
            allVm = (AllEventsPageViewModel)all.BindingContext;
            Assert.Equal("UPCOMING EVENTS", allVm.Name);
            Assert.Contains("Global Volunteer Summit", Titles(allVm.Items));
        }
    }
}
