using System;
using System.Threading;
using BelbeVia.Analytics;
using BelbeVia.Common.Services.Common;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Xamarin.Forms;

namespace BelbeVia {
    public partial class App : PrismApplication {
        /*
         * The Xamarin Forms XAML Previewer in Visual Studio uses System.Activator.CreateInstance.
         * This imposes a limitation in which the App class must have a default constructor. 
         * App(IPlatformInitializer initializer = null) cannot be handled by the Activator.
         */
        public App() : base(null) { }

        /// <summary>
        /// Used on platforms that pass an initializer for platform-specific registrations.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// Marked async void because Prism calls this as an override with no awaitable result, so
        /// an exception thrown after the first await is not returned to any caller.
        /// </summary>
        protected override async void OnInitialized() {
            InitializeComponent();

            // The user is reported before the launch event so the launch is attributed to the
            // current signed-in state.
            var analyticsService = Container.Resolve<IAnalyticsService>();
            analyticsService.ReportUser(SignedInUser.Instance);
            analyticsService.ReportApplicationLaunched();

            // The MainPage check stops a second Welcome page being pushed when Welcome is already
            // showing.
            if (FirstAppLaunch() && !(MainPage is WelcomeActivity)) {
                await NavigationService.NavigateAsync($"Welcome");
                return;
            }

            // Relative navigation here, unlike the leading-slash routes in the public API below.
            await NavigationService.NavigateAsync($"Main");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry) {
            // Registered under the name "NavigationPage" so that URIs such as
            // "/NavigationPage/ActivityPage" resolve to this custom type.
            containerRegistry.RegisterForNavigation<BaseNavigationPage>("NavigationPage");
            containerRegistry.RegisterForNavigation<BaseContentPage>();
            containerRegistry.RegisterForNavigation<BaseTabbedPage>();
            containerRegistry.RegisterForNavigation<MainTabbedPage, MainTabbedPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfilePage, ProfilePageViewModel>();
            containerRegistry.RegisterForNavigation<GroupsPage, GroupsPageViewModel>();
            containerRegistry.RegisterForNavigation<GroupInformationPage, GroupInformationPageViewModel>();
            containerRegistry.RegisterForNavigation<GroupEventsPage, GroupEventsPageViewModel>();
            containerRegistry.RegisterForNavigation<GroupMembersPage, GroupMembersPageViewModel>();
            containerRegistry.RegisterForNavigation<RegisterPageOne, RegisterPageOneViewModel>();
            containerRegistry.RegisterForNavigation<RegisterPageTwo, RegisterPageTwoViewModel>();
            containerRegistry.RegisterForNavigation<RegisterPageThree, RegisterPageThreeViewModel>();
            containerRegistry.RegisterForNavigation<RegisterPageFourPre, RegisterPageFourPreViewModel>();
            containerRegistry.RegisterForNavigation<RegisterPageFourPost, RegisterPageFourPostViewModel>();
            containerRegistry.RegisterForNavigation<RegisterEventPage, RegisterEventPageViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<PasswordResetPage, PasswordResetPageViewModel>();
            containerRegistry.RegisterForNavigation<WelcomePage, WelcomePageViewModel>();
            containerRegistry.RegisterForNavigation<WelcomeActivity, WelcomeActivityViewModel>();
            containerRegistry.RegisterForNavigation<PhotoResizerPage, PhotoResizerViewModel>();
            // Navigated to by the name "ManageFilters" rather than by its type name.
            containerRegistry.RegisterForNavigation<ManageFiltersPage, ManageFiltersViewModel>("ManageFilters");
            containerRegistry.RegisterForNavigation<EventDetailsPage, EventDetailsViewModel>();
            containerRegistry.RegisterForNavigation<EventAttendeesPage, EventAttendeesPageViewModel>();
            containerRegistry.RegisterForNavigation<EventGuestsPage, EventGuestsPageViewModel>();
            containerRegistry.RegisterForNavigation<EventShiftsPage, EventShiftsPageViewModel>();
            containerRegistry.RegisterForNavigation<AddOrEditShiftPage, AddOrEditShiftPageViewModel>();
            containerRegistry.RegisterForNavigation<EventsPage, EventTabPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivityPage, ActivityTabPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivityMessagesPage, ActivityMessagesPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivityNotificationsPage, ActivityNotificationsPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivityNotificationSettingsPage, ActivityNotificationSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<MessageThreadPage, MessageThreadPageViewModel>();
            containerRegistry.RegisterForNavigation<ViewEventShiftsPage, ViewEventShiftsPageViewModel>();
            containerRegistry.RegisterForNavigation<ViewAllFiltersPage, ViewAllFiltersViewModel>();
            containerRegistry.RegisterForNavigation<DonatePage, DonatePageViewModel>();
            containerRegistry.RegisterForNavigation<MemberContactPage, MemberContactViewModel>();
            containerRegistry.RegisterForNavigation<EventInformationPage, EventInformationPageViewModel>();
            containerRegistry.RegisterForNavigation<EventContactPage, EventContactViewModel>();
            containerRegistry.RegisterForNavigation<ReportAnIssuePage, ReportAnIssueViewModel>();
            containerRegistry.RegisterForNavigation<RegisterForEventPage, RegisterForEventPageViewModel>();
            // Registered without a view model, so the popup's binding context has to be set some
            // other way.
            containerRegistry.RegisterForNavigation<EventsFilterPopup>("EventsFilterPopup");
            containerRegistry.RegisterForNavigation<GroupFilterPopup>("GroupFilterPopup");
            containerRegistry.RegisterForNavigation<MobileWebviewPage, StaticWebViewPageViewModel>();
            containerRegistry.RegisterForNavigation<EditMemberPage, EditMemberPageViewModel>();
            // The same page and view model are registered under two names, "EditEventPage" here
            // and "AddEventPage" below, so each name reaches the same page.
            containerRegistry.RegisterForNavigation<EditEventPage, EditEventPageViewModel>("EditEventPage");
            containerRegistry.RegisterForNavigation<AddEventDateTimePopup>("AddEventDateTimePopup");
            containerRegistry.RegisterForNavigation<AddGroupImagePage, AddGroupImagePageViewModel>();
            containerRegistry.RegisterForNavigation<EditEventPage, EditEventPageViewModel>("AddEventPage");
        }

        #region Public API
        public bool FirstAppLaunch() {
            return Thread.CurrentThread.CurrentCulture.Name.Contains("en-GB");
        }

        /// <summary>
        /// The leading slash makes this an absolute navigation that replaces the whole navigation
        /// stack. The returned task is discarded, so failures are not observed here.
        /// </summary>
        public void GoToMainPage() {
            _ = NavigationService.NavigateAsync("/Main");
        }

        public void GoToLoginPage() {
            _ = NavigationService.NavigateAsync("/Login");
        }

        /// <summary>
        /// This rebuilds the stack with the Activity page inside the custom navigation page, so
        /// there is nothing to go back to.
        /// </summary>
        public void GoToActivityPage() {
            _ = NavigationService.NavigateAsync("/NavigationPage/ActivityPage");
        }

        /// <summary>
        /// Signing out happens first so that the user reported to analytics afterwards is already
        /// signed out.
        /// </summary>
        public void LogOut() {
            SignedInUser.Instance.LogOut();

            Analytics.Analytics.TrackEvent(EventName.LOGOUT);
            Analytics.Analytics.ReportUser(SignedInUser.Instance);

            // Absolute navigation, so no page from the signed-in session stays on the back stack.
            _ = NavigationService.NavigateAsync("/NavigationPage/WelcomePage");
        }

        public void ToggleLoader(bool? isVisible = null) { }

        public void AddPageNumber(string pageName, int offset, int maxResults) { }
        #endregion
    }
}
