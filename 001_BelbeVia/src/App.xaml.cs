/*
 * Boots the Prism application: RegisterTypes fills the container with pages and services, then
 * OnInitialized starts reporting, caches two services in static properties, restores the per-tab
 * help flags from secure storage and picks the first page. The start page follows a fixed order of
 * checks: unfinished onboarding goes to onboarding, no stored token goes to login, and otherwise
 * the main tabs open, with a token of "{}" marking a guest. ToggleIsProd depends on the HTTP
 * client being registered as a singleton.
 */
using System;
using System.Threading;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Services;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Prism;
using Prism.Ioc;
using Prism.Plugin.Popups;
using Prism.Unity;
using Raygun4Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: ExportFont("fa_light.otf", Alias = "fa_light")]
[assembly: ExportFont("fa_solid.otf", Alias = "fa_solid")]
[assembly: ExportFont("fa_brands.otf", Alias = "fa_brands")]
[assembly: ExportFont("bold.ttf", Alias = "bold")]
[assembly: ExportFont("regular.ttf", Alias = "regular")]

namespace BelbeVia {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : PrismApplication {
        /// <summary>
        /// Set in OnInitialized, so it is null until start-up resolves it; this one cached instance
        /// is reused even though LoggerService is registered as transient.
        /// </summary>
        public static ILoggerService Logger { get; private set; }
        public static IFirebaseAnalyticsService FirebaseAnalyticsService { get; private set; }
        /// <summary>
        /// Set at start-up to whether the stored token is exactly "{}"; the public setter lets it
        /// change later.
        /// </summary>
        public static bool GuestUser { get; set; }
        /// <summary>
        /// Starts as true; only ToggleIsProd changes it.
        /// </summary>
        public static bool IsProd { get; private set; } = true;
        /// <summary>
        /// Each help flag is true only when secure storage holds "opened" under its key, so a
        /// missing key gives false; changing a flag here does not write storage.
        /// </summary>
        public static bool ContentTabHelpShown { get; set; }
        public static bool ChallengesTabHelpShown { get; set; }
        public static bool StoriesTabHelpShown { get; set; }
        public static bool OrganizationsTabHelpShown { get; set; }

        /// <summary>
        /// Flips the environment and rebuilds the HTTP client; because that client is a singleton,
        /// the rebuilt instance is the one every resolve returns.
        /// </summary>
        public static void ToggleIsProd() {
            IsProd = !IsProd;
            // The API client is a singleton made with the old environment's address: it re-reads it.
            ((App)Current).Container.Resolve<ITaldeRexHttpClient>().ReinstantiateHttpClient();
        }

        /*
         * The Xamarin Forms XAML Previewer in Visual Studio uses System.Activator.CreateInstance.
         * This imposes a limitation in which the App class must have a default constructor. 
         * App(IPlatformInitializer initializer = null) cannot be handled by the Activator.
         */
        public App() : base(null) { }

        /// <summary>
        /// The initializer passed to Prism can add platform-specific registrations alongside
        /// RegisterTypes.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// Prism runs this after RegisterTypes, so every Container.Resolve here finds its
        /// registration; as an async void override, Prism does not wait for the awaits below.
        /// </summary>
        protected override async void OnInitialized() {
            InitializeComponent();

            RaygunClient.Init("YOUR_RAYGUN_API_KEY");
            AppCenter.Start("android=YOUR_APPCENTER_SECRET", typeof(Analytics));

            // Cached before any navigation, so pages opened below can already reach them through
            // App.
            Logger = Container.Resolve<ILoggerService>();
            FirebaseAnalyticsService = Container.Resolve<IFirebaseAnalyticsService>();

            ContentTabHelpShown = await SecureStorage.GetAsync(SecureStorageKeys.ContentTabOpened) == "opened";
            ChallengesTabHelpShown = await SecureStorage.GetAsync(SecureStorageKeys.ChallengesTabOpened) == "opened";
            StoriesTabHelpShown = await SecureStorage.GetAsync(SecureStorageKeys.StoriesTabOpened) == "opened";
            OrganizationsTabHelpShown = await SecureStorage.GetAsync(SecureStorageKeys.OrganizationsPageOpened) == "opened";

            // Checked before the token, so a user who never finished onboarding sees it even with
            // a token stored; the leading slash makes navigation absolute, replacing the whole
            // stack.
            if (await SecureStorage.GetAsync("onboarding") != "yes") {
                await NavigationService.NavigateAsync($"/{Pages.OnboardingFlowPage}");
                return;
            }

            // Only a missing token (null) leads to login; an empty string falls through to the
            // main page as a non-guest.
            var token = await SecureStorage.GetAsync("cm_token");
            if (token == null) {
                await NavigationService.NavigateAsync($"/{Pages.LoginPage}");
                return;
            }

            // A stored "{}" sets GuestUser true and any other non-null token sets it false, so the
            // flag is recomputed on every launch.
            GuestUser = token == "{}";
            await NavigationService.NavigateAsync($"/{Pages.MainTabbedPage}");
        }

        /// <summary>
        /// Pages listed without a view-model type are registered by class alone; the others are
        /// paired with the view model Prism creates when navigating to them.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry) {
            containerRegistry.RegisterPopupNavigationService();

            containerRegistry.RegisterForNavigation<BaseContentPage>();
            containerRegistry.RegisterForNavigation<MainTabbedPage, MainTabbedPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfilePage, ProfilePageViewModel>();
            containerRegistry.RegisterForNavigation<GroupsPage, GroupsPageViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<EventDetailsPage, EventDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<EventsPage, EventTabPageViewModel>();
            containerRegistry.RegisterForNavigation<HomePage>();
            containerRegistry.RegisterForNavigation<ContentTabPage, ContentTabPageViewModel>();
            containerRegistry.RegisterForNavigation<ChallengesPage, ChallengesPageViewModel>();
            containerRegistry.RegisterForNavigation<StoriesPage, StoriesPageViewModel>();
            containerRegistry.RegisterForNavigation<OrganizationsPage, OrganizationsPageViewModel>();
            containerRegistry.RegisterForNavigation<MorePage, MorePageViewModel>();
            containerRegistry.RegisterForNavigation<OnboardingFlowPage, OnboardingFlowPageViewModel>();
            containerRegistry.RegisterForNavigation<UserLoginPage, UserLoginPageViewModel>();
            containerRegistry.RegisterForNavigation<CreateAccountFlowPage, CreateAccountFlowPageViewModel>();
            containerRegistry.RegisterForNavigation<ForgotPasswordFlowPage, ForgotPasswordFlowPageViewModel>();
            containerRegistry.RegisterForNavigation<InterestSelectionPage, InterestSelectionPageViewModel>();
            containerRegistry.RegisterForNavigation<ContentListPage, ContentListPageViewModel>();
            containerRegistry.RegisterForNavigation<ContentDetailsPage>();
            containerRegistry.RegisterForNavigation<ChallengeDetailsPage, ChallengeDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<StoryDetailsPage, StoryDetailsPageViewModel>();
            // Registered under a name from Pages instead of the class name, so navigation must use
            // Pages.CommentsPopupPage; the complete-challenge popup below is likewise reached only
            // as Pages.ConfirmChallengePopupPage.
            containerRegistry.RegisterForNavigation<CommentsPopup, CommentsPopupViewModel>(Pages.CommentsPopupPage);
            containerRegistry.RegisterForNavigation<EditProfilePopup, EditProfilePopupViewModel>();
            containerRegistry.RegisterForNavigation<SettingsPopup, SettingsPopupViewModel>();
            containerRegistry.RegisterForNavigation<AccountInfoPopup, AccountInfoPopupPageViewModel>();
            containerRegistry.RegisterForNavigation<ChangePasswordPage, ChangePasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<ManageInterestsPopup, ManageInterestsPopupViewModel>();
            containerRegistry.RegisterForNavigation<NotificationsSettingsPopup, NotificationSettingsPopupViewModel>();
            containerRegistry.RegisterForNavigation<AddStoryPage, AddStoryPageViewModel>();
            containerRegistry.RegisterForNavigation<AddToChallengePopup, AddToChallengePopupViewModel>();
            containerRegistry.RegisterForNavigation<AddTagsToStoryPopup, AddTagsToStoryPopupViewModel>();
            containerRegistry.RegisterForNavigation<CreateNewChallengePage, CreateNewChallengePageViewModel>();
            containerRegistry.RegisterForNavigation<SelectOrderingPopup, SelectOrderingPopupViewModel>();
            containerRegistry.RegisterForNavigation<CompleteChallengePopupPage, CompleteChallengePopupPageViewModel>(Pages.ConfirmChallengePopupPage);
            containerRegistry.RegisterForNavigation<UncompleteChallengePopupPage, UncompleteChallengePopupPageViewModel>();
            containerRegistry.RegisterForNavigation<OptionsPopup, OptionsPopupViewModel>();
            containerRegistry.RegisterForNavigation<HelpPopup, HelpPopupViewModel>();
            containerRegistry.RegisterForNavigation<OrganizationDetailsPage, OrganizationDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<AllGroupsPage, AllGroupsPageViewModel>();
            containerRegistry.RegisterForNavigation<GroupDetailsPage, GroupDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<DiscussionDetails, DiscussionDetailsViewModel>();
            containerRegistry.RegisterForNavigation<ContactLeadersPopup, ContactLeadersPopupViewModel>();
            containerRegistry.RegisterForNavigation<SelectionPopup, SelectionPopupViewModel>();
            containerRegistry.RegisterForNavigation<AllEventsPage, AllEventsPageViewModel>();

            // A singleton is shared for the container's lifetime; services added with Register get
            // a new instance on each resolve.
            containerRegistry.RegisterSingleton<ITaldeRexHttpClient, TaldeRexHttpClient>();
            containerRegistry.Register<IToastService, ToastService>();
            containerRegistry.Register<ILoggerService, LoggerService>();
            containerRegistry.RegisterSingleton<INotificationActionService, NotificationActionService>();
            containerRegistry.Register<INotificationRegistrationService, NotificationRegistrationService>();
            containerRegistry.Register<IFileDownloadService, FileDownloadService>();
            containerRegistry.Register<IPopupDialogService, PopupDialogService>();
            containerRegistry.Register<ICmTusClient, CmTusClient>();
            containerRegistry.Register<IAccountService, AccountService>();
            containerRegistry.Register<IAuthenticationService, AuthenticationService>();
            containerRegistry.Register<IChallengesService, ChallengesService>();
            containerRegistry.Register<IContentService, ContentService>();
            containerRegistry.Register<IEventsService, EventsService>();
            containerRegistry.Register<IGroupsService, GroupsService>();
            containerRegistry.Register<IMembershipsService, MembershipsService>();
            containerRegistry.Register<IOrganizationsService, OrganizationsService>();
            containerRegistry.Register<IStoriesService, StoriesService>();
            containerRegistry.Register<ITagsService, TagsService>();
        }

        #region Public API
        /// <summary>
        /// Resets the stack to the main tabs; the task is discarded, so callers cannot await it or
        /// see its failure, and the literal must match the class name it was registered under.
        /// </summary>
        public void GoToMainPage() {
            _ = NavigationService.NavigateAsync("/MainTabbedPage");
        }

        /// <summary>
        /// Same fire-and-forget absolute navigation, to the login page.
        /// </summary>
        public void GoToLoginPage() {
            _ = NavigationService.NavigateAsync("/LoginPage");
        }
        #endregion
    }
}
