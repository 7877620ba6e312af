/*
 * Checks MainActivity's start and what it sets up: the page each start state leads to, that every
 * navigation route builds its page with its view model, the More sheet shown by the tab renderer,
 * the entry renderer, and the platform services the activity registers. Each test launches through
 * the base class, sometimes after SignIn or after setting the onboarding flag. It then waits for a
 * page and inspects pages, renderers, native views or resolved services. Native view work and
 * navigation go through Instrumentation.RunOnMainSync, because Android views must be touched on
 * the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Widget;
using BelbeVia.Droid;
using BelbeVia.Droid.Renderers;
using BelbeVia.Events;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.BottomSheet;
using Prism.Events;
using Prism.Navigation;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using AView = Android.Views.View;
using Instrumentation = Android.App.Instrumentation;
using NotificationManager = Android.App.NotificationManager;
using XPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace BelbeVia.Tests
{
    /// <summary>
    /// The app started as Android starts it: MainActivity through Instrumentation.StartActivity, each
    /// test with a fresh data folder (its SecureStorage), talking to the backend stand-in.
    /// </summary>
    [Collection("Android start")]
    public class StartTests : AppTestBase
    {
        public StartTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        // ---------------------------------------------------------------- the start routes

        [Fact]
        public void FirstStartShowsOnboarding()
        {
            // Fresh storage has no onboarding flag, so the start shows onboarding.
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
            // The token is stored before Launch, so the start goes straight to the tabs.
            SignIn();

            var activity = Launch();

            var home = WaitForTopPage<HomePage>();
            Assert.IsType<HomePageViewModel>(home.BindingContext);
            var tabs = Assert.IsType<MainTabbedPage>(Application.Current.MainPage);
            Assert.Equal(new[] { "Home", "Content", "Groups", "Events", "More" }, tabs.Children.Select(c => c.Title));
            Assert.IsType<MyTabbedRenderer>(XPlatform.GetRenderer(tabs));

            // OnCreate asked Firebase for the push token; OnSuccess kept and stored it.
            var installation = Resolve<IDeviceInstallationService>();
            // The push token arrives asynchronously from Firebase, so the test waits until it is
            // non-empty before comparing it with the stored "device_token".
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

        /// <summary>
        /// Packs each row into one argument array for MemberData; every array becomes one theory
        /// case.
        /// </summary>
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
            // The three root routes get a leading "/", which in Prism makes the navigation
            // absolute and replaces MainPage. All the other routes are pushed relative to the page
            // now shown.
            var name = route == "LoginPage" || route == "MainTabbedPage" || route == "OnboardingFlowPage" ? "/" + route : route;
            List<Page> before = null;
            // A snapshot of the pages shown before navigating lets the wait below require a new
            // instance. A route whose page type is already shown would otherwise match the old
            // page.
            Instrumentation.RunOnMainSync(() => before = ShownPages());
            INavigationResult result = null;
            // The lambda is async, so RunOnMainSync returns once it reaches its first await.
            // result is filled in later on the main thread, when NavigateAsync completes.
            Instrumentation.RunOnMainSync(async () => result = await Resolve<INavigationService>().NavigateAsync(name, parameters));

            var page = WaitForShownPage(p => p.GetType() == pageType && !before.Contains(p), pageType.Name);
            Assert.Null(result?.Exception);
            Assert.True(result.Success);
            Assert.IsType(viewModelType, page.BindingContext);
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
            // Item id 4, the bar's fifth item, is triggered with no flags, as a tap would be.
            Instrumentation.RunOnMainSync(() => bar.Menu.PerformIdentifierAction(4, 0));
            // Waits until the main thread is idle, so the sheet dialog is showing before
            // ShowingDialogs is read.
            Instrumentation.WaitForIdleSync();
            var sheet = Assert.IsType<BottomSheetDialog>(Assert.Single(Instrumentation.ShowingDialogs));
            // Opening the sheet must not change tabs; the first tab stays current.
            Assert.Same(tabs.Children[0], tabs.CurrentPage);
            // Texts of one character or less are left out, so only the row titles are compared.
            var rows = Find<TextView>(sheet.Window.DecorView).Select(t => t.Text).Where(t => t.Length > 1).ToList();
            Assert.Equal(new[] { "Organizations", "Stories", "Profile" }, rows);

            // The row that handles the click is the title TextView's parent, not the TextView
            // itself.
            var row = Find<TextView>(sheet.Window.DecorView).Single(t => t.Text == title).Parent;
            Instrumentation.RunOnMainSync(() => row.PerformClick());

            var page = WaitForShownPage(p => p.GetType() == pageType, pageType.Name);
            Assert.IsType(viewModelType, page.BindingContext);
            // The chosen page is pushed into the More tab's NavigationPage and selects that tab,
            // and the sheet is dismissed.
            Assert.Same(tabs.Children[4], tabs.CurrentPage);
            Assert.Same(page, ((NavigationPage)tabs.Children[4]).CurrentPage);
            Assert.Empty(Instrumentation.ShowingDialogs);
        }

        // ---------------------------------------------------------------- the renderers registered with ExportRenderer

        [Fact]
        public void EntriesAreDrawnByCmEntryRendererWithTheAppsCursor()
        {
            SignIn();
            Launch();
            WaitForTopPage<HomePage>();

            // Navigation is started without awaiting it; the page wait that follows is what
            // synchronizes.
            Instrumentation.RunOnMainSync(() => Resolve<INavigationService>().NavigateAsync("ChangePasswordPage"));
            var page = WaitForTopPage<ChangePasswordPage>();

            List<Entry> entries = null;
            Instrumentation.RunOnMainSync(() => entries = Descendants(page).OfType<Entry>().ToList());
            Assert.NotEmpty(entries);
            Assert.All(entries, entry =>
            {
                var renderer = Assert.IsType<CmEntryRenderer>(XPlatform.GetRenderer(entry));
                // Every entry on the page must use the app's cursor drawable and have no native
                // background.
                Assert.Equal(BelbeVia.Droid.Resource.Drawable.cm_cursor, renderer.Control.TextCursorDrawable);
                Assert.Null(renderer.Control.Background);
            });
        }


        // ---------------------------------------------------------------- the platform services MainActivity registers

        [Fact]
        public void FacebookSignInAnswersThroughTheActivityResult()
        {
            Launch();
            var facebook = Resolve<IFacebookSignInService>();
            try
            {
                // The Facebook service answers from these two variables. Here it returns an
                // account carrying the id and token that were set.
                Environment.SetEnvironmentVariable("BELBEVIA_FACEBOOK_ID", "fb-42");
                Environment.SetEnvironmentVariable("BELBEVIA_FACEBOOK_TOKEN", "fb-token");
                var account = SignInWithFacebook(facebook);
                Assert.Equal("fb-42", account.Id);
                Assert.Equal("fb-token", account.Token);

                // Unset, the login screen is cancelled: no account.
                Environment.SetEnvironmentVariable("BELBEVIA_FACEBOOK_ID", null);
                Assert.Null(SignInWithFacebook(facebook));
            }
            finally
            {
                Environment.SetEnvironmentVariable("BELBEVIA_FACEBOOK_ID", null);
                Environment.SetEnvironmentVariable("BELBEVIA_FACEBOOK_TOKEN", null);
            }
        }

        static FacebookAccount SignInWithFacebook(IFacebookSignInService facebook)
        {
            System.Threading.Tasks.Task<FacebookAccount> signIn = null;
            // Started on the main thread. The test thread then polls IsCompleted instead of
            // blocking, and reads Result only once the task has finished.
            Instrumentation.RunOnMainSync(() => signIn = facebook.SignInAsync());
            WaitUntil(() => signIn.IsCompleted);
            return signIn.Result;
        }

        [Fact]
        public void ImagesAreScaledDownToFitKeepingTheirProportions()
        {
            Launch();
            var resizer = Resolve<IImageResizerService>();

            // Example: 3000×1000 fitted into 2048×2048 scales by 2048/3000. The width becomes 2048
            // and the height 1000 × 2048/3000 ≈ 682.7, which the assertion expects as 682.
            var resized = SKBitmap.Decode(resizer.ResizeImage(Jpeg(3000, 1000), 2048, 2048));
            Assert.Equal(2048, resized.Width);
            Assert.Equal(682, resized.Height);
            var small = Jpeg(300, 200);
            // An image already within the bounds comes back as the same array, not a re-encoded
            // copy.
            Assert.Same(small, resizer.ResizeImage(small, 2048, 2048));
        }

        static byte[] Jpeg(int width, int height)
        {
            // Encodes a blank bitmap of the given size as JPEG bytes at quality 80.
            using (var bitmap = new SKBitmap(width, height))
            using (var image = SKImage.FromBitmap(bitmap))
                return image.Encode(SKEncodedImageFormat.Jpeg, 80).ToArray();
        }

        [Fact]
        public void AskingForNotificationsPublishesTheAnswer()
        {
            Launch();
            var answers = new List<bool>();
            // The test subscribes before asking, so the answer event is recorded.
            Resolve<IEventAggregator>().GetEvent<NotificationPermissionsEvent>().Subscribe(e => answers.Add(e.PermissionGranted));
            var settings = Resolve<INotificationSettingsService>();

            settings.AskForPermissions();

            // Checked right after the call with no wait, so exactly one event, carrying true, must
            // have been published by the time AskForPermissions returns.
            Assert.Equal(new[] { true }, answers);
            Assert.True(settings.NotificationsEnabled());
            Assert.False(settings.NotificationsDenied().Result);
        }

        [Fact]
        public void TheBackgroundWorkerRunsOffTheMainThreadUntilStopped()
        {
            Launch();
            var worker = Resolve<IBackgroundWorker>();
            var stopped = new ManualResetEventSlim();
            worker.WorkerStopped += (s, e) => stopped.Set();
            var mainThread = 0;
            var workThread = 0;
            Instrumentation.RunOnMainSync(() =>
            {
                mainThread = Environment.CurrentManagedThreadId;
                // The work is started from the main thread. It waits 50 ms, records its thread and
                // stops the worker itself, which raises WorkerStopped.
                worker.StartWorker(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(50);
                    workThread = Environment.CurrentManagedThreadId;
                    worker.StopWorker();
                });
            });

            // Timeout comes from the test base. The work must run on a thread other than the main
            // one, and stopping must clear BackgroundWork.
            Assert.True(stopped.Wait(Timeout));
            Assert.NotEqual(mainThread, workThread);
            Assert.Null(worker.BackgroundWork);
        }
    }
}
