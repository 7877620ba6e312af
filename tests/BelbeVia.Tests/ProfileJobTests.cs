/*
 * Runs the started app against the backend to check the profile screen, push notifications, toast
 * messages and first-open help popups. Each test signs in (one as a newly created user), launches,
 * then drives commands through Tap and text entry, comparing what view models hold with what the
 * server returns. The push theory starts the app from a notification intent and then delivers a
 * second intent to the running activity, checking both open the same kind of detail page stacked
 * modally. Helpers switch bottom tabs through the native navigation view, find toasts by text and
 * position, and build push intents from a compact id string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BelbeVia.Api;
using BelbeVia.Controls;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms;
using Xunit;
using Instrumentation = Android.App.Instrumentation;
using XPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace BelbeVia.Tests
{
    /// <summary>The profile (from the More menu), pushes, toasts and first-open help, in the started app against the backend stand-in.</summary>
    [Collection("Android start")]
    public class ProfileJobTests : AppTestBase
    {
        public ProfileJobTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void MyProfileStatsAndStories()
        {
            SignIn();
            Launch();
            WaitForTopPage<HomePage>();
            var page = OpenFromMoreMenu("Profile");
            var vm = (ProfilePageViewModel)page.BindingContext;
            // Stats and profile are read from the server directly, to compare with what the view
            // model shows.
            var stats = OnServerAsDemo((s, me) => s.ProfileStats(me));
            // A set DisplayName and a hidden loader mean the profile load has finished.
            WaitUntil(() => vm.DisplayName != null && !vm.ShowLoader);
            var profile = OnServerAsDemo((s, me) => s.Profile(me));
            // The display name is first and last name joined with one space.
            Assert.Equal(profile.GetProperty("FirstName").GetString() + " " + profile.GetProperty("LastName").GetString(), vm.DisplayName);
            Assert.Equal(stats.GetProperty("ChallengesAccepted").GetInt32(), vm.ChallengesAccepted);
            Assert.Equal(stats.GetProperty("ChallengesCompleted").GetInt32(), vm.ChallengesCompleted);

            // My stories, newest first, as the server lists them (this flavour hides the filter bar the layout binds).
            TapOn(page, v => v is RadioFilterItem item && item.Text == "Stories");
            // Page 1 of 10, newest first, with the sixth argument, the mine flag ScreenTests
            // passes through Q, set to true.
            var mine = OnServerAsDemo((s, me) => s.Stories(me, new ListQuery(1, 10, "Newest", new List<int>(), null, true, new List<int>())))
                .GetProperty("Results").EnumerateArray().Select(x => x.GetProperty("Id").GetInt32()).ToList();
            // Ids are compared in sequence, so both the set and the newest-first order must match.
            WaitUntil(() => vm.Stories?.Select(x => x.Id).SequenceEqual(mine) == true, () => "stories: " + string.Join(",", vm.Stories?.Select(x => x.Id) ?? new int[0]));

            // Like one and take it back, then open it.
            var row = Row(Descendants(page).OfType<ListView>().Single(), 0);
            // The first row's story object is kept and its IsLiked watched directly, following the
            // same instance the row shows.
            var story = vm.Stories[0];
            var liked = story.IsLiked;
            // The command runs from the row, so it acts on that row's story.
            Tap(row, vm.LikeStoryCommand);
            WaitUntil(() => story.IsLiked != liked && !vm.IsBusy);
            // StoryLiked asks the server, confirming the toggle was stored and not only shown.
            Assert.Equal(!liked, StoryLiked(story.Id));
            Tap(row, vm.LikeStoryCommand);
            WaitUntil(() => story.IsLiked == liked && !vm.IsBusy);
            Assert.Equal(liked, StoryLiked(story.Id));

            Tap(row, vm.NavigateToStoryDetailsCommand);
            var details = WaitForTopPage<StoryDetailsPage>();
            var detailsVm = (StoryDetailsPageViewModel)details.BindingContext;
            WaitUntil(() => detailsVm.Story != null);
            Assert.Equal(story.Id, detailsVm.Story.Id);
            Assert.Equal(story.Title, detailsVm.Story.Title);

            // Back on the profile, Settings opens.
            Tap(details, detailsVm.GoBackCommand);
            // Going back reveals the same profile page instance, not a new one.
            Assert.Same(page, WaitForTopPage<ProfilePage>());
            Tap(page, vm.OpenSettingsCommand);
            // Settings opens as a popup with its own view model.
            Assert.IsType<SettingsPopupViewModel>(WaitForTopPage<SettingsPopup>().BindingContext);
        }

        // Each push type, first as the tap that starts the app, then as one while it runs: its screen shows the server's item.
        [Theory]
        [InlineData("NewChallenge", "3", "Read with a child", "4", "Plant a tree")]
        [InlineData("ChallengePendingReminder", "2", "Move for 20 minutes every day", "1", "Volunteer for two hours this week")]
        [InlineData("NewContentAvailable", "2", "Eating well on a mission trip", "8", "Clean water basics")]
        [InlineData("ShareStoryReminder", "1", "Volunteer for two hours this week", "3", "Read with a child")]
        [InlineData("NewComment", "1", "My first food bank shift", "6", "Cleaning up the riverbank")]
        [InlineData("NewDiscussionAvailable", "/1", "Weekend Volunteers", "/3", "Readers and Tutors")]
        [InlineData("NewCommentOnDiscussion", "1/1", "Saturday food bank: who's in?", "5/3", "Favourite picture books")]
        [InlineData("NewReply", "2/1", "Photos from the park clean-up", "3/1", "Ideas for winter projects")]
        public void APushOpensItsItem(string type, string coldIds, string coldTitle, string runningIds, string runningTitle)
        {
            SignIn();

            // The cold start goes through an intent carrying the push extras, as a tapped
            // notification would start the app.
            var activity = Launch(Push(type, coldIds));
            var first = WaitForShownPage(p => Shown(p) == coldTitle, coldTitle);
            // Even when started by a push, the main page is the tabbed shell, with the item opened
            // above it.
            Assert.IsType<MainTabbedPage>(Application.Current.MainPage);

            // NewIntent delivers the second push to the already running activity instead of
            // starting a new one.
            Instrumentation.NewIntent(activity, Push(type, runningIds));
            var second = WaitForShownPage(p => Shown(p) == runningTitle, runningTitle);
            Assert.Equal(first.GetType(), second.GetType());
            // The last two entries of the modal stack are the two detail pages in order, so the
            // second opened on top of the first.
            Assert.Equal(new[] { first, second }, Application.Current.MainPage.Navigation.ModalStack.Skip(Application.Current.MainPage.Navigation.ModalStack.Count - 2));
        }

        // Warning: my story deleted from the profile; error: a message the server refuses; success: a like.
        [Fact]
        public void ToastsShowForSuccessErrorAndWarning()
        {
            // A fresh user owns no stories, so the profile lists exactly the two created next.
            var email = SignInAsNewUser();
            // Stories are created directly on the server with a Caller built from the new user's
            // credentials; the last lambda returns null for every input.
            foreach (var title in new[] { "A day to keep", "A day to forget" })
                OnServer(s => s.CreateStory(new Caller(s.CheckPassword(email, NewUserPassword), _fixture.Api.BaseAddress), new JsonObject { ["Title"] = title }, _ => null));
            Launch();
            WaitForTopPage<HomePage>();

            var profile = OpenFromMoreMenu("Profile");
            var vm = (ProfilePageViewModel)profile.BindingContext;
            TapOn(profile, v => v is RadioFilterItem item && item.Text == "Stories");
            WaitUntil(() => vm.Stories?.Count == 2);
            // Row 0 is the story deleted below; the title that remains shows it was "A day to
            // forget".
            Tap(Row(Descendants(profile).OfType<ListView>().Single(), 0), vm.NavigateToStoryDetailsCommand);
            var details = WaitForTopPage<StoryDetailsPage>();
            var story = (StoryDetailsPageViewModel)details.BindingContext;
            // Options can only be opened once their button shows.
            WaitUntil(() => story.OptionsButtonVisible);
            Tap(details, story.OpenOptionsCommand);
            var options = WaitForTopPage<OptionsPopup>();
            Tap(options, ((OptionsPopupViewModel)options.BindingContext).DeleteStoryCommand);
            // Deleting asks for confirmation in a popup whose ConfirmCommand carries it out.
            var confirm = WaitForTopPage<UncompleteChallengePopupPage>();
            Tap(confirm, ((UncompleteChallengePopupPageViewModel)confirm.BindingContext).ConfirmCommand);
            Assert.Same(profile, WaitForTopPage<ProfilePage>());
            // The warning toast uses the accentColor9 resource.
            AssertToast(profile, "Your story has been deleted.", "accentColor9");
            // The deleted story must also leave the list, not only raise the toast.
            WaitUntil(() => vm.Stories.Select(x => x.Title).SequenceEqual(new[] { "A day to keep" }), () => "The deleted story is still listed.");

            // A blank first name passes the form but not the server.
            var organization = OpenOrganization("Clear Water Alliance");
            var org = (OrganizationDetailsPageViewModel)organization.BindingContext;
            Tap(organization, org.ContactTabSelectedCommand);
            // A single space passes RequiredValidation, as the validation tests show, so the form
            // sends and the server refuses.
            EnterText(organization, "First Name", " ");
            EnterText(organization, "Last Name", "Silva");
            EnterText(organization, "Email", "ana@mail.org");
            // The contact tab has a single Editor, the comment field.
            Instrumentation.RunOnMainSync(() => Descendants(organization).OfType<Editor>().Single().Text = "Hello");
            Tap(organization, org.SendMessageCommand);
            // The error toast uses accentColor7.
            AssertToast(organization, "Error sending a message!", "accentColor7");
            Tap(organization, org.GoBackCommand);

            // The second organization is opened from the More menu again.
            var other = OpenOrganization("Health Bridges");
            Tap(other, ((OrganizationDetailsPageViewModel)other.BindingContext).LikeCommand);
            // The success toast uses accentColor3.
            AssertToast(other, "Organization liked successfully!", "accentColor3");
        }

        // Content's first open shows its help, and only once, also after a restart (SecureStorage); Stories has its own.
        [Fact]
        public void EachTabsFirstOpenHelpShowsOnce()
        {
            SignIn();
            Launch();
            WaitForTopPage<HomePage>();

            // Index 1 is the Content tab; its first open shows its help.
            SelectTab(1);
            DismissHelp("What is Content?");
            SelectTab(0);
            // Returning to Content in the same run shows no help again.
            SelectTab(1);
            AssertNoHelp();
            OpenFromMoreMenu("Stories");
            DismissHelp("What are Stories?");

            // The in-memory flags are cleared before relaunching, so only the stored record can
            // keep the help hidden.
            App.ContentTabHelpShown = App.StoriesTabHelpShown = false;
            Launch();
            WaitForTopPage<HomePage>();
            SelectTab(1);
            AssertNoHelp();
            OpenFromMoreMenu("Stories");
            AssertNoHelp();
        }

        // ---------------------------------------------------------------- helpers

        static void SelectTab(int index)
        {
            var tabs = (MainTabbedPage)Application.Current.MainPage;
            // The BottomNavigationView is found among the native views under the tabbed page's
            // renderer, and the tab is chosen by menu item id, taken here as the tab index; this
            // runs on the main thread.
            Instrumentation.RunOnMainSync(() => Find<BottomNavigationView>((Android.Views.View)XPlatform.GetRenderer(tabs)).Single().Menu.PerformIdentifierAction(index, 0));
            // Waiting for CurrentPage ensures the Forms side has followed the native selection.
            WaitUntil(() => tabs.CurrentPage == tabs.Children[index]);
        }

        static void DismissHelp(string title)
        {
            var help = WaitForTopPage<HelpPopup>();
            var vm = (HelpPopupViewModel)help.BindingContext;
            // The popup's title tells which tab's help it is.
            Assert.Equal(title, vm.Title);
            Tap(help, vm.GoBackCommand);
            // Waits until no help popup is among the shown pages, so the next step starts from a
            // clear screen.
            WaitUntil(() => !ShownPages().OfType<HelpPopup>().Any());
        }

        static void AssertNoHelp()
        {
            // Waiting for the main thread to go idle gives a pending popup the chance to appear
            // before its absence is asserted.
            Instrumentation.WaitForIdleSync();
            Assert.Empty(ShownPages().OfType<HelpPopup>());
        }

        // The toast slides in on the page with the text, in its type's colour.
        static void AssertToast(Page page, string text, string colour)
        {
            Frame toast = null;
            // The toast is the Frame holding a Label with the text; TranslationY of 8 marks the
            // end of its slide-in, so the check does not run mid-animation.
            WaitUntil(() => (toast = Descendants(page).OfType<Frame>().FirstOrDefault(f => Descendants(f).OfType<Label>().Any(l => l.Text == text))) != null
                            && toast.TranslationY == 8, () => "No toast: " + text);
            // The expected colour is looked up in the application's resources by key.
            Assert.Equal((Color)Application.Current.Resources[colour], toast.BackgroundColor);
        }

        static Page OpenOrganization(string name)
        {
            var list = OpenFromMoreMenu("Organizations");
            var vm = (OrganizationsPageViewModel)list.BindingContext;
            // The organization must be on the loaded first page; names further down are not
            // scrolled to.
            WaitUntil(() => !vm.ShowLoader && vm.Organizations?.Any(o => o.Name == name) == true);
            Tap(Row(Descendants(list).OfType<ListView>().Single(), vm.Organizations.IndexOf(vm.Organizations.First(o => o.Name == name))), vm.NavigateToOrganizationDetailsCommand);
            // Matching by organization name skips a details page for another organization that may
            // still be shown.
            var page = WaitForShownPage(p => p is OrganizationDetailsPage && ((OrganizationDetailsPageViewModel)p.BindingContext).OrganizationDetails?.Name == name, name);
            WaitUntil(() => !((OrganizationDetailsPageViewModel)page.BindingContext).ShowLoader);
            return page;
        }

        // "resource/group" as the push's extras.
        static Android.Content.Intent Push(string type, string ids)
        {
            // For example "2/1" gives resourceId 2 and groupId 1, "/3" gives only groupId 3, and
            // "4" gives only resourceId 4.
            var parts = ids.Split('/');
            // The intent uses the MAIN action, with the push type under notificationType.
            var intent = new Android.Content.Intent("android.intent.action.MAIN").PutExtra("notificationType", type);
            if (parts[0] != "")
                intent.PutExtra("resourceId", parts[0]);
            if (parts.Length > 1)
                intent.PutExtra("groupId", parts[1]);
            return intent;
        }

        // The item a detail page shows, once loaded.
        static string Shown(Page page) => page.BindingContext switch
        {
            ChallengeDetailsPageViewModel vm => vm.Challenge?.Title,
            ContentDetailsPageViewModel vm => vm.ContentDetails?.Title,
            AddStoryPageViewModel vm => vm.Challenge?.Title,
            StoryDetailsPageViewModel vm => vm.Story?.Title,
            GroupDetailsPageViewModel vm => vm.Group?.Name,
            DiscussionDetailsViewModel vm => vm.Discussion?.Title,
            _ => null,
        };

        /// <summary>
        /// Reads the story's Liked flag from the server as the demo user.
        /// </summary>
        bool StoryLiked(int id) => OnServerAsDemo((s, me) => s.StoryDetails(me, id)).GetProperty("Liked").GetBoolean();
    }
}
