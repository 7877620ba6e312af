/*
 * Drives the app's Events tab and event details pages through their view models and on-screen
 * controls, and checks what they show against the test backend's events and, through OnServer,
 * against its Store. OpenEventsTab launches the app, opens tab index 3 and waits for the featured
 * and past events. OpenEvent builds on it to open one event's details by id, and OpenAll opens the
 * full upcoming or past list from the tab's header. Each test first signs in as the demo user, a
 * fresh account or a guest. That choice matters: AGuestCannotRegister shows that registration
 * depends on who the caller is. The "Android start" collection keeps xUnit from running these
 * tests in parallel with others in that collection, since each one launches the same app.
 */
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
        /// <summary>
        /// Hands the shared backend fixture to the base class; RegisterAndJoinLive later reads the
        /// backend's address through _fixture.
        /// </summary>
        public EventJobTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Projects events to their titles so that whole lists can be compared in order with
        /// Assert.Equal.
        /// </summary>
        static string[] Titles(System.Collections.Generic.IEnumerable<Models.Ui.Event> events) => events.Select(e => e.Title).ToArray();

        /// <summary>
        /// This does not sign in, so callers must do that first. It waits for FeaturedEvent,
        /// PastEvents and a hidden loader together, so no assertion runs on a half-loaded tab.
        /// AGuestCannotRegister repeats these steps itself because it needs the guest login between
        /// launch and the home page.
        /// </summary>
        EventsPage OpenEventsTab()
        {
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

        /// <summary>
        /// Taps the view-all command on the tab's header and waits until exactly count items are
        /// loaded and the loader is off. Count is the first page's size the caller expects: 8 for
        /// past and 5 for upcoming. A wrong size fails here, and the message gives the count that
        /// did load.
        /// </summary>
        AllEventsPage OpenAll(EventsPage tab, System.Windows.Input.ICommand viewAll, int count)
        {
            Tap(Header(tab), viewAll);
            var page = WaitForTopPage<AllEventsPage>();
            var vm = (AllEventsPageViewModel)page.BindingContext;
            WaitUntil(() => vm.Items?.Count == count && !vm.ShowLoader, () => "All events did not load: " + vm.Items?.Count);
            return page;
        }

        // Upcoming, past and featured events; all of either, with sort and paging.
        [Fact]
        public void EventsTab()
        {
            SignIn();
            var tab = OpenEventsTab();
            var vm = (EventTabPageViewModel)tab.BindingContext;

            // The featured event, and the upcoming ones (soonest first) without it; the past ones, latest first.
            Assert.Equal("Global Volunteer Summit", vm.FeaturedEvent.Title);
            // The same four titles must show both in the view model and in the UpcomingEventCard
            // controls inside the header. This checks the cards' binding as well as the data, and
            // the featured event is absent from both.
            var upcoming = new[] { "Volunteer Lounge", "Clean Water Day", "Reading Festival for Kids", "Mission Training Weekend" };
            Assert.Equal(upcoming, Titles(vm.UpcomingEvents));
            Assert.Equal(upcoming, Descendants(Header(tab)).OfType<UpcomingEventCard>().Select(c => c.Name));
            // Only eight past events come back although nine exist: the tab shows the first page
            // of eight, and the ninth is reached only in the full list below.
            Assert.Equal(8, vm.PastEvents.Count);
            Assert.Equal("Fundraising Masterclass", vm.PastEvents[0].Title);

            // All past events: eight a page, the end of the list brings the ninth; sorted oldest first.
            var all = OpenAll(tab, vm.ViewAllPastEventsCommand, 8);
            var allVm = (AllEventsPageViewModel)all.BindingContext;
            Assert.Equal("PAST EVENTS", allVm.Name);
            // The page may hold more than one ListView. Only the visible one is on screen, and
            // Single fails unless exactly one is visible.
            var list = Descendants(all).OfType<ListView>().Single(l => l.IsVisible);
            // Reaching the end asks for the second page, which holds only the ninth past event,
            // hence the wait for 9.
            ScrollToEnd(list);
            WaitUntil(() => allVm.Items.Count == 9);
            // The ordering control sits in the list's header, so the tap goes to HeaderElement.
            Tap(list.HeaderElement, allVm.SetOrderingCommand);
            var popup = WaitForTopPage<SelectOrderingPopup>();
            // The popup's command takes the ordering's display name as its parameter.
            Tap(popup, ((SelectOrderingPopupViewModel)popup.BindingContext).SelectOrderingCommand, "Oldest");
            // Waiting on both the new ordering and the first title keeps the test from reading the
            // old list. The reload starts again at page 1, so the count drops back to 8. The end
            // then brings the ninth again, and Fundraising Masterclass, first in the tab's
            // latest-first list, is last here.
            WaitUntil(() => allVm.CurrentOrdering == "Oldest" && allVm.Items[0].Title == "Spring Food Drive");
            Assert.Equal(8, allVm.Items.Count);
            ScrollToEnd(list);
            WaitUntil(() => allVm.Items.Count == 9);
            Assert.Equal("Fundraising Masterclass", allVm.Items[8].Title);

            // All upcoming events, the featured one among them.
            Tap(all, allVm.GoBackCommand);
            WaitForTopPage<EventsPage>();
            // Five upcoming items are expected: the tab's four plus the featured event. The tab
            // shows the featured event apart, but the full list includes it.
            all = OpenAll(tab, vm.ViewAllUpcomingEventsCommand, 5);
            allVm = (AllEventsPageViewModel)all.BindingContext;
            Assert.Equal("UPCOMING EVENTS", allVm.Name);
            Assert.Contains("Global Volunteer Summit", Titles(allVm.Items));
        }

        /// <summary>
        /// Signs in as the demo user, so tests that need another caller open the details their own
        /// way. The event id is the command's parameter. The wait is on EventOverviewModel because
        /// the overview is the tab shown first.
        /// </summary>
        EventDetailsPage OpenEvent(int id)
        {
            SignIn();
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

        // The web view over the event's page, as its renderer has it.
        static Android.Webkit.WebView WebView(Page page) =>
            ((Xamarin.Forms.Platform.Android.WebViewRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer(Descendants(page).OfType<WebView>().Single())).Control;

        // An event's overview, schedule, sessions (by date, time and type), speakers, exhibitors, pricing, FAQ; a sponsor.
        [Fact]
        public void EventDetails()
        {
            // Event 1 is the featured Global Volunteer Summit, the same event the tab features.
            var page = OpenEvent(1);
            var vm = (EventDetailsPageViewModel)page.BindingContext;
            Assert.Equal("Global Volunteer Summit", vm.EventDetails.Title);
            Assert.True(vm.EventOverviewTabVisible);
            Assert.Contains("networking", vm.EventOverviewModel.OverviewCleaned);

            // Schedule: the first day's slots; another day from the date picker.
            Tap(page, vm.ScheduleTabSelectedCommand);
            WaitUntil(() => vm.EventScheduleTabVisible);
            // Day one of event 1 has two slots and day two has one. Pick runs on the main thread
            // and returns only after the selection is set. The assertion follows at once, so the
            // view model must refilter within the selection change itself.
            Assert.Equal(new[] { "Opening", "Workshops" }, Slots(vm.SchedulesOnSelectedDate));
            Pick(page, "pck_SelectedScheduleDate", 1);
            Assert.Equal(new[] { "Panel" }, Slots(vm.SchedulesOnSelectedDate));

            // Sessions: by time, by type (in person), by date.
            Tap(page, vm.SessionsTabSelectedCommand);
            WaitUntil(() => vm.EventSessionsTabVisible);
            Assert.Equal(new[] { "Opening", "Workshops" }, Slots(vm.SessionsOnSelectedDate));
            // HasMoreSessions is true for event 1, whose Workshops slot holds two sessions. For
            // event 3 it is false.
            Assert.True(vm.HasMoreSessions);
            Assert.Equal(new[] { "Select Time", "9:00 AM", "11:00 AM" }, vm.EventSessionsModel.PickerScheduledTimes.Select(t => t.ScheduleTimeFormatted));
            // The time picker starts with the Select Time placeholder, so index 2 is 11:00 AM.
            // That leaves only the Workshops slot, with both of its sessions.
            Pick(page, "pck_SelectedSessionTime", 2);
            Assert.Equal(new[] { "Workshops" }, Slots(vm.SessionsOnSelectedDate));
            Assert.Equal(2, vm.SessionsOnSelectedDate[0].Sessions.Count);
            // Type index 1 is In Person, and of the two workshop sessions only one is in person.
            Pick(page, "pck_SelectedSessionType", 1);
            Assert.Equal("In Person", vm.SelectedEventTypeFormatted);
            Assert.Equal(new[] { "Workshop: leading volunteers" }, vm.SessionsOnSelectedDate.SelectMany(s => s.Sessions).Select(s => s.Name));
            // Moving to day two shows its Panel slot and sets the type filter back to All, so the
            // type filter does not carry over to another date.
            Pick(page, "pck_SelectedSessionDate", 1);
            Assert.Equal(new[] { "Panel" }, Slots(vm.SessionsOnSelectedDate));
            Assert.Equal("All", vm.SelectedEventTypeFormatted);

            // Speakers, exhibitors, pricing, FAQ.
            Tap(page, vm.SpeakersTabSelectedCommand);
            WaitUntil(() => vm.EventSpeakersTabVisible);
            // The expected speaker order is not by name, so it checks the order as the page
            // receives it, not a sort.
            Assert.Equal(new[] { "Maria Lopez", "Lena Vogel", "Dr. Jin Park" }, vm.EventSpeakersModel.Speakers.Select(s => s.Name));
            Tap(page, vm.ExhibitorsTabSelectedCommand);
            WaitUntil(() => vm.EventExhibitorsTabVisible);
            Assert.Equal(new[] { "Clear Water Alliance", "Health Bridges" }, vm.EventExhibitorsModel.Organizations.Select(o => o.Name));
            // The second exhibitor's booths are joined with a comma after the Booth(s): prefix.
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
            // Going back to the overview must hide the FAQ tab; only one tab's content is visible
            // at a time.
            Assert.True(vm.EventOverviewTabVisible && !vm.EventFAQTabVisible);
            // The sponsor is opened by organization id 4, which must load as Green Futures.
            Tap(page, vm.OpenOrganizationCommand, 4);
            var organization = WaitForTopPage<OrganizationDetailsPage>();
            WaitUntil(() => ((OrganizationDetailsPageViewModel)organization.BindingContext).OrganizationDetails?.Name == "Green Futures");
        }

        // A slot tapped on the schedule opens the sessions at its date and time.
        [Fact]
        public void AScheduleSlotOpensItsSessions()
        {
            var page = OpenEvent(1);
            var vm = (EventDetailsPageViewModel)page.BindingContext;
            Tap(page, vm.ScheduleTabSelectedCommand);
            WaitUntil(() => vm.EventScheduleTabVisible);

            // The command takes the slot object itself from SchedulesOnSelectedDate, not its name
            // or id.
            Tap(page, vm.NavigateToSessionCommand, vm.SchedulesOnSelectedDate.Single(s => s.Name == "Workshops"));

            WaitUntil(() => vm.EventSessionsTabVisible, () => "The sessions did not open.");
            Assert.Equal(new[] { "Workshops" }, Slots(vm.SessionsOnSelectedDate));
            // The session time filter takes the slot's start, 11:00 AM, so only Workshops is
            // listed.
            Assert.Equal("11:00 AM", vm.SelectedSessionTimeFormatted);
        }

        // Sessions where no slot holds two are filtered by type alone; a time that a session starts at, but not its slot, keeps that slot.
        [Fact]
        public void SessionsFilterByTypeAndBySessionTime()
        {
            var page = OpenEvent(3);
            var vm = (EventDetailsPageViewModel)page.BindingContext;
            Tap(page, vm.SessionsTabSelectedCommand);
            WaitUntil(() => vm.EventSessionsTabVisible);
            // With no slot holding two sessions, HasMoreSessions is false for event 3.
            Assert.False(vm.HasMoreSessions);
            Pick(page, "pck_SelectedSessionType", 1);
            Assert.Equal(new[] { "Story time" }, Slots(vm.SessionsOnSelectedDate));

            Pick(page, "pck_SelectedSessionDate", 1);
            // Day two of event 3 offers 10:00 AM and 11:30 AM after the placeholder, so index 2
            // picks 11:30 AM and Workshops stays listed through one of its sessions.
            Assert.Equal(new[] { "Select Time", "10:00 AM", "11:30 AM" }, vm.EventSessionsModel.PickerScheduledTimes.Select(t => t.ScheduleTimeFormatted));
            Pick(page, "pck_SelectedSessionTime", 2);
            Assert.Equal(new[] { "Workshops" }, Slots(vm.SessionsOnSelectedDate));
        }

        // Register for an event (the web token makes the registration address the web view opens); join it live.
        [Fact]
        public void RegisterAndJoinLive()
        {
            // A fresh account starts unregistered for event 7, so the backend check below shows
            // this test's own registration.
            var email = SignInAsNewUser();
            var tab = OpenEventsTab();
            // NavigateToRegisterEvent opens event 7's details on the pricing tab, which the
            // following wait checks.
            Tap(Header(tab), ((EventTabPageViewModel)tab.BindingContext).NavigateToRegisterEvent, 7);
            var page = WaitForTopPage<EventDetailsPage>();
            var vm = (EventDetailsPageViewModel)page.BindingContext;
            WaitUntil(() => vm.EventPricingTabVisible && vm.EventDetails != null && !vm.ShowLoader, () => "The pricing did not open.");

            // The virtual pass's REGISTER: a fresh web token in the sign-in address that returns to the registration.
            Tap(page, vm.RegisterForEventCommand, Enums.EventType.VirtualOnly);
            WaitUntil(() => vm.ShowWebView);
            var web = _fixture.Api.BaseAddress + "web/";
            // The address is the backend's base plus web/, then a token, then the escaped return
            // path. That path carries the venue type and id=7, which the sign-in page reads to
            // register the user.
            Assert.StartsWith(web + "account/crosssiteauthenticate?accessToken=", vm.EventWebViewSource);
            Assert.EndsWith("&returnUrl=" + System.Uri.EscapeDataString("/events/volunteer-lounge/register?availableToEventVenueType=VirtualOnly&id=7"), vm.EventWebViewSource);
            var view = WebView(page);
            // The native Android WebView must have loaded the very address the view model exposes.
            Assert.Equal(vm.EventWebViewSource, view.Url);
            // Registered is the page title after a successful sign-in and registration, so this
            // wait covers the whole round trip through the web view.
            WaitUntil(() => view.Title == "Registered", () => "The registration page did not open: " + view.Title);
            // Asks the Store for event 7's details as the new user and reads
            // IsCurrentUserRegistered from the serialised result. This confirms the registration
            // at the backend, not only on the page.
            Assert.True(OnServer(s => System.Text.Json.JsonSerializer.SerializeToElement(
                s.EventDetails(new Api.Caller(s.CheckPassword(email, NewUserPassword), ""), 7))).GetProperty("IsCurrentUserRegistered").GetBoolean());
            Tap(page, vm.CloseWebViewCommand);
            Assert.False(vm.ShowWebView);

            // The event is live: JOIN LIVE opens its live page.
            Assert.True(vm.EnableVirtualEventSpace);
            Tap(page, vm.OpenLiveEventCommand);
            Assert.True(vm.ShowWebView);
            // The live address uses the same slug, volunteer-lounge, as the registration's return
            // path.
            Assert.Equal(web + "live/volunteer-lounge", view.Url);
            WaitUntil(() => view.Title == "Volunteer Lounge", () => "The live page did not open: " + view.Title);
        }

        // A guest has no web token: REGISTER shows the error and opens no web view.
        [Fact]
        public void AGuestCannotRegister()
        {
            // Sets the onboarding key before launch; the test then expects the login page first,
            // where the guest login is tapped.
            Xamarin.Essentials.SecureStorage.SetAsync("onboarding", "yes").Wait();
            Launch();
            var login = WaitForTopPage<LoginPage>();
            Tap(login, ((LoginPageViewModel)login.BindingContext).GuestLoginCommand);
            WaitForTopPage<HomePage>();
            var tab = OpenTab<EventsPage>(3);
            CloseHelp();
            var tabVm = (EventTabPageViewModel)tab.BindingContext;
            // This waits on UpcomingEvents only, not on the featured and past events that
            // OpenEventsTab waits for.
            WaitUntil(() => tabVm.UpcomingEvents != null && !tabVm.ShowLoader);
            Tap(Header(tab), tabVm.NavigateToRegisterEvent, 7);
            var page = WaitForTopPage<EventDetailsPage>();
            var vm = (EventDetailsPageViewModel)page.BindingContext;
            WaitUntil(() => vm.EventPricingTabVisible && vm.EventDetails != null && !vm.ShowLoader);
            // The toast subscription starts once the details page has loaded, so the list collects
            // only what the register tap raises and must hold exactly one error.
            var toasts = new System.Collections.Generic.List<string>();
            Resolve<Prism.Events.IEventAggregator>().GetEvent<Events.ShowToastEvent>().Subscribe(t => toasts.Add(t.Description));

            Tap(page, vm.RegisterForEventCommand, Enums.EventType.VirtualOnly);

            WaitUntil(() => toasts.Count > 0);
            Assert.Equal(new[] { "Error registering for an event!" }, toasts);
            Assert.False(vm.ShowWebView);
            // The details page stays on top, so no other page was pushed for registration.
            Assert.Same(page, WaitForTopPage<EventDetailsPage>());
        }
    }
}
