/*
 * Opens screens through the app's Prism navigation service and checks that each shows server data
 * in its bound labels, or that a form's entries reach its view model. The theory takes its cases
 * from Screens: a route, an optional id parameter set to 1, the page or partial view type to
 * search, and a function that reads the expected text from the server's store. Open records the
 * shown pages, navigates on the main thread and returns the newly shown page, and Bound walks the
 * element tree including ListView headers, footers and cells, so data inside list rows is found
 * too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using BelbeVia.Api;
using BelbeVia.Partials;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Prism.Navigation;
using Xamarin.Forms;
using Xunit;
using Instrumentation = Android.App.Instrumentation;

namespace BelbeVia.Tests
{
    /// <summary>
    /// Each screen opened by its route with its parameters shows what the server holds, through its view
    /// model, in its layout's bound elements.
    /// </summary>
    [Collection("Android start")]
    public class ScreenTests : AppTestBase
    {
        public ScreenTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// DTOs are turned into JSON elements so each case can read a field by name whatever its
        /// type.
        /// </summary>
        static JsonElement J(object dto) => JsonSerializer.SerializeToElement(dto);
        static string Field(object dto, string name) => J(dto).GetProperty(name).GetString();
        /// <summary>
        /// Takes the named field of the first item in a list reply's Results.
        /// </summary>
        static string First(object list, string name) => J(list).GetProperty("Results")[0].GetProperty(name).GetString();
        /// <summary>
        /// Page 1, newest first, with empty filters; mine stays null unless a case asks for the
        /// user's own items.
        /// </summary>
        static ListQuery Q(int pageSize = 10, bool? mine = null) => new ListQuery(1, pageSize, "Newest", new List<int>(), null, mine, new List<int>());

        /// <summary>
        /// Home's case asks for a page of one content item, so the expected title is the newest.
        /// </summary>
        public static IEnumerable<object[]> Screens() => new[]
        {
            // The route, its parameter (set to 1), the page (or the part of it) that shows, and the server's value it shows.
            Screen("/MainTabbedPage", null, typeof(HomePage), (s, me) => First(s.Contents(me, Q(1)), "Title")),
            Screen("ContentDetailsPage", "ContentId", typeof(ContentDetailsPage), (s, me) => Field(s.ContentDetails(me, 1), "Title")),
            Screen("StoryDetailsPage", "StoryId", typeof(StoryDetailsPage), (s, me) => Field(s.StoryDetails(me, 1), "Title")),
            Screen("EventDetailsPage", "EventId", typeof(EventDetailsPage), (s, me) => Field(s.EventDetails(me, 1), "Title")),
            Screen("GroupDetailsPage", "GroupId", typeof(GroupDetailsPage), (s, me) => Field(s.GroupDetails(me, 1), "Name")),
            Screen("OrganizationDetailsPage", "OrganizationId", typeof(OrganizationContact), (s, me) => Field(s.OrganizationDetails(me, 1), "ContactPhone")),
            Screen("OrganizationsPage", null, typeof(OrganizationsPage), (s, me) => First(s.Organizations(me, Q()), "Name")),
            Screen("GroupsPage", null, typeof(GroupsPage), (s, me) => First(s.Groups(me, Q()), "Name")),
            // My Challenges, Doing Now: the user's challenges neither completed nor skipped.
            Screen("ChallengesPage", "ChallengeTab", typeof(ChallengesPage), (s, me) => J(s.Challenges(me, Q(mine: true))).GetProperty("Results").EnumerateArray()
                .First(c => !c.GetProperty("CompletedByUser").GetBoolean() && !c.GetProperty("SkippedByUser").GetBoolean()).GetProperty("Title").GetString()),
        };

        /// <summary>
        /// Packs a case into the object array xUnit passes to the theory's parameters.
        /// </summary>
        static object[] Screen(string route, string parameter, Type shows, Func<Store, Caller, string> serverValue) =>
            new object[] { route, parameter, shows, serverValue };

        [Theory]
        [MemberData(nameof(Screens))]
        public void ScreenShowsWhatTheServerHolds(string route, string parameter, Type shows, Func<Store, Caller, string> serverValue)
        {
            SignIn();
            Launch();
            WaitForTopPage<HomePage>();
            // The expected string is read from the server before the screen opens.
            var expected = OnServerAsDemo((s, me) => serverValue(s, me)).GetString();

            // When shows is a partial view such as OrganizationContact, no page type is passed and
            // Open takes the top new page.
            var page = Open(route, parameter == null ? new NavigationParameters() : new NavigationParameters { { parameter, 1 } }, typeof(Page).IsAssignableFrom(shows) ? shows : null);

            Element part = null;
            // The part is the page itself when it is of the shown type, otherwise the first bound
            // element of that type; the wait needs a label whose full text equals the server
            // value.
            WaitUntil(() => (part = shows.IsInstanceOfType(page) ? page : Bound(page).FirstOrDefault(shows.IsInstanceOfType)) != null
                            && Bound(part).OfType<Label>().Any(l => TextOf(l) == expected),
                () => $"{shows.Name} shows no \"{expected}\"; its labels: " + (part == null ? "none" : string.Join(" | ", Bound(part).OfType<Label>().Select(TextOf))));
        }

        [Fact]
        public void SetUpAccountStepTakesWhatIsTypedAndRefusesABadEmail()
        {
            // No sign-in here: the app starts at onboarding, and the account flow opens from
            // there.
            Launch();
            WaitForTopPage<OnboardingFlowPage>();
            var page = Open("CreateAccountFlowPage", new NavigationParameters(), typeof(CreateAccountFlowPage));
            var vm = (CreateAccountFlowPageViewModel)page.BindingContext;
            SetUpAccountPage step = null;
            // The step is looked up on the main thread since it walks the live element tree.
            Instrumentation.RunOnMainSync(() => step = Bound(page).OfType<SetUpAccountPage>().Single());
            var userGroups = OnServer(s => J(s.Tags())).EnumerateArray().Where(g => g.GetProperty("ForUserProfile").GetBoolean()).Select(g => g.GetProperty("Name").GetString());
            // The interest groups must match the server's tags marked for user profiles, in the
            // same order.
            WaitUntil(() => vm.InterestGroups?.Select(g => g.Name).SequenceEqual(userGroups) == true, () => "The interest groups did not load.");

            EnterText(step, "First Name", "Ada");
            EnterText(step, "Last Name", "Lovelace");
            EnterText(step, "Email", "ada@");
            EnterText(step, "Password", "Engine#1843");
            // The typed texts reach the Validatable fields even while the email is invalid.
            Assert.Equal(new[] { "Ada", "Lovelace", "ada@" }, new[] { vm.FirstName.Value, vm.LastName.Value, vm.Email.Value });
            Instrumentation.RunOnMainSync(() => Assert.Contains(Bound(step).OfType<Label>(), l => l.Text == "Enter a valid email address"));
            // NEXT (a CmPrimaryButton) shows itself disabled while its command can't run; the fields' text changes recheck it.
            View next = null;
            // The button is the Content of the Frame whose tap gesture runs NextCommand.
            Instrumentation.RunOnMainSync(() => next = Bound(page).OfType<Frame>().Single(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.Command == vm.NextCommand)).Content);
            Assert.False(next.IsEnabled);

            EnterText(step, "Email", "ada@example.org");
            Assert.True(next.IsEnabled);
            Tap(page, vm.NextCommand);
            // With every field valid, Next advances AccountCreationStep to 1.
            WaitUntil(() => vm.AccountCreationStep == 1, () => "Next did not move to the photo step.");
        }

        [Fact]
        public void CreateNewChallengeHoldsTheUsersNameAndWhatIsTyped()
        {
            SignIn();
            Launch();
            WaitForTopPage<HomePage>();
            var profile = OnServerAsDemo((s, me) => s.Profile(me));

            var page = Open("CreateNewChallengePage", new NavigationParameters(), typeof(CreateNewChallengePage));
            var vm = (CreateNewChallengePageViewModel)page.BindingContext;

            // The layout shows no server value: the server's profile reaches the view model only.
            WaitUntil(() => vm.DisplayName == profile.GetProperty("FirstName").GetString() + " " + profile.GetProperty("LastName").GetString());
            // The entry is found by its placeholder text.
            EnterText(page, "Type your Title Here", "Walk to work");
            Assert.Equal("Walk to work", vm.Title);
        }

        // Navigates as the code does, from the page shown, and returns the new page of that type (or the top new page).
        static Page Open(string route, INavigationParameters parameters, Type pageType)
        {
            List<Page> before = null;
            Instrumentation.RunOnMainSync(() => before = ShownPages());
            INavigationResult result = null;
            // NavigateAsync is awaited inside the main-thread action, so RunOnMainSync may return
            // before result is set; the wait below covers that.
            Instrumentation.RunOnMainSync(async () => result = await Resolve<INavigationService>().NavigateAsync(route, parameters));
            // Pages already shown before navigating are excluded, so only a page opened by this
            // call is taken.
            var page = WaitForShownPage(p => !before.Contains(p) && (pageType == null || p.GetType() == pageType), pageType?.Name ?? route);
            WaitUntil(() => result != null);
            // The navigation exception, if any, becomes the failure message.
            Assert.True(result.Success, result.Exception?.ToString());
            return page;
        }

        /// <summary>
        /// Labels built from spans have their span texts joined; others use Text.
        /// </summary>
        static string TextOf(Label label) => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        // The element and all under it, with what a ListView shows: its header, footer and a cell for each item.
        static IEnumerable<Element> Bound(Element element)
        {
            // Logical children cover most of the tree but not ListView rows, which are added
            // below.
            var children = ((IElementController)element).LogicalChildren.AsEnumerable();
            if (element is ListView list)
            {
                var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                // Header and footer are added only when set, and each templated cell is taken by
                // index.
                children = children.Concat(new[] { list.HeaderElement, list.FooterElement }.Where(e => e != null))
                    .Concat(Enumerable.Range(0, cells.Count).Select(i => (Element)cells[i]));
            }
            // Distinct keeps an element that appears twice among the children from being walked
            // twice; the walk is depth first, each element before its children.
            return new[] { element }.Concat(children.Distinct().SelectMany(Bound));
        }
    }
}
