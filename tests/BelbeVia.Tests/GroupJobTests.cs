/*
 * Drives the Groups tab, the all-groups list, a group's details and a discussion through their
 * view models and controls, then checks the results in the backend's Store through OnServer.
 * OpenGroupsTab launches the app, opens tab index 2 and waits for its lists; OpenAllGroups and
 * OpenGroup build on it. Each test first signs in as the demo user or a fresh account. Some tests
 * prepare data in the Store before the app opens: AddMembers adds accounts to a group, and
 * DiscussionWithComments and MuteAndDelete create discussions. StatusOnServer, Mine and
 * AllOnOnePage read results back. Expected names and counts rely on the backend's groups by id:
 * group 2 is private, while groups 3 and 9 take members at once.
 */
using System.Linq;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Xamarin.Forms;
using Xunit;
using Instrumentation = Android.App.Instrumentation;

namespace BelbeVia.Tests
{
    /// <summary>The Groups tab's jobs, from MainActivity's start against the backend stand-in.</summary>
    [Collection("Android start")]
    public class GroupJobTests : AppTestBase
    {
        /// <summary>
        /// Hands the shared backend fixture to the base class, as the events tests do.
        /// </summary>
        public GroupJobTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Projects groups to their names so that whole lists can be compared in order.
        /// </summary>
        static string[] Names(System.Collections.Generic.IEnumerable<Models.Ui.Group> groups) => groups.Select(g => g.Name).ToArray();

        /// <summary>
        /// Tab index 2 is Groups. The wait needs MyGroups, Interests and RecommendedGroups with the
        /// loader off, because OpenGroup picks from RecommendedGroups and GroupsTab asserts on the
        /// other two at once.
        /// </summary>
        GroupsPage OpenGroupsTab()
        {
            Launch();
            WaitForTopPage<HomePage>();
            var page = OpenTab<GroupsPage>(2);
            CloseHelp();
            var vm = (GroupsPageViewModel)page.BindingContext;
            WaitUntil(() => vm.MyGroups != null && vm.Interests != null && vm.RecommendedGroups != null && !vm.ShowLoader, () => "The groups did not load.");
            return page;
        }

        /// <summary>
        /// A lambda cannot use out parameters, so the wait reads the local copy model and the
        /// lookup writes the local found, which is then copied to list. RunOnMainSync returns only
        /// after the lookup runs, so found is set by then. Ten items is the first page; an eleventh
        /// group comes with the second.
        /// </summary>
        AllGroupsPage OpenAllGroups(out AllGroupsPageViewModel vm, out ListView list)
        {
            var groups = OpenGroupsTab();
            Tap(groups, ((GroupsPageViewModel)groups.BindingContext).NavigateToAllGroups, "RELEVANT");
            var page = WaitForTopPage<AllGroupsPage>();
            var model = vm = (AllGroupsPageViewModel)page.BindingContext;
            WaitUntil(() => model.Items?.Count == 10 && model.Interests != null, () => "All groups did not load.");
            ListView found = null;
            Instrumentation.RunOnMainSync(() => found = Descendants(page).OfType<ListView>().Single());
            list = found;
            return page;
        }

        // Discover and my groups, search, interest filters (apply, reset), sort, see all.
        [Fact]
        public void GroupsTab()
        {
            SignIn();
            var page = OpenGroupsTab();
            var vm = (GroupsPageViewModel)page.BindingContext;

            // The demo user's groups, newest first, open on "My groups"; the filters are the group-search interests.
            Assert.Equal(new[] { "Clean Water Field Crew", "Weekend Volunteers" }, Names(vm.MyGroups));
            Assert.Equal(0, vm.SelectedIndex);
            Assert.Equal(new[] { "Topics", "Regions" }, vm.Interests.Select(i => i.Name));
            Assert.NotEmpty(vm.RecentGroups);

            // Discover, and back to my groups.
            Tap(page, vm.SeeAllGroupsCommand);
            Assert.Equal(1, vm.SelectedIndex);
            Tap(page, vm.ChangeSelectedIndexCommand, 0);
            Assert.Equal(0, vm.SelectedIndex);

            // Interest filter: Health narrows my groups; reset brings them back.
            Tap(page, vm.ToggleFiltersCommand);
            Assert.True(vm.FiltersShown);
            // Interests[0] is the Topics set. Toggling Health only marks it; nothing reloads until
            // Apply.
            var health = vm.Interests[0].Interests.Single(i => i.Name == "Health");
            Tap(page, vm.ToggleSpecificInterestCommand, health);
            Tap(page, vm.ApplyFiltersCommand);
            // Of the two groups, only Clean Water Field Crew carries Health. After Apply the label
            // counts one filter and the filter panel closes.
            WaitUntil(() => vm.MyGroups.Count == 1);
            Assert.Equal(new[] { "Clean Water Field Crew" }, Names(vm.MyGroups));
            Assert.Equal("1 Filter", vm.FiltersText);
            Assert.False(vm.FiltersShown);
            Tap(page, vm.ToggleFiltersCommand);
            // Reset clears the selection and reloads both groups, and the label goes back to plain
            // Filters.
            Tap(page, vm.ResetFiltersCommand);
            WaitUntil(() => vm.MyGroups.Count == 2);
            Assert.Equal("Filters", vm.FiltersText);

            // Sort: Oldest from the ordering popup reloads my groups in that order.
            Tap(page, vm.SetOrderingCommand);
            var popup = WaitForTopPage<SelectOrderingPopup>();
            Tap(popup, ((SelectOrderingPopupViewModel)popup.BindingContext).SelectOrderingCommand, "Oldest");
            // Oldest puts Weekend Volunteers first, the reverse of the newest-first order asserted
            // above.
            WaitUntil(() => vm.CurrentOrdering == "Oldest" && vm.MyGroups[0].Name == "Weekend Volunteers");

            // Search by keyword, as the search entry's return key sends it.
            Tap(page, vm.ToggleSearchCommand);
            Assert.True(vm.IsSearchOn);
            // EnterText only fills the entry; nothing is searched until Completed is raised on the
            // main thread.
            EnterText(page, "Search groups", "water");
            Instrumentation.RunOnMainSync(() => Descendants(page).OfType<Entry>().First(e => e.Placeholder == "Search groups").SendCompleted());
            // Results land in SearchedGroups, not MyGroups, and only one group matches water.
            WaitUntil(() => vm.SearchedGroups?.Count == 1);
            Assert.Equal("Clean Water Field Crew", vm.SearchedGroups[0].Name);

            // See all: the top groups' title opens all groups.
            Tap(page, vm.ToggleSearchCommand);
            // RELEVANT is the parameter the top groups' title passes. The page that opens names
            // itself ALL GROUPS.
            Tap(page, vm.NavigateToAllGroups, "RELEVANT");
            var all = WaitForTopPage<AllGroupsPage>();
            var allVm = (AllGroupsPageViewModel)all.BindingContext;
            Assert.Equal("ALL GROUPS", allVm.Name);
            WaitUntil(() => allVm.Items?.Count > 0);
        }

        // All groups with filters and paging; open a group.
        [Fact]
        public void AllGroups()
        {
            SignIn();
            var page = OpenAllGroups(out var vm, out var list);

            // Paging: the end of the list brings the 11th group.
            ScrollToEnd(list);
            // The second page holds only the eleventh group.
            WaitUntil(() => vm.Items.Count == 11);

            // Filter by Education (a sub-tag counts as its parent), then reset.
            Tap(page, vm.ToggleFiltersCommand);
            // Three groups carry Education or one of its sub-tags. Their names are sorted before
            // comparing, since the test does not check their order.
            Tap(page, vm.ToggleSpecificInterestCommand, vm.Interests[0].Interests.Single(i => i.Name == "Education"));
            Tap(page, vm.ApplyFiltersCommand);
            WaitUntil(() => vm.Items.Count == 3);
            Assert.Equal(new[] { "Coding for Good", "Readers and Tutors", "Youth Mentors" }, Names(vm.Items).OrderBy(n => n));
            Assert.Equal("1 Filter", vm.FiltersText);
            Tap(page, vm.ToggleFiltersCommand);
            Tap(page, vm.ResetFiltersCommand);
            // Reset reloads from page 1, back to ten.
            WaitUntil(() => vm.Items.Count == 10);
            Assert.Equal("Filters", vm.FiltersText);

            // A tap on a group's card opens it.
            var name = vm.Items[0].Name;
            TapOn(Row(list, 0), v => true);
            var details = WaitForTopPage<GroupDetailsPage>();
            var detailsVm = (GroupDetailsPageViewModel)details.BindingContext;
            WaitUntil(() => detailsVm.Group != null);
            Assert.Equal(name, detailsVm.Group.Name);
        }

        // A new sort starts paging again at page 1: the end of the list then still brings the last group.
        [Fact]
        public void AllGroupsPagingAfterASortReachesTheLastGroup()
        {
            SignIn();
            var page = OpenAllGroups(out var vm, out var list);
            ScrollToEnd(list);
            WaitUntil(() => vm.Items.Count == 11);

            Tap(page, vm.SetOrderingCommand);
            var popup = WaitForTopPage<SelectOrderingPopup>();
            Tap(popup, ((SelectOrderingPopupViewModel)popup.BindingContext).SelectOrderingCommand, "Alphabetical");
            // Alphabetical reloads page 1, so the count is back to 10 with Animal Shelter Helpers
            // first. Waiting on all three conditions keeps the old 11-item list from passing.
            WaitUntil(() => vm.CurrentOrdering == "Alphabetical" && vm.Items.Count == 10 && vm.Items[0].Name == "Animal Shelter Helpers");
            ScrollToEnd(list);

            // The second page after the sort must bring exactly one more group, Youth Mentors,
            // last by name.
            WaitUntil(() => vm.Items.Count == 11, () => "Paging after the sort did not bring the last group.");
            Assert.Equal("Youth Mentors", vm.Items[10].Name);
        }

        // From the Groups tab's top groups, as the user taps the group's card.
        GroupDetailsPage OpenGroup(int id)
        {
            var groups = OpenGroupsTab();
            var groupsVm = (GroupsPageViewModel)groups.BindingContext;
            // The command takes the group object from RecommendedGroups, so the id must be among
            // the recommended groups or Single throws.
            Tap(groups, groupsVm.NavigateToGroupDetailsCommand, groupsVm.RecommendedGroups.Single(g => g.Id == id));
            var page = WaitForTopPage<GroupDetailsPage>();
            var vm = (GroupDetailsPageViewModel)page.BindingContext;
            // Checking the loaded group's id too keeps the wait from passing on a page still bound
            // to another group.
            WaitUntil(() => vm.Group?.Id == id && !vm.ShowLoader, () => "The group did not load.");
            return page;
        }

        // Accounts made at the backend that join the group (public groups admit them at once).
        void AddMembers(int groupId, int count) => OnServer(s =>
        {
            for (var i = 0; i < count; i++)
            {
                // A random ten-character part makes each address unique across calls and runs.
                var email = "m" + System.Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.org";
                // CreateAccount's result is read as a dictionary for its access_token.
                // UserForToken turns the token back into the user, who joins through a Caller with
                // an empty base address.
                var token = (string)((System.Collections.Generic.Dictionary<string, object>)s.CreateAccount(
                    new System.Text.Json.Nodes.JsonObject { ["Email"] = email, ["Password"] = "Member#1", ["FirstName"] = "Member" }, ""))["access_token"];
                s.JoinGroup(new Api.Caller(s.UserForToken(token), ""), groupId);
            }
            // This method is void, so the 0 is only the lambda's result and is discarded.
            return 0;
        });

        // The user's membership of the group at the backend (0 none, 1 waiting for approval, 2 approved).
        int StatusOnServer(string email, int groupId) => OnServer(s => System.Text.Json.JsonSerializer.SerializeToElement(
            s.GroupDetails(new Api.Caller(s.CheckPassword(email, NewUserPassword), ""), groupId)).GetProperty("Status").GetInt32());

        // Join and leave a group, its members (paged) and organizations, contact the leaders.
        [Fact]
        public void GroupDetails()
        {
            // Ten members join group 3 before the new user does. The twelve members asserted later
            // are these ten, the new user and one member already in the group.
            AddMembers(3, 10);
            var email = SignInAsNewUser();
            var page = OpenGroup(3);
            var vm = (GroupDetailsPageViewModel)page.BindingContext;
            var toasts = new System.Collections.Generic.List<string>();
            // Toast titles are collected only from here on, so the list holds exactly this test's
            // toasts in order.
            Resolve<Prism.Events.IEventAggregator>().GetEvent<Events.ShowToastEvent>().Subscribe(t => toasts.Add(t.Title));
            Assert.Equal("JOIN THIS GROUP", vm.GroupJoinButtonText);

            // Join: a public group admits at once.
            Tap(page, vm.PrimaryButtonCommand);
            WaitUntil(() => vm.GroupJoinButtonText == "LEAVE THIS GROUP", () => "Not joined: " + vm.GroupJoinButtonText);
            Assert.Equal(new[] { "You have joined this group." }, toasts);
            Assert.True(vm.ShowNewPost);
            Assert.Equal(2, StatusOnServer(email, 3));

            // Members, ten a page: the end of the list brings the rest.
            Tap(page, vm.ChangeSelectedIndexCommand, 2);
            Assert.Equal(10, vm.Items.Count);
            Instrumentation.RunOnMainSync(() => Descendants(page).OfType<CollectionView>().Single().SendRemainingItemsThresholdReached());
            WaitUntil(() => vm.Items.Count == 12);
            // While Members is selected, Items holds only members.
            Assert.All(vm.Items, i => Assert.IsType<Models.Ui.Member>(i));
            Assert.Equal("12 Members", vm.MembersTitle);

            // Organizations: a tap opens the organization.
            Assert.True(vm.HasOrganizations);
            // Index 3 is Organizations. OpenOrganizationCommand takes the organization's id, not
            // the object.
            Tap(page, vm.ChangeSelectedIndexCommand, 3);
            Assert.Equal(new[] { "Open Books Foundation" }, vm.Organizations.Select(o => o.Name));
            Tap(page, vm.OpenOrganizationCommand, vm.Organizations[0].Id);
            var organization = WaitForTopPage<OrganizationDetailsPage>();
            WaitUntil(() => ((OrganizationDetailsPageViewModel)organization.BindingContext).OrganizationDetails?.Name == "Open Books Foundation");
            Tap(organization, ((OrganizationDetailsPageViewModel)organization.BindingContext).GoBackCommand);
            WaitForTopPage<GroupDetailsPage>();

            // Contact the leaders from About: an empty message is not sent; a message is.
            Tap(page, vm.ChangeSelectedIndexCommand, 1);
            Tap(page, vm.ContactLeadersCommand);
            var popup = WaitForTopPage<ContactLeadersPopup>();
            var popupVm = (ContactLeadersPopupViewModel)popup.BindingContext;
            var sent = OnServer(s => s.Messages.Count);
            Tap(popup, popupVm.SendMessageCommand);
            Assert.Same(popup, WaitForTopPage<ContactLeadersPopup>());
            Instrumentation.RunOnMainSync(() => Descendants(popup).OfType<Editor>().Single().Text = "Can I bring a friend?");
            Tap(popup, popupVm.SendMessageCommand);
            WaitForTopPage<GroupDetailsPage>();
            // Single also proves that exactly one message was sent.
            var message = OnServer(s => s.Messages.Skip(sent).Single());
            Assert.Equal("group/3/leaders", (string)message["to"]);
            Assert.Equal("Can I bring a friend?", (string)message["message"]);

            // Leave.
            Tap(page, vm.PrimaryButtonCommand);
            WaitUntil(() => vm.GroupJoinButtonText == "JOIN THIS GROUP");
            Assert.Equal("You have left this group.", toasts.Last());
            // After leaving, the backend status is back to 0.
            Assert.Equal(0, StatusOnServer(email, 3));
        }

        // A private group puts the request on waiting for approval; the primary button then cancels it.
        [Fact]
        public void JoiningAPrivateGroupWaitsForApprovalAndCanBeCancelled()
        {
            var email = SignInAsNewUser();
            var page = OpenGroup(2);
            var vm = (GroupDetailsPageViewModel)page.BindingContext;
            var toasts = new System.Collections.Generic.List<string>();
            Resolve<Prism.Events.IEventAggregator>().GetEvent<Events.ShowToastEvent>().Subscribe(t => toasts.Add(t.Title));

            // Group 2 is private, so joining sets status 1, the button reads CANCEL REQUEST and
            // new posts stay hidden.
            Tap(page, vm.PrimaryButtonCommand);
            WaitUntil(() => vm.GroupJoinButtonText == "CANCEL REQUEST", () => "Not waiting: " + vm.GroupJoinButtonText);
            Assert.Equal(new[] { "The request for admission has been sent to the administrator of the group." }, toasts);
            Assert.Equal(1, StatusOnServer(email, 2));
            Assert.False(vm.ShowNewPost);

            // The same primary button now cancels the request, and the status returns to 0.
            Tap(page, vm.PrimaryButtonCommand);
            WaitUntil(() => vm.GroupJoinButtonText == "JOIN THIS GROUP");
            Assert.Equal(0, StatusOnServer(email, 2));
        }

        // A reload (here after joining) on the members tab lists the members again, from page 1: the end of the list brings the rest.
        [Fact]
        public void MembersPagingAfterAReloadReachesTheLastMember()
        {
            // Eleven added members make eleven listed before the new user joins and twelve after.
            AddMembers(9, 11);
            SignInAsNewUser();
            var page = OpenGroup(9);
            var vm = (GroupDetailsPageViewModel)page.BindingContext;
            // The CollectionView is kept so that its event can be raised again after the reload.
            var list = Descendants(page).OfType<CollectionView>().Single();
            Tap(page, vm.ChangeSelectedIndexCommand, 2);
            Instrumentation.RunOnMainSync(list.SendRemainingItemsThresholdReached);
            WaitUntil(() => vm.Items.Count == 11);

            Tap(page, vm.PrimaryButtonCommand);
            WaitUntil(() => vm.GroupJoinButtonText == "LEAVE THIS GROUP" && !vm.ShowLoader);
            // Joining reloads the members tab from page 1, so ten are listed again. The next
            // threshold must bring page 2 with the last two.
            Assert.Equal(10, vm.Items.Count);
            Assert.All(vm.Items, i => Assert.IsType<Models.Ui.Member>(i));
            Instrumentation.RunOnMainSync(list.SendRemainingItemsThresholdReached);

            WaitUntil(() => vm.Items.Count == 12, () => "Paging after the reload brought " + vm.Items.Count + " members.");
        }

        // After a join, going back reloads the Groups tab: the group is among my groups.
        [Fact]
        public void AJoinedGroupIsAmongMyGroupsBackOnTheTab()
        {
            SignInAsNewUser();
            var page = OpenGroup(4);
            var vm = (GroupDetailsPageViewModel)page.BindingContext;
            // The Groups tab's view model is taken from the main page while the details page is on
            // top, so it can be watched after going back.
            var groups = (GroupsPageViewModel)Descendants(Application.Current.MainPage).OfType<GroupsPage>().Single().BindingContext;
            // The fresh account starts with no groups.
            Assert.True(groups.IsMyGroupsEmpty);
            Tap(page, vm.PrimaryButtonCommand);
            WaitUntil(() => vm.GroupJoinButtonText == "LEAVE THIS GROUP");

            Tap(page, vm.GoBackCommand);

            WaitForTopPage<GroupsPage>();
            // Going back must reload My groups and show the joined Green Teams with the My groups
            // tab selected.
            WaitUntil(() => groups.MyGroups?.Count == 1, () => "My groups were not reloaded.");
            Assert.Equal("Green Teams", groups.MyGroups[0].Name);
            Assert.Equal(0, groups.SelectedIndex);
        }

        /// <summary>
        /// Encodes a 64 by 48 bitmap as JPEG at quality 80 into a uniquely named file in the app's
        /// data folder and returns its path. StartADiscussion queues two of these for the photo
        /// picker.
        /// </summary>
        static string Jpeg()
        {
            var path = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, System.Guid.NewGuid().ToString("N") + ".jpg");
            using (var bitmap = new SkiaSharp.SKBitmap(64, 48))
            using (var image = SkiaSharp.SKImage.FromBitmap(bitmap))
                System.IO.File.WriteAllBytes(path, image.Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 80).ToArray());
            return path;
        }

        // Start a discussion with text and photos; it appears in the group.
        [Fact]
        public void StartADiscussion()
        {
            SignIn();
            var page = OpenGroup(1);
            var vm = (GroupDetailsPageViewModel)page.BindingContext;
            // The demo user belongs to group 1, so new posts are offered.
            Assert.True(vm.ShowNewPost);

            Tap(page, vm.NewPostCommand);
            var add = WaitForTopPage<AddStoryPage>();
            var addVm = (AddStoryPageViewModel)add.BindingContext;
            // Submit stays disabled while the post is empty, and the page's title entry is hidden
            // for a discussion.
            Assert.False(addVm.SubmitStoryCommand.CanExecute(null));
            Assert.False(Descendants(add).OfType<Entry>().Single(e => e.Placeholder == "Add title here").IsVisible);
            // A GUID makes the text unique, so the wait below finds this discussion and not an
            // earlier one.
            var text = "Who can drive on Sunday? " + System.Guid.NewGuid().ToString("N");
            Instrumentation.RunOnMainSync(() => add.FindByName<Editor>("editor").Text = text);
            // The two paths are queued before AddImages so the picker hands them back.
            NativeMedia.MediaGallery.Queue.Enqueue(new[] { Jpeg(), Jpeg() });
            Tap(add, addVm.AddImages);
            WaitUntil(() => addVm.Images.Count == 2, () => "The photos were not added.");
            Tap(add, addVm.SubmitStoryCommand);

            // Submitting returns to the same group page instance, where the new discussion shows
            // first in both Discussions and Items.
            Assert.Same(page, WaitForTopPage<GroupDetailsPage>());
            WaitUntil(() => vm.Discussions.FirstOrDefault()?.Description == text, () => "The discussion is not in the group.");
            var discussion = vm.Discussions[0];
            Assert.Same(discussion, vm.Items[0]);
            Assert.Equal(2, discussion.PhotoGalleryCount);
            // CanDelete holds because the signed-in user wrote the discussion.
            Assert.True(discussion.CanDelete);
        }

        /// <summary>
        /// Page 1 of size 100, with null or empty values for the rest, so test reads get a whole
        /// list in one page.
        /// </summary>
        static Api.ListQuery AllOnOnePage() => new Api.ListQuery(1, 100, null, new System.Collections.Generic.List<int>(), null, null, new System.Collections.Generic.List<int>());

        // A discussion of the demo user's in group 1, with comments (oldest first) by another member; returns its id.
        int DiscussionWithComments(int comments) => OnServer(s =>
        {
            var demo = new Api.Caller(s.CheckPassword("demo@example.org", "Demo#2024"), "");
            var maria = new Api.Caller(s.CheckPassword("maria@example.org", "Maria#2024"), "");
            // The new discussion's id is read from its serialised result.
            var id = System.Text.Json.JsonSerializer.SerializeToElement(
                s.CreateDiscussion(demo, 1, new System.Text.Json.Nodes.JsonObject { ["Message"] = "Carpool to the food bank?" })).GetProperty("Id").GetInt32();
            // Comments are created in order from 1 to n, so the newest is Comment n.
            for (var i = 1; i <= comments; i++)
                s.AddComment(maria, "discussion", id, "Comment " + i);
            return id;
        });

        // A discussion: like, comment, reply to a comment, show replies, paging.
        [Fact]
        public void ADiscussion()
        {
            var id = DiscussionWithComments(11);
            SignIn();
            var group = OpenGroup(1);
            var groupVm = (GroupDetailsPageViewModel)group.BindingContext;
            // The command runs on the main thread with the discussion's id rather than through a
            // card tap.
            Instrumentation.RunOnMainSync(() => groupVm.NavigateToDiscussionDetailsCommand.Execute(id));
            var page = WaitForTopPage<DiscussionDetails>();
            var vm = (DiscussionDetailsViewModel)page.BindingContext;
            // Comments load newest first, ten to a page, so Comment 11 is on top and Comment 1
            // waits for page 2.
            WaitUntil(() => vm.Comments?.Count == 10 && !vm.ShowLoader, () => "The comments did not load.");
            Assert.Equal("Comment 11", vm.Comments[0].Message);

            // Paging: the end of the comments brings the oldest.
            Instrumentation.RunOnMainSync(() => Descendants(page).OfType<CollectionView>().Single().SendRemainingItemsThresholdReached());
            WaitUntil(() => vm.Comments.Count == 11);
            Assert.Equal("Comment 1", vm.Comments[10].Message);

            // Like, on the discussion's card (the comments' header).
            Tap((Element)Descendants(page).OfType<CollectionView>().Single().Header, vm.LikeDiscussionCommand);
            WaitUntil(() => vm.Discussion.Liked);
            Assert.Equal(1, vm.Discussion.Stats.Likes);

            // Comment; an empty one is not sent.
            var editor = Descendants(page).OfType<Editor>().First(e => e.IsVisible);
            // Saving with an empty editor must add nothing. The count waited for next is 12, one
            // more than the eleven.
            Tap(page, vm.SaveCommentCommand);
            Instrumentation.RunOnMainSync(() => editor.Text = "I have two seats.");
            Tap(page, vm.SaveCommentCommand);
            WaitUntil(() => vm.Comments.Count == 12);
            Assert.Equal("I have two seats.", vm.Comments[0].Message);
            Assert.Equal("", vm.NewComment);

            // Reply to a comment: it shows under the comment, with its replies open; the replies toggle.
            var parent = vm.Comments[1];
            Instrumentation.RunOnMainSync(() => vm.ReplyCommand.Execute(parent.Id));
            Assert.True(vm.IsReplyOn);
            Assert.Same(parent, vm.ParentComment);
            Instrumentation.RunOnMainSync(() => editor.Text = "Thanks!");
            Tap(page, vm.SaveCommentCommand);
            WaitUntil(() => parent.Replies.Count == 1);
            Assert.True(parent.ShowReplies && parent.HasReplies);
            // ShowRepliesCommand toggles, so this run closes the replies that the reply opened.
            Instrumentation.RunOnMainSync(() => vm.ShowRepliesCommand.Execute(parent.Id));
            Assert.False(parent.ShowReplies);

            // At the backend: the like, the comment and the reply under its parent.
            var onServer = OnServer(s => System.Text.Json.JsonSerializer.SerializeToElement(s.DiscussionComments(1, id, AllOnOnePage())));
            var top = onServer.GetProperty("Results")[0];
            Assert.Equal("I have two seats.", top.GetProperty("Message").GetString());
            var replied = onServer.GetProperty("Results").EnumerateArray().Single(c => c.GetProperty("Id").GetInt32() == parent.Id);
            Assert.Equal("Thanks!", replied.GetProperty("CommentReplies")[0].GetProperty("Message").GetString());
            Assert.True(OnServerAsDemo((s, c) => s.DiscussionDetails(c, 1, id)).GetProperty("Liked").GetBoolean());

            // Back in the group, the card counts the like and the two comments.
            Tap(page, vm.GoBackCommand);
            WaitForTopPage<GroupDetailsPage>();
            var card = groupVm.Discussions.Single(d => d.Id == id);
            Assert.True(card.Liked);
            Assert.Equal(1, card.Stats.Likes);
            // Thirteen comments are the eleven made earlier plus the new comment and the reply, so
            // the card's count includes replies.
            Assert.Equal(13, card.Stats.Comments);
        }

        // Mute a group and a discussion; delete my discussion.
        [Fact]
        public void MuteAndDelete()
        {
            var email = SignInAsNewUser();
            // The new user joins group 4 and creates the discussion in the Store before the group
            // opens, so it is there on the first load.
            var id = OnServer(s =>
            {
                var me = new Api.Caller(s.CheckPassword(email, NewUserPassword), "");
                s.JoinGroup(me, 4);
                return System.Text.Json.JsonSerializer.SerializeToElement(
                    s.CreateDiscussion(me, 4, new System.Text.Json.Nodes.JsonObject { ["Message"] = "Tree planting on Saturday" })).GetProperty("Id").GetInt32();
            });
            // Each read signs the new user in again and serialises the result, so properties can
            // be read by name.
            System.Text.Json.JsonElement Mine(System.Func<Api.Store, Api.Caller, object> read) =>
                OnServer(s => System.Text.Json.JsonSerializer.SerializeToElement(read(s, new Api.Caller(s.CheckPassword(email, NewUserPassword), ""))));
            var page = OpenGroup(4);
            var vm = (GroupDetailsPageViewModel)page.BindingContext;
            var toasts = new System.Collections.Generic.List<string>();
            Resolve<Prism.Events.IEventAggregator>().GetEvent<Events.ShowToastEvent>().Subscribe(t => toasts.Add(t.Description));

            // The group's options (top right): notifications off.
            Assert.True(vm.Group.NotificationsEnabled);
            Tap(page, vm.OptionsCommand);
            var options = WaitForTopPage<OptionsPopup>();
            var optionsVm = (OptionsPopupViewModel)options.BindingContext;
            // The group's options open with notifications on and no delete. After the toggle,
            // notifications are off both on the page and in the Store.
            Assert.True(optionsVm.NotificationEnabled && !optionsVm.DeleteEnabled);
            Tap(options, optionsVm.ToggleNotificationsCommand);
            WaitForTopPage<GroupDetailsPage>();
            Assert.False(vm.Group.NotificationsEnabled);
            Assert.False(Mine((s, c) => s.GroupDetails(c, 4)).GetProperty("NotificationsEnabled").GetBoolean());

            // My discussion's options: notifications off, then delete (confirmed).
            var discussion = vm.Discussions.Single(d => d.Id == id);
            // OptionsCommand with the discussion's id opens that discussion's options, where
            // delete is enabled because the user wrote it.
            Instrumentation.RunOnMainSync(() => vm.OptionsCommand.Execute(id));
            options = WaitForTopPage<OptionsPopup>();
            optionsVm = (OptionsPopupViewModel)options.BindingContext;
            Assert.True(optionsVm.NotificationEnabled && optionsVm.DeleteEnabled);
            Tap(options, optionsVm.ToggleNotificationsCommand);
            WaitForTopPage<GroupDetailsPage>();
            Assert.True(discussion.NotificationsDisabled);
            Assert.True(Mine((s, c) => s.DiscussionDetails(c, 4, id)).GetProperty("NotificationsDisabled").GetBoolean());

            Instrumentation.RunOnMainSync(() => vm.OptionsCommand.Execute(id));
            options = WaitForTopPage<OptionsPopup>();
            // Delete asks for confirmation in an UncompleteChallengePopupPage, and the discussion
            // goes only after Confirm.
            Tap(options, ((OptionsPopupViewModel)options.BindingContext).DeleteStoryCommand);
            var confirm = WaitForTopPage<UncompleteChallengePopupPage>();
            Tap(confirm, ((UncompleteChallengePopupPageViewModel)confirm.BindingContext).ConfirmCommand);
            WaitForTopPage<GroupDetailsPage>();
            // The removed object must leave both Discussions and the shown Items.
            WaitUntil(() => !vm.Discussions.Contains(discussion) && !vm.Items.Contains(discussion));
            Assert.Contains("Discussion deleted!", toasts);
            // The Store's full list for group 4 must no longer hold the id.
            Assert.DoesNotContain(Mine((s, c) => s.GroupDiscussions(c, 4, AllOnOnePage())).GetProperty("Results").EnumerateArray(), d => d.GetProperty("Id").GetInt32() == id);
        }
    }
}
