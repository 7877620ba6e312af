using System.Linq;
using System.Reflection;
using BelbeVia.Api;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Xamarin.Forms;
using Google.Android.Material.BottomNavigation;
using Xunit;
using AView = Android.Views.View;
using Instrumentation = Android.App.Instrumentation;
using XPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace BelbeVia.Tests
{
    /// <summary>The Home tab, the Content tab, a content list and a content item's details.</summary>
    [Collection("Android start")]
    public class ContentJobTests : AppTestBase
    {
        public ContentJobTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        static T Vm<T>(Page page) => (T)page.BindingContext;

        // The Home tab loads its four parts and shows them; a like of the top content and of a story reach the
        // server; each opens its page, and See All Stories the stories.
        [Fact]
        public void HomeTab()
        {
            SignIn();
            var activity = Launch();
            var home = WaitForTopPage<HomePage>();
            var vm = Vm<HomePageViewModel>(home);
            WaitUntil(() => vm.TopContent != null && vm.Challenge != null && vm.Stories?.Count > 0 && !vm.HideUserStats, () => "Home did not load.");

            var stats = OnServerAsDemo((s, me) => s.ProfileStats(me));
            Assert.Equal(stats.GetProperty("ChallengesCompleted").GetInt32(), vm.ChallengesCompleted);
            Assert.Equal(stats.GetProperty("ChallengesAccepted").GetInt32(), vm.ChallengesAccepted);
            foreach (var part in new[] { "statsGrid", "challengeTitle", "challenge", "allStoriesBtn" })
                Assert.True(((View)typeof(HomePage).GetField(part, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(home)).IsVisible, part + " is hidden");

            var content = vm.TopContent;
            var liked = content.IsLiked;
            Tap(home, vm.LikeCommand, content.Id);
            WaitUntil(() => !vm.IsBusy);
            Assert.Equal(!liked, content.IsLiked);
            Assert.Equal(!liked, OnServerAsDemo((s, me) => s.ContentDetails(me, content.Id)).GetProperty("Liked").GetBoolean());

            var story = vm.Stories[0];
            liked = story.IsLiked;
            Run(vm.LikeStoryCommand, story.Id);
            WaitUntil(() => !vm.IsBusy);
            Assert.Equal(!liked, story.IsLiked);
            Assert.Equal(!liked, OnServerAsDemo((s, me) => s.StoryDetails(me, story.Id)).GetProperty("Liked").GetBoolean());

            Tap(home, vm.ContentTappedCommand);
            var details = Vm<ContentDetailsPageViewModel>(WaitForTopPage<ContentDetailsPage>());
            WaitUntil(() => details.ContentDetails?.Id == content.Id);
            Instrumentation.PressBack(activity);
            WaitForTopPage<HomePage>();
            Tap(home, vm.ChallengeTappedCommand);
            var challenge = Vm<ChallengeDetailsPageViewModel>(WaitForTopPage<ChallengeDetailsPage>());
            WaitUntil(() => challenge.Challenge?.Id == vm.Challenge.Id);
            Instrumentation.PressBack(activity);
            WaitForTopPage<HomePage>();
            Run(vm.StoryTappedCommand, story);
            var storyDetails = Vm<StoryDetailsPageViewModel>(WaitForTopPage<StoryDetailsPage>());
            WaitUntil(() => storyDetails.Story?.Id == story.Id);
            Instrumentation.PressBack(activity);
            WaitForTopPage<HomePage>();
            Tap(home, vm.ViewAllStoriesCommand);
            WaitForShownPage(p => p is StoriesPage, nameof(StoriesPage));
        }

        // The Content tab (its help popup first) opens each category and an interest as a list in the server's
        // order, searches, sorts the search and likes a found item.
        [Fact]
        public void ContentTab()
        {
            var (activity, page, vm) = OpenContentTab();

            foreach (var (category, sort) in new[] { ("Popular", "Popular"), ("For You", "Relevant"), ("Newest", "Newest") })
            {
                // The categories and interests are in a CollectionView's header and rows, which no renderer draws here.
                Run(vm.CategorySelectedCommand, vm.Categories.Single(c => c.Text == category));
                AssertListShows(activity, category, sort, null);
            }
            var interest = vm.InterestGroups.SelectMany(g => g.Interests).First(i => i.Name == "Health");
            Run(vm.ShowContentForTagCommand, interest);
            AssertListShows(activity, "Health", "NEWEST", interest.Id);

            Tap(page, vm.ToggleSearchCommand);
            EnterText(page, "Search content", "a");
            Tap(page, vm.SearchContentCommand);
            WaitUntil(() => vm.ContentList.Count > 0 && !vm.IsBusy);
            Assert.Equal(Titles(Query("Newest", null, "a")), vm.ContentList.Select(c => c.Title));

            Tap(page, vm.SetOrderingCommand);
            var ordering = WaitForTopPage<SelectOrderingPopup>();
            Tap(ordering, Vm<SelectOrderingPopupViewModel>(ordering).SelectOrderingCommand, "Alphabetical");
            WaitForTopPage<ContentTabPage>();
            WaitUntil(() => vm.CurrentOrdering == "Alphabetical" && !vm.IsBusy && vm.ContentList.Count > 0);
            Assert.Equal(Titles(Query("Alphabetical", null, "a")), vm.ContentList.Select(c => c.Title));

            var item = vm.ContentList[0];
            var liked = item.IsLiked;
            Run(vm.LikeCommand, item.Id);
            WaitUntil(() => !vm.IsBusy);
            Assert.Equal(!liked, item.IsLiked);
            Assert.Equal(!liked, OnServerAsDemo((s, me) => s.ContentDetails(me, item.Id)).GetProperty("Liked").GetBoolean());
        }

        // A category's list pages on to the server's second page and then stops; an item seen in it is liked and
        // opened, and its like comes back to the list through the device's Back.
        [Fact]
        public void ContentListWithPaging()
        {
            var (activity, _, tabVm) = OpenContentTab();
            Run(tabVm.CategorySelectedCommand, tabVm.Categories.Single(c => c.Text == "Newest"));
            var page = WaitForTopPage<ContentListPage>();
            var vm = Vm<ContentListPageViewModel>(page);
            WaitUntil(() => vm.Items?.Count == 10, () => "The first page did not load.");

            Run(vm.LoadMoreCommand);
            var all = Titles(Query("Newest", null)).Concat(Titles(Query("Newest", null, page: 2))).ToArray();
            Assert.True(all.Length > 10);
            WaitUntil(() => vm.Items.Count == all.Length, () => "The second page did not load.");
            Run(vm.LoadMoreCommand);
            WaitUntil(() => true);
            Assert.Equal(all, vm.Items.Select(c => c.Title));

            // Scrolled to the second item (the carousel's renderer sets both), which is tapped, liked in its details, and
            // the list takes the like back.
            var carousel = Descendants(page).OfType<CarouselView>().Single();
            Instrumentation.RunOnMainSync(() => { carousel.Position = 1; carousel.CurrentItem = vm.Items[1]; });
            var item = vm.CurrentItem;
            Assert.Same(vm.Items[1], item);
            var likes = item.StatsModel.Likes;
            Run(vm.ContentTappedCommand, item);
            var details = WaitForTopPage<ContentDetailsPage>();
            var detailsVm = Vm<ContentDetailsPageViewModel>(details);
            WaitUntil(() => detailsVm.ContentDetails?.Id == item.Id && !detailsVm.ShowLoader);
            Tap(details, detailsVm.LikeCommand);
            WaitUntil(() => !detailsVm.IsBusy);
            Instrumentation.PressBack(activity);
            WaitForTopPage<ContentListPage>();
            Assert.Equal(detailsVm.ContentDetails.IsLiked, item.IsLiked);
            Assert.Equal(likes + (item.IsLiked ? 1 : -1), item.StatsModel.Likes);
            Assert.Equal(item.IsLiked, OnServerAsDemo((s, me) => s.ContentDetails(me, item.Id)).GetProperty("Liked").GetBoolean());
        }

        // A document's details: like, the comments (read; an empty one is not sent; one posted through the bound
        // send button), the file downloaded from the server, its challenge and a related story.
        [Fact]
        public void ContentDetails()
        {
            var (activity, _, tabVm) = OpenContentTab();
            Run(tabVm.ContentSelectedCommand, 5);
            var page = WaitForTopPage<ContentDetailsPage>();
            var vm = Vm<ContentDetailsPageViewModel>(page);
            WaitUntil(() => vm.RelatedStories != null && !vm.ShowLoader, () => "The details did not load.");
            Assert.True(vm.IsDocument && vm.HasDownload && vm.HasChallenge && vm.HasRelatedStories);

            var liked = vm.ContentDetails.IsLiked;
            Tap(page, vm.LikeCommand);
            WaitUntil(() => !vm.IsBusy);
            Assert.Equal(!liked, OnServerAsDemo((s, me) => s.ContentDetails(me, 5)).GetProperty("Liked").GetBoolean());

            int ServerComments() => OnServerAsDemo((s, me) => s.CommentPage("content", 5, new ListQuery(1, 20, null, new(), null, null, new()))).GetProperty("Total").GetInt32();
            var before = ServerComments();
            var shown = vm.ContentDetails.StatsModel.Comments;
            Tap(page, vm.CommentsCommand);
            var popup = WaitForTopPage<CommentsPopup>();
            var comments = Vm<CommentsPopupViewModel>(popup);
            // The popup loads the comments, then the user's profile, which a save needs.
            WaitUntil(() => comments.Comments != null && comments.UserImage != null, () => "The comments did not load.");
            Assert.Equal(before, comments.Count);
            Tap(popup, comments.SaveCommentCommand);
            WaitUntil(() => !comments.IsBusy);
            Assert.Equal(before, ServerComments());
            Instrumentation.RunOnMainSync(() => Descendants(popup).OfType<Editor>().Single(e => e.Placeholder == "Say something...").Text = "Printed it for our school.");
            Tap(popup, comments.SaveCommentCommand);
            WaitUntil(() => comments.Count == before + 1 && !comments.IsBusy);
            Assert.Equal(before + 1, ServerComments());
            Assert.Equal("Printed it for our school.", comments.Comments[0].Message);
            Tap(popup, comments.ExitCommand);
            WaitForTopPage<ContentDetailsPage>();
            Assert.Equal(shown + 1, vm.ContentDetails.StatsModel.Comments);

            // A file the server doesn't have: an error toast, and nothing is saved.
            var download = vm.ContentDetails.Download;
            vm.ContentDetails.Download = download.Replace("native-trees", "gone");
            Tap(page, vm.DownloadCommand);
            WaitUntil(() => Descendants(page).OfType<Label>().Any(l => l.Text == "Failed downloading the file."), () => "No error toast.");
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "gone.pdf")));
            vm.ContentDetails.Download = download;

            Tap(page, vm.DownloadCommand);
            var file = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "native-trees.pdf");
            WaitUntil(() => !vm.IsBusy && System.IO.File.Exists(file), () => "The file was not downloaded.");
            Assert.Equal(OnServer(s => s.Media("seed/native-trees.pdf")).Value.Data, System.IO.File.ReadAllBytes(file));

            Tap(page, vm.NavigateToChallengeCommand);
            var challenge = Vm<ChallengeDetailsPageViewModel>(WaitForTopPage<ChallengeDetailsPage>());
            WaitUntil(() => challenge.Challenge?.Id == vm.Challenge.Id);
            Instrumentation.PressBack(activity);
            WaitForTopPage<ContentDetailsPage>();
            var story = vm.RelatedStories[0];
            Tap(page, vm.NavigateToStoryDetailsCommand, story.Id);
            var storyVm = Vm<StoryDetailsPageViewModel>(WaitForTopPage<StoryDetailsPage>());
            WaitUntil(() => storyVm.Story?.Id == story.Id);
        }

        // ---------------------------------------------------------------- helpers

        // Signs in, starts the app and opens the Content tab, past its first-open help popup, until it has loaded.
        (Android.App.Activity, ContentTabPage, ContentTabPageViewModel) OpenContentTab()
        {
            SignIn();
            var activity = Launch();
            WaitForTopPage<HomePage>();
            SelectTab(1);
            var help = WaitForTopPage<HelpPopup>();
            Assert.Equal("What is Content?", Vm<HelpPopupViewModel>(help).Title);
            Tap(help, Vm<HelpPopupViewModel>(help).GoBackCommand);
            var page = WaitForTopPage<ContentTabPage>();
            var vm = Vm<ContentTabPageViewModel>(page);
            WaitUntil(() => vm.LatestContent != null && vm.InterestGroups?.Count > 0, () => "The Content tab did not load.");
            return (activity, page, vm);
        }

        // Runs a bound command where its element is not drawn here (a list row).
        static void Run(System.Windows.Input.ICommand command, object parameter = null) => Instrumentation.RunOnMainSync(() => command.Execute(parameter));

        static void SelectTab(int index)
        {
            var tabs = (MainTabbedPage)Application.Current.MainPage;
            Instrumentation.RunOnMainSync(() => Find<BottomNavigationView>((AView)XPlatform.GetRenderer(tabs)).Single().Menu.PerformIdentifierAction(index, 0));
        }

        // The server's first page of content in that order (and with that tag or keyword), as the demo user sees it.
        System.Text.Json.JsonElement Query(string sort, int? tag, string keyword = null, int page = 1) =>
            OnServerAsDemo((s, me) => s.Contents(me, new ListQuery(page, 10, sort, tag == null ? new() : new() { tag.Value }, keyword, null, new())))
                .GetProperty("Results");

        static string[] Titles(System.Text.Json.JsonElement results) => results.EnumerateArray().Select(r => r.GetProperty("Title").GetString()).ToArray();

        // The list page opened over the tab shows its name and the server's first page, then goes back.
        void AssertListShows(Android.App.Activity activity, string name, string sort, int? tag)
        {
            var list = Vm<ContentListPageViewModel>(WaitForTopPage<ContentListPage>());
            WaitUntil(() => list.Items != null, () => name + " did not load.");
            Assert.Equal(name, list.Name);
            Assert.Equal(Titles(Query(sort, tag)), list.Items.Select(c => c.Title));
            Instrumentation.PressBack(activity);
            WaitForTopPage<ContentTabPage>();
        }
    }
}
