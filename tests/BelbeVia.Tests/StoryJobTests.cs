/*
 * Drives the app's pages end to end on Android and checks what the API server behind the fixture
 * then holds. Each test starts the app signed in and moves through pages by running view-model
 * commands. Where a page reads a photo or video, the file is queued on the gallery or picker
 * before the button is tapped. Results are read back as the demo user through OnServerAsDemo. UI
 * reads and writes go through Instrumentation.RunOnMainSync and Descendants. Titles carry a fresh
 * Guid, so each test finds its own records on a server whose data persists across tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows.Input;
using BelbeVia.Api;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using SkiaSharp;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Instrumentation = Android.App.Instrumentation;

namespace BelbeVia.Tests
{
    /// <summary>Sharing and posting stories, personal challenges, the stories list and a story's details.</summary>
    [Collection("Android start")]
    public class StoryJobTests : AppTestBase
    {
        /// <summary>
        /// The exact Label text that the posting test waits for on the challenges page once a
        /// written story is submitted.
        /// </summary>
        const string ReviewToast = "Community moderators will review your story and publish it.";

        /// <summary>
        /// The fixture goes to the base class. _fixture.Api.BaseAddress is later used to check
        /// media URLs and to build the server-side caller.
        /// </summary>
        public StoryJobTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        // From a challenge, Share story → the Text/Video choice → Add Story with that challenge set.
        [Fact]
        public void ShareAStoryForAChallenge()
        {
            Start();
            var home = WaitForTopPage<HomePage>();
            var homeVm = (HomePageViewModel)home.BindingContext;
            // The challenge loads asynchronously, so the test waits for it before the tap that
            // opens its details.
            WaitUntil(() => homeVm.Challenge != null, () => "The Home tab shows no challenge.");
            Tap(home, homeVm.ChallengeTappedCommand);
            var details = OpenedChallenge();

            // Choice 1 is "Written story", the first option that Choose asserts, so the page opens
            // in text mode.
            var add = ShareStory(details, 1);

            var addVm = (AddStoryPageViewModel)add.BindingContext;
            Assert.Equal(((ChallengeDetailsPageViewModel)details.BindingContext).Challenge.Id, addVm.Challenge.Id);
            Assert.True(addVm.ChallengeSet);
            Assert.False(addVm.IsStoryTypeVideo);
            // Add Story must sit on the app's modal stack, while the challenge details page is
            // gone from the first tab's navigation stack.
            Assert.Contains(add, Application.Current.MainPage.Navigation.ModalStack);
            Assert.DoesNotContain(details, ((MainTabbedPage)Application.Current.MainPage).Children[0].Navigation.NavigationStack);
        }

        // Create Challenge on My Challenges: without a title nothing is saved; with title, text, photo and a tag the
        // server holds the personal challenge.
        [Fact]
        public void CreateAPersonalChallenge()
        {
            var challenges = OpenMyChallenges();
            Tap(challenges, ((ChallengesPageViewModel)challenges.BindingContext).CreateChallengeCommand);
            var page = WaitForTopPage<CreateNewChallengePage>();
            var create = (CreateNewChallengePageViewModel)page.BindingContext;
            var title = "Walk a neighbour's dog " + Guid.NewGuid().ToString("N");

            // Only the description is filled in at first, so the first save attempt has text but
            // no title.
            Write(page, "Type your Description Here", "Twice this week, at least half an hour.");
            Tap(page, create.SaveChallengeCommand);
            // The same page still on top means the save did not navigate away.
            Assert.Same(page, WaitForTopPage<CreateNewChallengePage>());
            Assert.False(Descendants(page).OfType<Xamarin.Forms.Button>().Single(b => b.Command == create.SaveChallengeCommand).IsEnabled);

            EnterText(page, "Type your Title Here", title);
            // The gallery hands back the queued file when AddImages runs, so the queueing must
            // happen before the tap.
            NativeMedia.MediaGallery.Queue.Enqueue(new[] { Jpeg() });
            Tap(page, create.AddImages);
            WaitUntil(() => create.HasImage, () => "The photo was not added.");
            // ReadByte returns -1 only at end of stream, so this proves the photo's stream has
            // data.
            Assert.NotEqual(-1, ((StreamImageSource)create.Photo).Stream(default).Result.ReadByte());
            ChooseTag(page, create.AddTags, "Health");
            WaitUntil(() => create.InterestsSet, () => "The tag was not added.");
            Tap(page, create.SaveChallengeCommand);

            Assert.Same(challenges, WaitForTopPage<ChallengesPage>());
            // Mine-only query as the demo user; the new challenge must appear exactly once by its
            // unique title.
            var mine = OnServerAsDemo((s, c) => s.Challenges(c, Query(mine: true))).GetProperty("Results").EnumerateArray().ToList();
            var saved = Assert.Single(mine, x => x.GetProperty("Title").GetString() == title);
            Assert.True(saved.GetProperty("IsPersonal").GetBoolean());
            // The stored photo URL must start with the API base address followed by "media/".
            Assert.StartsWith(_fixture.Api.BaseAddress + "media/", saved.GetProperty("Photo").GetString());
            Assert.Equal(new[] { "Health" }, saved.GetProperty("Tags").EnumerateArray().Select(t => t.GetProperty("Name").GetString()));
        }

        // A written story with a photo and a tag, shared for a challenge: held for review, and the toast says so.
        [Fact]
        public void PostAPhotoStoryWithATagForAChallengeIsHeldForReview()
        {
            var challenges = OpenMyChallenges();
            var vm = (ChallengesPageViewModel)challenges.BindingContext;
            WaitUntil(() => vm.ShownChallenges?.Any() == true, () => "My Challenges is empty.");
            var challengeId = vm.ShownChallenges[0].Id;
            // The navigation command takes the challenge id, and it runs on the main thread like a
            // real tap.
            Instrumentation.RunOnMainSync(() => vm.NavigateToChallengeDetailsCommand.Execute(challengeId));
            var add = ShareStory(OpenedChallenge(), 1);
            var addVm = (AddStoryPageViewModel)add.BindingContext;
            var title = "Our street clean-up " + Guid.NewGuid().ToString("N");
            // The title Entry, the editor and the tag button must all be visible, along with every
            // element that contains them.
            Assert.True(Shown(add, "Add title here") && Shown(add.FindByName<View>("editor")) && Shown(add.FindByName<View>("tagButton")));

            // A null placeholder writes into the first Editor found, which is the story's body.
            Write(add, null, "Twelve neighbours and forty bags.");
            NativeMedia.MediaGallery.Queue.Enqueue(new[] { Jpeg() });
            Tap(add, addVm.AddImages);
            WaitUntil(() => addVm.ImagesSet, () => "The photo was not added.");
            Assert.NotEqual(-1, ((StreamImageSource)addVm.Images[0].ImageSource).Stream(default).Result.ReadByte());
            ChooseTag(add, addVm.AddTags, "Health");
            WaitUntil(() => addVm.InterestsSet, () => "The tag was not added.");
            // Without a title the story cannot be sent.
            Assert.False(addVm.SubmitStoryCommand.CanExecute(null));
            EnterText(add, "Add title here", title);
            Tap(add, addVm.SubmitStoryCommand);

            Assert.Same(challenges, WaitForTopPage<ChallengesPage>());
            WaitUntil(() => Texts(challenges).Contains(ReviewToast), () => "No review toast.");
            var story = MyStory(title);
            // A story posted from the app is held as Pending until it is approved.
            Assert.Equal("Pending", story.GetProperty("Status").GetString());
            Assert.Equal(challengeId, story.GetProperty("Challenge").GetProperty("Id").GetInt32());
            Assert.Equal(new[] { "Health" }, story.GetProperty("Tags").EnumerateArray().Select(t => t.GetProperty("Name").GetString()));
            Assert.Single(story.GetProperty("PhotoGallery").EnumerateArray());
            // A pending story must not appear among the titles the demo user sees in the public
            // list.
            Assert.DoesNotContain(title, PublishedTitles());
        }

        // A video story from a challenge's Share story: pick (the page reads its length), trim under three minutes,
        // then the upload runs over tus in the background and the story carries the trimmed video.
        [Fact]
        public void PostAVideoStoryUploadsTheVideoInTheBackground()
        {
            var challenges = OpenMyChallenges();
            var vm = (ChallengesPageViewModel)challenges.BindingContext;
            WaitUntil(() => vm.ShownChallenges?.Any() == true, () => "My Challenges is empty.");
            Instrumentation.RunOnMainSync(() => vm.NavigateToChallengeDetailsCommand.Execute(vm.ShownChallenges[0].Id));
            var add = ShareStory(OpenedChallenge(), 2);
            var addVm = (AddStoryPageViewModel)add.BindingContext;
            Assert.True(addVm.IsStoryTypeVideo);
            // A 200-second MP4: its header (ftyp, then moov/mvhd with timescale 1000), then 1.5 MB of media data.
            var video = Path.Combine(FileSystem.AppDataDirectory, "clip.mp4");
            // 3 * 1024 * 1024 / 2 = 1,572,864 bytes of media data.
            var media = new byte[3 * 1024 * 1024 / 2];
            // A fixed seed gives the same bytes on every run. The bytes are compared after the
            // upload.
            new Random(7).NextBytes(media);
            // ftyp holds 12 bytes, for a box of 20. mvhd starts with 12 zero bytes (version and
            // flags, creation and modification times), then timescale 1000 and duration 200,000,
            // which is 200 s, then 80 zero bytes. That makes mvhd 108 bytes and moov 116.
            File.WriteAllBytes(video, Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0isom"))
                .Concat(Box("moov", Box("mvhd", new byte[12], BigEndian(1000), BigEndian(200_000), new byte[80])))
                .Concat(Box("mdat", media)).ToArray());
            var title = "Our first mission video " + Guid.NewGuid().ToString("N");

            Assert.True(Shown(Descendants(add).OfType<Xamarin.Forms.Button>().Single(b => b.Command == addVm.AddVideoCommand)));
            // The picker returns this file when AddVideoCommand asks for a video.
            MediaPicker.Queue.Enqueue(new FileResult(video));
            Tap(add, addVm.AddVideoCommand);
            var popup = WaitForTopPage<SelectionPopup>();
            Assert.Equal("Add video", ((SelectionPopupViewModel)popup.BindingContext).Title);
            // Taps option 2 of the "Add video" selection popup.
            Tap(popup, ((SelectionPopupViewModel)popup.BindingContext).OptionSelectedCommand, 2);
            var range = Descendants(add).OfType<RangeSlider>().Single();
            // The slider must span the file's length: duration 200,000 divided by timescale 1000
            // gives 200, as both maximum and upper value.
            WaitUntil(() => addVm.VideoSet && range.MaximumValue == 200 && range.UpperValue == 200, () => "The video's length is not on the page.");
            EnterText(add, "Add title here", title);
            // Longer than three minutes the story cannot be sent.
            Assert.False(addVm.SubmitStoryCommand.CanExecute(null));
            // Edit mode exposes the range. Setting the upper value to 42 and trimming asks for a
            // 42-second clip.
            Tap(add, addVm.EditVideoCommand);
            Instrumentation.RunOnMainSync(() => range.UpperValue = 42);
            Tap(add, addVm.TrimVideoCommand);
            // Trimming writes a new file, so Video's path changes, edit mode ends and the slider's
            // maximum becomes 42.
            WaitUntil(() => addVm.Video != video && addVm.VideoSet && !addVm.EditMode && range.MaximumValue == 42, () => "The video was not trimmed.");
            Tap(add, addVm.SubmitStoryCommand);

            Assert.Same(challenges, WaitForTopPage<ChallengesPage>());
            WaitUntil(() => Texts(challenges).Contains("Your story is being submitted. You can continue browsing or exit the app."), () => "No upload toast.");
            JsonElement story = default;
            // The upload runs in the background, so MyStory is polled. The assignment inside the
            // lambda keeps the last result for the checks below.
            WaitUntil(() => (story = MyStory(title)).ValueKind == JsonValueKind.Object, () => "The video story was not saved.");
            Assert.Equal("Pending", story.GetProperty("Status").GetString());
            using (var http = new HttpClient())
            {
                // Downloads the uploaded file from the story's streaming URL.
                var uploaded = http.GetByteArrayAsync(story.GetProperty("VideoStreamingUrl").GetString()).Result;
                // The trailing 1,572,864 bytes must equal the original mdat payload, so the media
                // data came through unchanged.
                Assert.Equal(media, uploaded[^media.Length..]);
                // The trimmed length in mvhd's duration (after ftyp, the moov and mvhd headers, and 16 bytes of mvhd).
                Assert.Equal(42_000, System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(uploaded.AsSpan(52)));
            }
        }

        // The stories list: the first page, the next page, a like, then a search sorted newest first and A–Z.
        [Fact]
        public void BrowseSearchSortPageAndLikeStories()
        {
            // A shared prefix of "Harvest+day " plus eight hex characters, so a search for it
            // returns only these four stories.
            var mark = "Harvest+day " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Created in the order c, a, d, b, so newest first is b, d, a, c and alphabetical is
            // a, b, c, d.
            foreach (var letter in new[] { "c", "a", "d", "b" })
                PublishedStory(mark + " " + letter, null);
            var stories = OpenStories();
            var vm = (StoriesPageViewModel)stories.BindingContext;
            // The first page holds 10 stories.
            WaitUntil(() => vm.Stories?.Count == 10, () => "The first page did not load.");

            // The list's last row appears: the next page.
            Instrumentation.RunOnMainSync(() => vm.LoadMoreCommand.Execute(null));
            // The server's count of published stories the demo user can see; the list must reach
            // exactly this many.
            var total = PublishedTitles().Count;
            WaitUntil(() => vm.Stories.Count == total, () => $"{vm.Stories.Count} of {total} stories listed.");
            // Pages must not repeat stories: the distinct ids equal the total.
            Assert.Equal(total, vm.Stories.Select(x => x.Id).Distinct().Count());

            // Picks a story not yet liked, so the like must raise its count by exactly one.
            var story = vm.Stories.First(x => !x.IsLiked);
            var likes = story.StatsModel.Likes;
            Instrumentation.RunOnMainSync(() => vm.LikeStoryCommand.Execute(story.Id));
            WaitUntil(() => story.IsLiked, () => "The like did not take.");
            Assert.Equal(likes + 1, story.StatsModel.Likes);
            // The like must also be recorded on the server.
            Assert.True(OnServerAsDemo((s, c) => s.StoryDetails(c, story.Id)).GetProperty("Liked").GetBoolean());

            Tap(stories, vm.ToggleSearchCommand);
            EnterText(stories, "Search stories", mark);
            Tap(stories, vm.SearchStoriesCommand);
            // After the search only the four marked stories remain, newest first.
            WaitUntil(() => vm.Stories.Select(x => x.Title).SequenceEqual(new[] { "b", "d", "a", "c" }.Select(l => mark + " " + l)),
                () => "Newest first: " + string.Join(", ", vm.Stories.Select(x => x.Title)));
            Tap(stories, vm.SetOrderingCommand);
            var ordering = WaitForTopPage<SelectOrderingPopup>();
            // Picks the "Alphabetical" ordering by passing that text to the popup's command.
            Tap(ordering, ((SelectOrderingPopupViewModel)ordering.BindingContext).SelectOrderingCommand, "Alphabetical");
            WaitUntil(() => vm.Stories.Select(x => x.Title).SequenceEqual(new[] { "a", "b", "c", "d" }.Select(l => mark + " " + l)),
                () => "A–Z: " + string.Join(", ", vm.Stories.Select(x => x.Title)));
        }

        // My published story: like, comment, open its challenge (the story is among its related stories), delete it.
        [Fact]
        public void StoryDetailsLikeCommentOpenItsChallengeAndDeleteMyStory()
        {
            var title = "Two hours at the shelter " + Guid.NewGuid().ToString("N");
            // Published directly on the server and tied to challenge 1, so it is listed at once
            // and can open that challenge.
            var id = PublishedStory(title, 1);
            var stories = OpenStories();
            var vm = (StoriesPageViewModel)stories.BindingContext;
            WaitUntil(() => vm.Stories?.Any(x => x.Id == id) == true, () => "The story is not listed.");
            Instrumentation.RunOnMainSync(() => vm.NavigateToStoryDetailsCommand.Execute(id));
            var details = WaitForTopPage<StoryDetailsPage>();
            var story = (StoryDetailsPageViewModel)details.BindingContext;
            // OptionsButtonVisible marks the story as the signed-in user's own, which the delete
            // step needs.
            WaitUntil(() => story.Story != null && story.OptionsButtonVisible, () => "The story did not load as mine.");

            Tap(details, story.LikeStoryCommand);
            // IsBusy going false marks the end of the like request, before the server is checked.
            WaitUntil(() => !story.IsBusy, () => "The like did not finish.");
            Assert.True(OnServerAsDemo((s, c) => s.StoryDetails(c, id)).GetProperty("Liked").GetBoolean());

            Tap(details, story.OpenCommentsCommand);
            var comments = WaitForTopPage<CommentsPopup>();
            var commentsVm = (CommentsPopupViewModel)comments.BindingContext;
            WaitUntil(() => commentsVm.UserImage != null, () => "The comments did not load.");
            Write(comments, "Say something...", "Well done!");
            Tap(comments, commentsVm.SaveCommentCommand);
            // Count reaching 1 shows that the posted comment was loaded into the popup.
            WaitUntil(() => commentsVm.Count == 1, () => "The comment was not posted.");
            Tap(comments, commentsVm.ExitCommand);
            Assert.Same(details, WaitForTopPage<StoryDetailsPage>());
            // Closing the comments must leave the details page's comment count updated.
            Assert.Equal(1, story.Story.StatsModel.Comments);
            Assert.Contains("Well done!", OnServerAsDemo((s, c) => s.StoryComments(c, id, Query())).GetRawText());

            Tap(details, story.NavigateToChallengeCommand);
            var challenge = OpenedChallenge();
            var challengeVm = (ChallengeDetailsPageViewModel)challenge.BindingContext;
            // The story was created for challenge 1, so that is the challenge that opens.
            Assert.Equal(1, challengeVm.Challenge.Id);
            WaitUntil(() => challengeVm.RelatedStories?.Any(x => x.Id == id) == true, () => "The story is not among the challenge's stories.");
            Tap(challenge, challengeVm.GoBackCommand);
            // Going back from the challenge returns to the same story details page.
            Assert.Same(details, WaitForTopPage<StoryDetailsPage>());

            Tap(details, story.OpenOptionsCommand);
            var options = WaitForTopPage<OptionsPopup>();
            Tap(options, ((OptionsPopupViewModel)options.BindingContext).DeleteStoryCommand);
            // Deleting asks for confirmation in an UncompleteChallengePopupPage, and
            // ConfirmCommand goes ahead.
            var confirm = WaitForTopPage<UncompleteChallengePopupPage>();
            Tap(confirm, ((UncompleteChallengePopupPageViewModel)confirm.BindingContext).ConfirmCommand);

            // After deletion the app returns to the same stories list.
            Assert.Same(stories, WaitForTopPage<StoriesPage>());
            WaitUntil(() => Texts(stories).Contains("Your story has been deleted."), () => "No deletion toast.");
            WaitUntil(() => vm.Stories.All(x => x.Id != id), () => "The deleted story is still listed.");
            // MyStory returns the default element, with kind Undefined, once the server no longer
            // lists the story.
            Assert.Equal(JsonValueKind.Undefined, MyStory(title).ValueKind);
        }

        // ---------------------------------------------------------------- helpers

        void Start()
        {
            // Signing in and the storage writes happen before Launch, so the app starts signed in
            // with the flags already stored.
            SignIn();
            // The help popups were seen on an earlier start.
            SecureStorage.SetAsync("ChallengesTabOpened", "opened").Wait();
            SecureStorage.SetAsync("StoriesTabOpened", "opened").Wait();
            Launch();
        }

        // Home → the "accepted" counter → Challenges on My Challenges.
        ChallengesPage OpenMyChallenges()
        {
            Start();
            var home = WaitForTopPage<HomePage>();
            Tap(home, ((HomePageViewModel)home.BindingContext).NavigateToMyChallenges, false);
            return WaitForTopPage<ChallengesPage>();
        }

        StoriesPage OpenStories()
        {
            Start();
            WaitForTopPage<HomePage>();
            // Opens Stories through the More menu once Home is on top; the returned page is cast
            // to StoriesPage.
            return (StoriesPage)OpenFromMoreMenu("Stories");
        }

        static ChallengeDetailsPage OpenedChallenge()
        {
            // Waits first for the page and then for its challenge to load, since the page can
            // appear before the data does.
            var details = WaitForTopPage<ChallengeDetailsPage>();
            WaitUntil(() => ((ChallengeDetailsPageViewModel)details.BindingContext).Challenge != null, () => "The challenge did not load.");
            return details;
        }

        // Share story on a challenge, then the Text (1) or Video (2) choice.
        static AddStoryPage ShareStory(ChallengeDetailsPage details, int choice)
        {
            Tap(details, ((ChallengeDetailsPageViewModel)details.BindingContext).ShareStoryCommand);
            // ShareStory brings up the "Post a story" selection; Choose picks the option and
            // returns the page that opens.
            return Choose<AddStoryPage>(choice);
        }

        // Picks an option of the "Post a story" choice.
        static T Choose<T>(int option) where T : Page
        {
            var popup = WaitForTopPage<SelectionPopup>();
            var choice = (SelectionPopupViewModel)popup.BindingContext;
            // The popup's title and its two options, in order, are checked so that an index points
            // to the expected choice.
            Assert.Equal("Post a story", choice.Title);
            Assert.Equal(new[] { "Written story", "Video story" }, choice.Options.Select(o => o.Text));
            // The option index goes to OptionSelectedCommand as its parameter.
            Tap(popup, choice.OptionSelectedCommand, option);
            return WaitForTopPage<T>();
        }

        // The tags popup: the first group holding the tag, the tag, back to the groups, back with the tags.
        static void ChooseTag(Page page, ICommand addTags, string tag)
        {
            Tap(page, addTags);
            var popup = WaitForTopPage<AddTagsToStoryPopup>();
            var vm = (AddTagsToStoryPopupViewModel)popup.BindingContext;
            WaitUntil(() => vm.InterestGroups != null, () => "No tag groups.");
            // The first group with a tag of this name is opened; a name found in no group makes
            // First throw.
            var group = vm.InterestGroups.First(g => g.Interests.Any(i => i.Name == tag));
            Tap(popup, vm.OpenInterestsSelectionCommand, group);
            var interest = group.Interests.First(i => i.Name == tag);
            Instrumentation.RunOnMainSync(() =>
            {
                // The tag rows have no command of their own, so the tap is sent straight to the
                // first gesture recognizer of the Frame bound to this tag.
                var row = Descendants(popup).OfType<Frame>().First(f => f.BindingContext == interest && f.GestureRecognizers.Count > 0);
                ((TapGestureRecognizer)row.GestureRecognizers[0]).SendTapped(row);
            });
            Tap(popup, vm.GoBackCommand);
            // The first GoBack leaves the tag list for the groups view. The wait makes sure the
            // second GoBack closes the popup rather than acting on the tag list.
            WaitUntil(() => vm.GroupsView);
            Tap(popup, vm.GoBackCommand);
            // The popup counts as closed once it is no longer among the shown pages.
            WaitUntil(() => !ShownPages().Contains(popup), () => "The tags popup stayed open.");
        }

        // Types into the editor with this placeholder (any editor when null).
        static void Write(Element root, string placeholder, string text) =>
            Instrumentation.RunOnMainSync(() => Descendants(root).OfType<Editor>().First(e => placeholder == null || e.Placeholder == placeholder).Text = text);

        // On screen: it and every element it is in are visible.
        static bool Shown(Element element)
        {
            // Starts as true and ANDs in each ancestor's IsVisible, up to the root. Ancestors that
            // are not VisualElements do not count against it.
            var shown = true;
            Instrumentation.RunOnMainSync(() =>
            {
                for (var e = element; e != null; e = e.Parent)
                    shown &= !(e is VisualElement v) || v.IsVisible;
            });
            return shown;
        }

        /// <summary>
        /// Single throws unless exactly one Entry under root has this placeholder.
        /// </summary>
        static bool Shown(Element root, string placeholder) => Shown(Descendants(root).OfType<Entry>().Single(e => e.Placeholder == placeholder));

        static List<string> Texts(Element root)
        {
            List<string> texts = null;
            // Collects every Label's text under root on the main thread. Callers use Contains, so
            // a toast must match exactly.
            Instrumentation.RunOnMainSync(() => texts = Descendants(root).OfType<Label>().Select(l => l.Text).ToList());
            return texts;
        }

        // An MP4 box: its size, its type, its contents.
        static byte[] Box(string type, params byte[][] contents) =>
            BigEndian(8 + contents.Sum(c => c.Length)).Concat(Encoding.ASCII.GetBytes(type)).Concat(contents.SelectMany(c => c)).ToArray();

        /// <summary>
        /// BitConverter gives the device's byte order. On a little-endian device reversing gives
        /// big-endian, so 1000 becomes 00 00 03 E8.
        /// </summary>
        static byte[] BigEndian(int value) => BitConverter.GetBytes(value).Reverse().ToArray();

        // A small JPEG on disk, as the gallery hands it over.
        static string Jpeg()
        {
            // A fresh file name for each call, so queued photos do not overwrite one another.
            var path = Path.Combine(FileSystem.AppDataDirectory, Guid.NewGuid().ToString("N") + ".jpg");
            // A 64×48 bitmap, encoded as JPEG at quality 80 and written to disk.
            using (var bitmap = new SKBitmap(64, 48))
            using (var image = SKImage.FromBitmap(bitmap))
                File.WriteAllBytes(path, image.Encode(SKEncodedImageFormat.Jpeg, 80).ToArray());
            return path;
        }

        /// <summary>
        /// Every query passes 1 and 100 as its first two arguments and empty lists. Only sort,
        /// keyword and mine vary.
        /// </summary>
        static ListQuery Query(bool? mine = null, string keyword = null, string sort = null) =>
            new ListQuery(1, 100, sort, new List<int>(), keyword, mine, new List<int>());

        // The details of the demo user's story with this title, as the server holds them (default when there is none).
        JsonElement MyStory(string title)
        {
            // Finds the story by title among the demo user's own stories, then fetches its full
            // details by id.
            var found = OnServerAsDemo((s, c) => s.Stories(c, Query(mine: true))).GetProperty("Results").EnumerateArray()
                .FirstOrDefault(x => x.GetProperty("Title").GetString() == title);
            // With no match, the Undefined default is returned as is, without a details call.
            return found.ValueKind == JsonValueKind.Undefined ? found : OnServerAsDemo((s, c) => s.StoryDetails(c, found.GetProperty("Id").GetInt32()));
        }

        // A story of the demo user that the moderators have published; returns its id.
        int PublishedStory(string title, int? challengeId) => OnServer(s =>
        {
            // Runs in server code as the demo user, checked by password, with the API base
            // address, so the story skips the app.
            var caller = new Caller(s.CheckPassword("demo@example.org", "Demo#2024"), _fixture.Api.BaseAddress);
            // The description wraps the title in a paragraph. ChallengeId is written as given,
            // null included.
            var body = new JsonObject { ["Title"] = title, ["Description"] = "<p>" + title + "</p>", ["ChallengeId"] = challengeId };
            var id = JsonSerializer.SerializeToElement(s.CreateStory(caller, body, uid => null)).GetProperty("Id").GetInt32();
            // Approval publishes the story at once, unlike a story posted from the app, which
            // stays Pending.
            s.ApproveStory(id);
            return id;
        });

        /// <summary>
        /// Titles of the stories the demo user sees in the public list, with no mine filter.
        /// </summary>
        List<string> PublishedTitles() =>
            OnServerAsDemo((s, c) => s.Stories(c, Query())).GetProperty("Results").EnumerateArray().Select(x => x.GetProperty("Title").GetString()).ToList();
    }
}
