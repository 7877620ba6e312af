using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Android.Content;
using Android.Widget;
using BelbeVia.Api;
using BelbeVia.Droid;
using BelbeVia.Droid.Renderers;
using BelbeVia.Infrastructure;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.BottomSheet;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using Instrumentation = Android.App.Instrumentation;
using NotificationManager = Android.App.NotificationManager;
using XPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace BelbeVia.Tests
{
    /// <summary>One backend stand-in for all the start tests.</summary>
    public sealed class ApiServerFixture : IDisposable
    {
        public RunningApi Api { get; } = ApiServer.Start(port: 0, debug: true);

        public void Dispose() => Api.Dispose();
    }

    [CollectionDefinition("Android start")]
    public class AndroidStartCollection : ICollectionFixture<ApiServerFixture>
    {
    }

    /// <summary>
    /// The app started as Android starts it: MainActivity through Instrumentation.StartActivity, each
    /// test with a fresh data folder (its SecureStorage), talking to the backend stand-in.
    /// </summary>
    [Collection("Android start")]
    public class StartTests : IDisposable
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        readonly ApiServerFixture _fixture;
        readonly string _dataDir = Path.Combine(Path.GetTempPath(), "belbevia-start-" + Guid.NewGuid().ToString("N"));
        readonly IPlatformServices _platformServices = Device.PlatformServices;

        public StartTests(ApiServerFixture fixture)
        {
            _fixture = fixture;
            Environment.SetEnvironmentVariable("BELBEVIA_DATA_DIR", _dataDir);
            Environment.SetEnvironmentVariable("BELBEVIA_API_ADDRESS", fixture.Api.BaseAddress);
            Environment.SetEnvironmentVariable("BELBEVIA_PROD_API_ADDRESS", fixture.Api.BaseAddress);
        }

        public void Dispose()
        {
            // Lets what the app still has queued run before the next test's app starts.
            try { Instrumentation.WaitForIdleSync(); } catch (AggregateException) { }
            Instrumentation.RunOnMainSync(() => PopupNavigation.Instance.PopAllAsync(false));
            foreach (var dialog in Instrumentation.ShowingDialogs)
                Instrumentation.RunOnMainSync(dialog.Dismiss);
            App.GuestUser = false;
            // Other tests run on their own platform services (TestPlatform).
            Device.PlatformServices = _platformServices;
            try { Directory.Delete(_dataDir, true); } catch (IOException) { }
        }

        // ---------------------------------------------------------------- the start routes

        [Fact]
        public void FirstStartShowsOnboarding()
        {
            Launch();

            var page = WaitForTopPage<OnboardingFlowPage>();
            Assert.IsType<OnboardingFlowPageViewModel>(page.BindingContext);
        }

        [Fact]
        public void StartAfterOnboardingWithoutTokenShowsLogin()
        {
            SecureStorage.SetAsync("onboarding", "yes").Wait();

            Launch();

            var page = WaitForTopPage<LoginPage>();
            Assert.IsType<LoginPageViewModel>(page.BindingContext);
        }

        [Fact]
        public void StartWithTokenShowsTheTabsRegistersForPushAndCreatesTheChannel()
        {
            SignIn();

            var activity = Launch();

            var home = WaitForTopPage<HomePage>();
            Assert.IsType<HomePageViewModel>(home.BindingContext);
            var tabs = Assert.IsType<MainTabbedPage>(Application.Current.MainPage);
            Assert.Equal(new[] { "Home", "Content", "Groups", "Events", "More" }, tabs.Children.Select(c => c.Title));
            Assert.IsType<MyTabbedRenderer>(XPlatform.GetRenderer(tabs));

            // OnCreate asked Firebase for the push token; OnSuccess kept and stored it.
            var installation = Resolve<IDeviceInstallationService>();
            WaitUntil(() => !string.IsNullOrEmpty(installation.Token));
            Assert.Equal(installation.Token, SecureStorage.GetAsync("device_token").Result);
            var notifications = (NotificationManager)activity.GetSystemService(Context.NotificationService);
            Assert.Contains(notifications.NotificationChannels, c => c.Id == "my_notification_channel");
        }

        // ---------------------------------------------------------------- every route the code navigates by

        public static IEnumerable<object[]> Routes() => new[]
        {
            Route("LoginPage", typeof(LoginPage), typeof(LoginPageViewModel)),
            Route("MainTabbedPage", typeof(MainTabbedPage), typeof(MainTabbedPageViewModel)),
            Route("OnboardingFlowPage", typeof(OnboardingFlowPage), typeof(OnboardingFlowPageViewModel)),
            Route("CreateAccountFlowPage", typeof(CreateAccountFlowPage), typeof(CreateAccountFlowPageViewModel)),
            Route("UserLoginPage", typeof(UserLoginPage), typeof(UserLoginPageViewModel)),
            Route("ForgotPasswordFlowPage", typeof(ForgotPasswordFlowPage), typeof(ForgotPasswordFlowPageViewModel)),
            Route("InterestSelectionPage", typeof(InterestSelectionPage), typeof(InterestSelectionPageViewModel)),
            Route("ContentListPage", typeof(ContentListPage), typeof(ContentListPageViewModel)),
            Route("ContentDetailsPage", typeof(ContentDetailsPage), typeof(ContentDetailsPageViewModel)),
            Route("ChallengeDetailsPage", typeof(ChallengeDetailsPage), typeof(ChallengeDetailsPageViewModel)),
            Route("StoryDetailsPage", typeof(StoryDetailsPage), typeof(StoryDetailsPageViewModel)),
            Route("StoriesPage", typeof(StoriesPage), typeof(StoriesPageViewModel)),
            Route("OrganizationsPage", typeof(OrganizationsPage), typeof(OrganizationsPageViewModel)),
            Route("ProfilePage", typeof(ProfilePage), typeof(ProfilePageViewModel)),
            Route("CommentsPopup", typeof(CommentsPopup), typeof(CommentsPopupViewModel)),
            Route("EditProfilePopup", typeof(EditProfilePopup), typeof(EditProfilePopupViewModel)),
            Route("SettingsPopup", typeof(SettingsPopup), typeof(SettingsPopupViewModel)),
            Route("AccountInfoPopup", typeof(AccountInfoPopup), typeof(AccountInfoPopupPageViewModel)),
            Route("ChangePasswordPage", typeof(ChangePasswordPage), typeof(ChangePasswordPageViewModel)),
            Route("ManageInterestsPopup", typeof(ManageInterestsPopup), typeof(ManageInterestsPopupViewModel)),
            Route("AddStoryPage", typeof(AddStoryPage), typeof(AddStoryPageViewModel)),
            Route("AddToChallengePopup", typeof(AddToChallengePopup), typeof(AddToChallengePopupViewModel)),
            Route("AddTagsToStoryPopup", typeof(AddTagsToStoryPopup), typeof(AddTagsToStoryPopupViewModel)),
            Route("CreateNewChallengePage", typeof(CreateNewChallengePage), typeof(CreateNewChallengePageViewModel)),
            Route("SelectOrderingPopup", typeof(SelectOrderingPopup), typeof(SelectOrderingPopupViewModel)),
            Route("CompleteChallengePopupPage", typeof(CompleteChallengePopupPage), typeof(CompleteChallengePopupPageViewModel)),
            Route("UncompleteChallengePopupPage", typeof(UncompleteChallengePopupPage), typeof(UncompleteChallengePopupPageViewModel)),
            Route("NotificationsSettingsPopup", typeof(NotificationsSettingsPopup), typeof(NotificationSettingsPopupViewModel)),
            Route("OptionsPopup", typeof(OptionsPopup), typeof(OptionsPopupViewModel)),
            Route("HelpPopup", typeof(HelpPopup), typeof(HelpPopupViewModel)),
            Route("EventDetailsPage", typeof(EventDetailsPage), typeof(EventDetailsPageViewModel)),
            Route("OrganizationDetailsPage", typeof(OrganizationDetailsPage), typeof(OrganizationDetailsPageViewModel)),
            Route("AllGroupsPage", typeof(AllGroupsPage), typeof(AllGroupsPageViewModel)),
            Route("GroupDetailsPage", typeof(GroupDetailsPage), typeof(GroupDetailsPageViewModel)),
            Route("DiscussionDetails", typeof(DiscussionDetails), typeof(DiscussionDetailsViewModel)),
            Route("ContactLeadersPopup", typeof(ContactLeadersPopup), typeof(ContactLeadersPopupViewModel)),
            Route("SelectionPopup", typeof(SelectionPopup), typeof(SelectionPopupViewModel)),
            Route("AllEventsPage", typeof(AllEventsPage), typeof(AllEventsPageViewModel)),
        };

        static object[] Route(string name, Type page, Type viewModel) => new object[] { name, page, viewModel };

        [Theory]
        [MemberData(nameof(Routes))]
        public void EveryRouteOpensItsPageWithItsViewModel(string route, Type pageType, Type viewModelType)
        {
            SignIn();
            Launch();
            WaitForTopPage<HomePage>();

            // As the code navigates: the app's navigation service from the page shown, with the ids detail pages read.
            var parameters = new NavigationParameters
            {
                { "ChallengeId", 1 }, { "ContentId", 1 }, { "StoryId", 1 }, { "EventId", 1 },
                { "OrganizationId", 1 }, { "GroupId", 1 }, { "DiscussionId", 1 }, { "Id", 1 },
            };
            var name = route == "LoginPage" || route == "MainTabbedPage" || route == "OnboardingFlowPage" ? "/" + route : route;
            INavigationResult result = null;
            Instrumentation.RunOnMainSync(async () => result = await Resolve<INavigationService>().NavigateAsync(name, parameters));

            var page = WaitForTopPage(p => p.GetType() == pageType, pageType.Name);
            Assert.Null(result?.Exception);
            Assert.True(result.Success);
            Assert.IsType(viewModelType, page.BindingContext);
        }

        // ---------------------------------------------------------------- notifications

        [Theory]
        [InlineData("NewChallenge", "3", null, typeof(ChallengeDetailsPage), typeof(ChallengeDetailsPageViewModel))]
        [InlineData("ChallengePendingReminder", "2", null, typeof(ChallengeDetailsPage), typeof(ChallengeDetailsPageViewModel))]
        [InlineData("NewContentAvailable", "2", null, typeof(ContentDetailsPage), typeof(ContentDetailsPageViewModel))]
        [InlineData("ShareStoryReminder", "1", null, typeof(AddStoryPage), typeof(AddStoryPageViewModel))]
        [InlineData("NewComment", "1", null, typeof(StoryDetailsPage), typeof(StoryDetailsPageViewModel))]
        [InlineData("NewDiscussionAvailable", null, "1", typeof(GroupDetailsPage), typeof(GroupDetailsPageViewModel))]
        [InlineData("NewReply", "1", "1", typeof(DiscussionDetails), typeof(DiscussionDetailsViewModel))]
        public void NotificationTappedWhileRunningOpensItsPage(string type, string resourceId, string groupId, Type pageType, Type viewModelType)
        {
            SignIn();
            var activity = Launch();
            WaitForTopPage<HomePage>();

            Instrumentation.NewIntent(activity, NotificationIntent(type, resourceId, groupId));

            var page = WaitForTopPage(p => p.GetType() == pageType, pageType.Name);
            Assert.IsType(viewModelType, page.BindingContext);
            Assert.Contains(page, Application.Current.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void NotificationThatLaunchesTheAppOpensItsPageOverTheTabs()
        {
            SignIn();

            Launch(NotificationIntent("NewChallenge", "3", null));

            var page = WaitForTopPage<ChallengeDetailsPage>();
            Assert.IsType<ChallengeDetailsPageViewModel>(page.BindingContext);
            Assert.IsType<MainTabbedPage>(Application.Current.MainPage);
        }

        static Intent NotificationIntent(string type, string resourceId, string groupId)
        {
            var intent = new Intent("android.intent.action.MAIN").PutExtra("notificationType", type);
            if (resourceId != null)
                intent.PutExtra("resourceId", resourceId);
            if (groupId != null)
                intent.PutExtra("groupId", groupId);
            return intent;
        }

        // ---------------------------------------------------------------- the More menu (MyTabbedRenderer's sheet)

        [Theory]
        [InlineData("Organizations", typeof(OrganizationsPage), typeof(OrganizationsPageViewModel))]
        [InlineData("Stories", typeof(StoriesPage), typeof(StoriesPageViewModel))]
        [InlineData("Profile", typeof(ProfilePage), typeof(ProfilePageViewModel))]
        public void MoreMenuOpensItsPageOnTheMoreTab(string title, Type pageType, Type viewModelType)
        {
            SignIn();
            Launch();
            WaitForTopPage<HomePage>();
            var tabs = (MainTabbedPage)Application.Current.MainPage;

            // A tap on the bar's fifth item opens the sheet instead of a tab.
            BottomNavigationView bar = null;
            Instrumentation.RunOnMainSync(() => bar = Find<BottomNavigationView>((AView)XPlatform.GetRenderer(tabs)).Single());
            Instrumentation.RunOnMainSync(() => bar.Menu.PerformIdentifierAction(4, 0));
            Instrumentation.WaitForIdleSync();
            var sheet = Assert.IsType<BottomSheetDialog>(Assert.Single(Instrumentation.ShowingDialogs));
            Assert.Same(tabs.Children[0], tabs.CurrentPage);
            var rows = Find<TextView>(sheet.Window.DecorView).Select(t => t.Text).Where(t => t.Length > 1).ToList();
            Assert.Equal(new[] { "Organizations", "Stories", "Profile" }, rows);

            var row = Find<TextView>(sheet.Window.DecorView).Single(t => t.Text == title).Parent;
            Instrumentation.RunOnMainSync(() => row.PerformClick());

            var page = WaitForTopPage(p => p.GetType() == pageType, pageType.Name);
            Assert.IsType(viewModelType, page.BindingContext);
            Assert.Same(tabs.Children[4], tabs.CurrentPage);
            Assert.Same(page, ((NavigationPage)tabs.Children[4]).CurrentPage);
            Assert.Empty(Instrumentation.ShowingDialogs);
        }

        // ---------------------------------------------------------------- helpers

        static MainActivity Launch(Intent intent = null) =>
            Instrumentation.StartActivity<MainActivity>(intent ?? new Intent("android.intent.action.MAIN"));

        // Signs in at the backend as the seeded demo user and stores the token as the app does, past onboarding.
        void SignIn()
        {
            using (var http = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, _fixture.Api.BaseAddress + "token")
                {
                    Content = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["grant_type"] = "password", ["Username"] = "demo@belbevia.test", ["Password"] = "Demo#2024",
                    }),
                };
                request.Headers.Add("Community", "test");
                var response = http.SendAsync(request).Result;
                response.EnsureSuccessStatusCode();
                SecureStorage.SetAsync("cm_token", response.Content.ReadAsStringAsync().Result).Wait();
            }
            SecureStorage.SetAsync("onboarding", "yes").Wait();
        }

        static T Resolve<T>() => PrismApplicationBase.Current.Container.Resolve<T>();

        static T WaitForTopPage<T>() where T : Page => (T)WaitForTopPage(p => p is T, typeof(T).Name);

        static Page WaitForTopPage(Func<Page, bool> shows, string what)
        {
            Page page = null;
            WaitUntil(() => (page = TopPage()) != null && shows(page), () => what + " is not shown; the top page is " + page?.GetType().Name);
            return page;
        }

        // Polls on the main thread, between idle points, until the condition holds; main-thread exceptions fail the test.
        static void WaitUntil(Func<bool> condition, Func<string> failure = null)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                Instrumentation.WaitForIdleSync();
                var holds = false;
                Instrumentation.RunOnMainSync(() => holds = condition());
                if (holds)
                    return;
                if (clock.Elapsed > Timeout)
                    throw new TimeoutException(failure?.Invoke() ?? "The condition did not hold in time.");
                Thread.Sleep(50);
            }
        }

        // The page on top: the last popup, else the last modal page, else the main page, down through its current pages.
        static Page TopPage()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
                return popups[popups.Count - 1];
            var main = Application.Current?.MainPage;
            if (main == null)
                return null;
            var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
            for (var next = (page as IPageContainer<Page>)?.CurrentPage; next != null; next = (page as IPageContainer<Page>)?.CurrentPage)
                page = next;
            return page;
        }

        static IEnumerable<T> Find<T>(AView view) where T : AView
        {
            if (view is T match)
                yield return match;
            if (view is AViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var found in Find<T>(group.GetChildAt(i)))
                        yield return found;
        }
    }
}
