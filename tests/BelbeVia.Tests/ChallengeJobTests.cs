/*
 * Drives the app on Android against a live API server, opening the challenges list from Home's
 * stats and checking what its view models show against what the server returns for the demo user.
 * Both tests start through OpenChallenges, which signs in, launches and dismisses the help popup
 * before anything reads the list's view model. Challenges, State, Is and Title read server JSON
 * through OnServerAsDemo, so each assertion compares the app's state with the server's.
 * TakeAChallenge changes challenge 8 on the server and clears its completed and accepted flags at
 * its end, so a later run starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows.Input;
using BelbeVia.Api;
using BelbeVia.Events;
using BelbeVia.Models.Infrastructure;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Prism.Events;
using Xamarin.Forms;
using Xunit;
using Instrumentation = Android.App.Instrumentation;

namespace BelbeVia.Tests
{
    /// <summary>The challenges list (reached from the Home tab's stats) and taking a challenge.</summary>
    [Collection("Android start")]
    public class ChallengeJobTests : AppTestBase
    {
        public ChallengeJobTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if the page is bound to a view model of another
        /// type.
        /// </summary>
        static T Vm<T>(Page page) => (T)page.BindingContext;

        // Home's "accepted" stat opens the challenges on My Challenges (its help popup first): each filter, then
        // Fresh with the newest on top and, scrolled, the rest of the server's, a search and its sort, as the server has them.
        [Fact]
        public void BrowseChallenges()
        {
            // More of my challenges than one page holds (personal ones, which only their owner sees).
            int Total(bool? mine = null) => OnServerAsDemo((s, me) => s.Challenges(me, new ListQuery(1, 10, null, new(), null, mine, new()))).GetProperty("Total").GetInt32();
            // Creates personal challenges until the server holds at least 11, one more than the
            // page size of 10 used by ListQuery. This forces a second page that only scrolling can
            // load.
            while (Total(mine: true) < 11)
                OnServerAsDemo((s, me) => s.CreateChallenge(me, new System.Text.Json.Nodes.JsonObject { ["Title"] = "Personal " + Guid.NewGuid().ToString("N") }));
            // The list opens on index 1, My Challenges, because the stat tapped in OpenChallenges
            // is the accepted one.
            var (page, vm) = OpenChallenges();
            Assert.Equal(1, vm.SelectedIndex);
            // Only the server's first page of 10 is read, which is all the view model holds before
            // scrolling.
            var mine = Challenges(null, null, mine: true).ToList();
            // Filter 1 comes last, so the list is left hiding completed and skipped challenges,
            // which the check after scrolling relies on.
            foreach (var (filter, shows) in new (int, Func<JsonElement, bool>)[]
                     {
                         (2, c => Is(c, "SkippedByUser")), (3, c => Is(c, "CompletedByUser")),
                         (1, c => !Is(c, "CompletedByUser") && !Is(c, "SkippedByUser")),
                     })
            {
                // Commands run on the main thread because they change bound collections.
                Instrumentation.RunOnMainSync(() => vm.FilterSelectedCommand.Execute(filter));
                Assert.Equal(mine.Where(shows).Select(Title), vm.ShownChallenges.Select(c => c.Title));
            }
            // Their second page, then Fresh and back: each of them shows once.
            ScrollToEnd(page.FindByName<ListView>("list"));
            // A count above 10 means the second page was appended to the first.
            WaitUntil(() => vm.MyChallenges.Count > 10, () => "Scrolling did not load my second page.");
            // Switching away to Fresh and back rebuilds ShownChallenges from MyChallenges.
            Tap(page, vm.ChangeSelectedIndexCommand, 0);
            Tap(page, vm.ChangeSelectedIndexCommand, 1);
            // The sequences are compared item by item, so a challenge repeated or dropped after
            // paging makes this fail.
            Assert.Equal(vm.MyChallenges.Where(c => !c.CompletedByUser && !c.SkippedByUser), vm.ShownChallenges);

            Tap(page, vm.ChangeSelectedIndexCommand, 0);
            // Single throws if Fresh has no AllChallengesView or more than one.
            var fresh = Descendants(page).OfType<AllChallengesView>().Single();
            var list = Descendants(fresh).OfType<ListView>().Single();
            var newest = Challenges("Newest", null).ToList();
            // The newest challenge is shown apart as TopChallenge, so the list holds the rest:
            // with 10 results, one on top and 9 rows.
            Assert.Equal(Title(newest[0]), vm.TopChallenge.Title);
            Assert.Equal(newest.Skip(1).Select(Title), Shown(list));
            ScrollToEnd(list);
            // The added one is TopChallenge, which ShownChallenges leaves out; Total() with no
            // ownership filter is the server's whole count.
            WaitUntil(() => vm.ShownChallenges.Count + 1 == Total(), () => "Scrolling did not load the rest.");

            Tap(page, vm.ToggleSearchCommand);
            EnterText(fresh, "Search content", "a");
            Tap(fresh, vm.SearchChallengesCommand);
            // The search reloads asynchronously, so results are read only once IsBusy is false.
            WaitUntil(() => !vm.IsBusy);
            Assert.Equal(Challenges("Newest", "a").Select(Title), Shown(list));

            Tap(fresh, vm.SetOrderingCommand);
            var ordering = WaitForTopPage<SelectOrderingPopup>();
            Tap(ordering, Vm<SelectOrderingPopupViewModel>(ordering).SelectOrderingCommand, "Alphabetical");
            // The popup must close before the list reloads in the new order. The reload is
            // asynchronous, so the check below polls instead of asserting once.
            WaitForTopPage<ChallengesPage>();
            var sorted = Challenges("Alphabetical", "a").Select(Title).ToList();
            WaitUntil(() => Shown(list).SequenceEqual(sorted), () => "The search is not sorted.");
        }

        // A related story's card opens the story; on a challenge nobody else takes: accept and undo it (the toast's
        // Undo), skip and undo it (and by Begin), complete it (on to more challenges), mark it incomplete (confirmed),
        // complete it again (on to a story); the server holds each state.
        [Fact]
        public void TakeAChallenge()
        {
            var (_, listVm) = OpenChallenges();
            // The argument is passed as the challenge to open; the 8 used below is checked against
            // Challenge.Id.
            Instrumentation.RunOnMainSync(() => listVm.NavigateToChallengeDetailsCommand.Execute(1));
            var page = WaitForTopPage<ChallengeDetailsPage>();
            var vm = Vm<ChallengeDetailsPageViewModel>(page);
            WaitUntil(() => vm.HasRelatedStories, () => "No related stories.");
            // The card the platform makes when the story comes on screen.
            View card = null;
            Instrumentation.RunOnMainSync(() =>
            {
                // List rows are not drawn in this setup, so a card is built from the ItemTemplate
                // and bound to the first related story. View creation runs on the main thread.
                card = (View)Descendants(page).OfType<CollectionView>().Single(c => c.ItemsSource == vm.RelatedStories).ItemTemplate.CreateContent();
                card.BindingContext = vm.RelatedStories[0];
            });
            // The predicate accepts any view, so the tap goes to the card as a whole.
            TapOn(card, v => true);
            var story = Vm<StoryDetailsPageViewModel>(WaitForTopPage<StoryDetailsPage>());
            WaitUntil(() => story.Story?.Id == vm.RelatedStories[0].Id, () => "The story did not open.");
            Tap(WaitForTopPage<StoryDetailsPage>(), story.GoBackCommand);
            Tap(WaitForTopPage<ChallengeDetailsPage>(), vm.GoBackCommand);
            WaitForTopPage<ChallengesPage>();

            Instrumentation.RunOnMainSync(() => listVm.NavigateToChallengeDetailsCommand.Execute(8));
            page = WaitForTopPage<ChallengeDetailsPage>();
            vm = Vm<ChallengeDetailsPageViewModel>(page);
            // Waiting for the loader to go off keeps the first tap from landing while the details
            // still load.
            WaitUntil(() => vm.Challenge?.Id == 8 && !vm.ShowLoader, () => "The challenge did not load.");
            var toasts = new List<ToastEventModel>();
            // Each ShowToastEvent payload is collected, so Undo can match the newest toast by its
            // title.
            Resolve<IEventAggregator>().GetEvent<ShowToastEvent>().Subscribe(toasts.Add);

            // Taps the command, then polls the server until the flag has the expected value and
            // the view model is idle.
            void Step(ICommand command, string flag, bool state)
            {
                Tap(page, command);
                WaitUntil(() => State(flag) == state && !vm.IsBusy && !vm.ShowLoading, () => $"{flag} is not {state} on the server.");
            }
            // The toast slides in on the page; a tap on its Undo link takes the step back.
            void Undo(string flag)
            {
                Frame toast = null;
                // The toast's Frame is found by a Label that carries the newest toast's title. The
                // wait also needs TranslationY to reach 8, so the tap does not land while the
                // toast is still moving.
                WaitUntil(() => toasts.Count > 0 && (toast = Descendants(page).OfType<Frame>().FirstOrDefault(f => Descendants(f).OfType<Label>().Any(l => l.Text == toasts[^1].Title))) != null
                                && toast.TranslationY == 8, () => "The toast is not on the page.");
                TapOn(toast, v => v is Label { Text: "Undo" });
                WaitUntil(() => !State(flag), () => flag + " was not undone on the server.");
            }

            Step(vm.BeginChallengeCommand, "AcceptedByUser", true);
            // Single also proves that accepting raised exactly one toast.
            Assert.Equal("Undo", toasts.Single().RightButtonText);
            Undo("AcceptedByUser");
            Step(vm.SkipChallengeCommand, "SkippedByUser", true);
            Undo("SkippedByUser");
            // Begin on a skipped challenge only takes the skip back.
            Step(vm.SkipChallengeCommand, "SkippedByUser", true);
            // Begin on a skipped challenge clears the skip, and the next line checks that it does
            // not accept the challenge as well.
            Step(vm.BeginChallengeCommand, "SkippedByUser", false);
            Assert.False(State("AcceptedByUser"));

            Step(vm.CompleteChallengeCommand, "CompletedByUser", true);
            // Completing opens a popup; taking another challenge leads back to the list.
            var done = WaitForTopPage<CompleteChallengePopupPage>();
            Tap(done, Vm<CompleteChallengePopupPageViewModel>(done).TakeAnotherChallengeCommand);
            WaitForTopPage<ChallengesPage>();

            Instrumentation.RunOnMainSync(() => listVm.NavigateToChallengeDetailsCommand.Execute(8));
            page = WaitForTopPage<ChallengeDetailsPage>();
            vm = Vm<ChallengeDetailsPageViewModel>(page);
            // On reopening, the loaded details must already show the challenge as completed.
            WaitUntil(() => vm.Challenge?.CompletedByUser == true && !vm.ShowLoader);
            Tap(page, vm.UndoCompleteChallengeCommand);
            // Undoing a completion first asks for confirmation in a popup.
            var confirm = WaitForTopPage<UncompleteChallengePopupPage>();
            Tap(confirm, Vm<UncompleteChallengePopupPageViewModel>(confirm).ConfirmCommand);
            WaitUntil(() => !State("CompletedByUser"), () => "The challenge is still completed on the server.");

            Step(vm.CompleteChallengeCommand, "CompletedByUser", true);
            done = WaitForTopPage<CompleteChallengePopupPage>();
            Tap(done, Vm<CompleteChallengePopupPageViewModel>(done).ShareStoryCommand);
            var choice = WaitForTopPage<SelectionPopup>();
            // Option 1 of the share choice opens AddStoryPage bound to challenge 8.
            Tap(choice, Vm<SelectionPopupViewModel>(choice).OptionSelectedCommand, 1);
            Assert.Equal(8, Vm<AddStoryPageViewModel>(WaitForTopPage<AddStoryPage>()).Challenge.Id);

            // Back to the start for the next run against this server.
            OnServerAsDemo((s, me) => { s.SetChallengeState(me, 8, "complete", false); s.SetChallengeState(me, 8, "accept", false); return 0; });
        }

        // ---------------------------------------------------------------- helpers

        // Signs in, starts the app and taps the Home tab's "accepted" stat, past the first-open help popup.
        (ChallengesPage, ChallengesPageViewModel) OpenChallenges()
        {
            // SignIn runs before Launch.
            SignIn();
            Launch();
            var home = WaitForTopPage<HomePage>();
            var homeVm = Vm<HomePageViewModel>(home);
            // The stats must be visible before their command is tapped.
            WaitUntil(() => !homeVm.HideUserStats, () => "Home shows no stats.");
            Tap(home, homeVm.NavigateToMyChallenges, false);
            // The help popup comes before the list, and its title shows which help was opened.
            var help = WaitForTopPage<HelpPopup>();
            Assert.Equal("What are Challenges?", Vm<HelpPopupViewModel>(help).Title);
            Tap(help, Vm<HelpPopupViewModel>(help).GoBackCommand);
            var page = WaitForTopPage<ChallengesPage>();
            var vm = Vm<ChallengesPageViewModel>(page);
            // Both lists and the loader are awaited, because the tests read MyChallenges and
            // TopChallenge at once.
            WaitUntil(() => vm.MyChallenges != null && vm.TopChallenge != null && !vm.ShowLoader, () => "The challenges did not load.");
            return (page, vm);
        }

        /// <summary>
        /// Reads the server's first page of 10 with that sort and keyword. Null arguments send no
        /// sort, keyword or ownership filter.
        /// </summary>
        IEnumerable<JsonElement> Challenges(string sort, string keyword, bool? mine = null) =>
            OnServerAsDemo((s, me) => s.Challenges(me, new ListQuery(1, 10, sort, new(), keyword, mine, new()))).GetProperty("Results").EnumerateArray();

        /// <summary>
        /// Reads a flag from the server's current details of challenge 8, the challenge
        /// TakeAChallenge works on.
        /// </summary>
        bool State(string flag) => OnServerAsDemo((s, me) => s.ChallengeDetails(me, 8)).GetProperty(flag).GetBoolean();

        /// <summary>
        /// Throws if the list's ItemsSource does not hold UI challenge models.
        /// </summary>
        static IEnumerable<string> Shown(ListView list) => ((IEnumerable<Models.Ui.Challenge>)list.ItemsSource).Select(c => c.Title);

        /// <summary>
        /// GetProperty throws if the flag is missing, and GetBoolean throws if the flag is not a
        /// boolean.
        /// </summary>
        static bool Is(JsonElement challenge, string flag) => challenge.GetProperty(flag).GetBoolean();

        static string Title(JsonElement challenge) => challenge.GetProperty("Title").GetString();
    }
}
