/*
 * Drives the Organizations screens of the running app as a user would, reaching them from the More
 * menu after signing in, and checks each result against what the backend holds. One test walks
 * paging, membership and interest filters, search and ordering on the list view model; the other
 * opens one organization's details and exercises like, share, links, contact actions and the
 * contact form. Helpers read view model collections on the UI thread and ask the server directly
 * for like state, so assertions compare the UI with stored data.
 */
using System.Collections.Generic;
using System.Linq;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Xamarin.Forms;
using Xunit;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using Instrumentation = Android.App.Instrumentation;

namespace BelbeVia.Tests
{
    /// <summary>The Organizations jobs, from the More menu of the started app against the backend stand-in.</summary>
    [Collection("Android start")]
    public class OrganizationJobTests : AppTestBase
    {
        public OrganizationJobTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void FindOrganizations()
        {
            // OpenOrganizations signs in, launches, opens the page and hands back its view model
            // for the waits below.
            var page = OpenOrganizations(out var vm);
            var list = Descendants(page).OfType<ListView>().Single();

            // Newest first, ten a page; the end of the list brings the next page.
            WaitUntil(() => vm.Organizations?.Count == 10 && vm.FilterButtonShown);
            // Only the first six names are compared, in the newest-first order the server returns.
            Assert.Equal(new[] { "Smile Dental Missions", "Green Futures", "Neighbours United", "Open Books Foundation", "Clear Water Alliance", "Health Bridges" },
                Names(vm).Take(6));
            // Reaching the end of the ListView asks for the next page, so the count grows from ten
            // to twelve, all the server has.
            ScrollToEnd(list);
            WaitUntil(() => vm.Organizations.Count == 12, () => "page 2: " + string.Join(", ", Names(vm)));
            // The full unfiltered order is kept to build the expected list for the interest filter
            // further down.
            var all = Names(vm);

            // A membership filter, then reset, then an interest filter.
            Tap(page, vm.ToggleFiltersCommand);
            // The membership option is found by its binding context, not by its on-screen text.
            TapOn(page, v => v.BindingContext is Membership m && m.Name == "Member");
            Tap(page, vm.ApplyFiltersCommand);
            WaitForNames(vm, "Green Futures", "Open Books Foundation");
            // One applied filter gives the label "1 Filter(s)", and applying closes the filter
            // panel.
            Assert.Equal("1 Filter(s)", vm.FilterText);
            Assert.False(vm.FiltersShown);

            Tap(page, vm.ToggleFiltersCommand);
            Tap(page, vm.ResetFiltersCommand);
            // After reset the first page comes back with ten rows and the label returns to
            // "Filters".
            WaitUntil(() => !vm.IsBusy && vm.Organizations.Count == 10 && vm.FilterText == "Filters");

            Tap(page, vm.ToggleFiltersCommand);
            // Matching on CheckBox as well as the Interest taps the box for that interest, not
            // another view bound to it.
            TapOn(page, v => v is CheckBox && v.BindingContext is Interest i && i.Name == "Africa");
            Tap(page, vm.ApplyFiltersCommand);
            WaitForNames(vm, "Clear Water Alliance");

            // Interests that more than a page holds (all but Open Books Foundation): the next page keeps them.
            Tap(page, vm.ToggleFiltersCommand);
            foreach (var name in new[] { "Health", "Environment", "Community Service" })
                TapOn(page, v => v is CheckBox && v.BindingContext is Interest i && i.Name == name);
            Tap(page, vm.ApplyFiltersCommand);
            WaitUntil(() => !vm.IsBusy && vm.Organizations.Count == 10);
            ScrollToEnd(list);
            // If the second page dropped the filters, Open Books Foundation would appear; the
            // expected list is the unfiltered order minus that name.
            WaitForNames(vm, all.Where(n => n != "Open Books Foundation").ToArray());

            // Search, then sort the results.
            Tap(page, vm.ToggleSearchCommand);
            EnterText(page, "Search organizations", "missions");
            // SendCompleted raises the Entry's Completed event, as the keyboard's done key would,
            // which starts the search; it must run on the main thread.
            Instrumentation.RunOnMainSync(() => ((IEntryController)Descendants(page).OfType<Entry>().Single()).SendCompleted());
            WaitForNames(vm, "Smile Dental Missions", "Health Bridges");

            Tap(page, vm.SetOrderingCommand);
            var popup = WaitForTopPage<SelectOrderingPopup>();
            // The popup's command takes the ordering name as its parameter.
            Tap(popup, ((SelectOrderingPopupViewModel)popup.BindingContext).SelectOrderingCommand, "Alphabetical");
            // Alphabetical order reverses the two search hits.
            WaitForNames(vm, "Health Bridges", "Smile Dental Missions");
            Assert.Equal("Alphabetical", vm.CurrentOrdering);
        }

        [Fact]
        public void ViewLikeShareAndContactAnOrganization()
        {
            var list = OpenOrganizations(out var listVm);
            WaitUntil(() => !listVm.ShowLoader && listVm.Organizations?.Count == 10);
            // The row index is the name's position in the view model's collection, which the
            // ListView rows follow.
            Tap(Row(Descendants(list).OfType<ListView>().Single(), Names(listVm).IndexOf("Clear Water Alliance")), listVm.NavigateToOrganizationDetailsCommand);
            var page = WaitForTopPage<OrganizationDetailsPage>();
            var vm = (OrganizationDetailsPageViewModel)page.BindingContext;
            WaitUntil(() => vm.OrganizationDetails != null && !vm.ShowLoader);
            // Details open modally, so the page sits on the modal stack.
            Assert.Contains(page, Application.Current.MainPage.Navigation.ModalStack);
            Assert.Equal("Clear Water Alliance", vm.OrganizationDetails.Name);
            Assert.True(vm.OrganizationOverviewTabVisible);
            Assert.True(vm.GalleryTabButtonVisible);

            // Like and unlike, as the server keeps it.
            var liked = Liked(1);
            // Liked(1) is read from the server before and after each tap; organization 1 is this
            // one, as the message address "organization/1" below also shows.
            Tap(page, vm.LikeCommand);
            // Waiting for IsBusy to clear as well ensures the server call has finished before the
            // server is asked again.
            WaitUntil(() => vm.OrganizationDetails.Liked != liked && !vm.IsBusy);
            Assert.Equal(!liked, Liked(1));
            Tap(page, vm.LikeCommand);
            WaitUntil(() => vm.OrganizationDetails.Liked == liked && !vm.IsBusy);
            Assert.Equal(liked, Liked(1));

            // Share, a social link, the website, the phone and the email.
            Tap(page, vm.ShareCommand);
            // Sharing passes the organization's website as the Uri.
            Assert.Equal("https://clearwater.example", Xamarin.Essentials.Share.Opened.Last().Uri);
            Tap(page, vm.OpenSocialCommand, "https://facebook.com/clearwater");
            WaitUntil(() => Xamarin.Essentials.Browser.Opened.LastOrDefault() == "https://facebook.com/clearwater");
            Tap(page, vm.ContactTabSelectedCommand);
            Assert.True(vm.OrganizationContactTabVisible && !vm.OrganizationOverviewTabVisible);
            Tap(page, vm.OpenWebsiteCommand);
            WaitUntil(() => Xamarin.Essentials.Browser.Opened.LastOrDefault() == "https://clearwater.example");
            Tap(page, vm.CallPhoneNumberCommand);
            Assert.Equal("555-0102", Xamarin.Essentials.PhoneDialer.Opened.Last());
            Tap(page, vm.SendEmailCommand);
            WaitUntil(() => Xamarin.Essentials.Launcher.Opened.LastOrDefault() == "mailto:grace@clearwater.example");

            // The contact form: a bad email is refused with its message, the send stays off until every field holds.
            EnterText(page, "First Name", "Ana");
            EnterText(page, "Last Name", "Silva");
            EnterText(page, "Email", "ana@mail");
            // The email field reports its message as soon as the text is entered.
            Assert.Equal("Enter a valid email address", vm.Email.FirstError);
            var send = Descendants(page).OfType<Button>().Single(b => b.Command == vm.SendMessageCommand);
            // The send button is found by its bound command and stays disabled while any field
            // fails.
            Assert.False(send.IsEnabled);
            EnterText(page, "Email", "ana@mail.org");
            Assert.True(send.IsEnabled);
            // The message count before sending is the index at which the new message will land.
            var sent = OnServer(s => s.Messages.Count);
            Tap(page, vm.SendMessageCommand);
            // With the comment still empty the command marks the comment invalid and nothing is
            // sent.
            Assert.False(vm.IsCommentValid);
            Instrumentation.RunOnMainSync(() => Descendants(page).OfType<Editor>().Single(e => e.Placeholder == "Comment").Text = "Can we visit a well?");
            Tap(page, vm.SendMessageCommand);
            // A cleared Comment signals that the send finished.
            WaitUntil(() => vm.Comment == "" && !vm.IsBusy);
            // OnServer returns null unless exactly one message was added, which makes the
            // comparison fail; the body carries the four form fields as typed.
            Assert.Equal("{\"to\":\"organization/1\",\"body\":{\"firstname\":\"Ana\",\"lastName\":\"Silva\",\"email\":\"ana@mail.org\",\"comment\":\"Can we visit a well?\"}}",
                OnServer(s => s.Messages.Count == sent + 1 ? s.Messages[sent].ToJsonString() : null));
        }

        // ---------------------------------------------------------------- helpers

        Page OpenOrganizations(out OrganizationsPageViewModel vm)
        {
            SignIn();
            Launch();
            WaitForTopPage<HomePage>();
            var page = OpenFromMoreMenu("Organizations");
            vm = (OrganizationsPageViewModel)page.BindingContext;
            return page;
        }

        /// <summary>
        /// Reads the Liked flag of the organization's details as the demo user sees it on the
        /// server.
        /// </summary>
        bool Liked(int id) => OnServerAsDemo((s, me) => s.OrganizationDetails(me, id)).GetProperty("Liked").GetBoolean();

        // The list as shown once the page has done what it was asked.
        static void WaitForNames(OrganizationsPageViewModel vm, params string[] names) =>
            WaitUntil(() => !vm.IsBusy && Names(vm).SequenceEqual(names), () => "listed: " + string.Join(", ", Names(vm)));

        static List<string> Names(OrganizationsPageViewModel vm)
        {
            List<string> names = null;
            // The collection is read on the main thread; a null collection gives an empty list, so
            // SequenceEqual and Take never see null.
            Instrumentation.RunOnMainSync(() => names = vm.Organizations?.Select(o => o.Name).ToList() ?? new List<string>());
            return names;
        }
    }
}
