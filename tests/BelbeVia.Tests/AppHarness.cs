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
using BelbeVia.Events;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.BottomSheet;
using Prism;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using Instrumentation = Android.App.Instrumentation;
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
    public abstract class AppTestBase : IDisposable
    {
        protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        protected readonly ApiServerFixture _fixture;
        readonly string _dataDir = Path.Combine(Path.GetTempPath(), "belbevia-start-" + Guid.NewGuid().ToString("N"));
        readonly IPlatformServices _platformServices = Device.PlatformServices;

        protected AppTestBase(ApiServerFixture fixture)
        {
            _fixture = fixture;
            Environment.SetEnvironmentVariable("BELBEVIA_DATA_DIR", _dataDir);
            Environment.SetEnvironmentVariable("BELBEVIA_API_ADDRESS", fixture.Api.BaseAddress);
            Environment.SetEnvironmentVariable("BELBEVIA_PROD_API_ADDRESS", fixture.Api.BaseAddress);
            Environment.SetEnvironmentVariable("BELBEVIA_WEB_ADDRESS", fixture.Api.BaseAddress + "web/");
            Environment.SetEnvironmentVariable("BELBEVIA_PROD_WEB_ADDRESS", fixture.Api.BaseAddress + "web/");
            Environment.SetEnvironmentVariable("BELBEVIA_STREAM_ADDRESS", fixture.Api.BaseAddress + "stream");
        }

        public virtual void Dispose()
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

        protected static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));

        // ---------------------------------------------------------------- helpers

        protected static MainActivity Launch(Intent intent = null) =>
            Instrumentation.StartActivity<MainActivity>(intent ?? new Intent("android.intent.action.MAIN"));

        // Signs in at the backend as the seeded demo user and stores the token as the app does, past onboarding.
        protected void SignIn()
        {
            using (var http = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, _fixture.Api.BaseAddress + "token")
                {
                    Content = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["grant_type"] = "password", ["Username"] = "demo@example.org", ["Password"] = "Demo#2024",
                    }),
                };
                request.Headers.Add("Community", "test");
                var response = http.SendAsync(request).Result;
                response.EnsureSuccessStatusCode();
                SecureStorage.SetAsync("cm_token", response.Content.ReadAsStringAsync().Result).Wait();
            }
            SecureStorage.SetAsync("onboarding", "yes").Wait();
        }

        protected static T Resolve<T>() => PrismApplicationBase.Current.Container.Resolve<T>();

        protected static T WaitForTopPage<T>() where T : Page
        {
            Page page = null;
            WaitUntil(() => (page = ShownPages().FirstOrDefault()) is T, () => typeof(T).Name + " is not on top; " + Describe(ShownPages()));
            return (T)page;
        }

        // A page may open a help popup over itself: the page is shown if it is among the shown pages.
        protected static Page WaitForShownPage(Func<Page, bool> shows, string what)
        {
            Page page = null;
            WaitUntil(() => (page = ShownPages().FirstOrDefault(shows)) != null, () => what + " is not shown; " + Describe(ShownPages()));
            return page;
        }

        protected static string Describe(List<Page> shown) => "shown: " + string.Join(" < ", shown.Select(p => p.GetType().Name));

        // Polls on the main thread, between idle points, until the condition holds; main-thread exceptions fail the test.
        protected static void WaitUntil(Func<bool> condition, Func<string> failure = null)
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

        // The pages shown, top first: the popups, then the page under them (the last modal page or the main page,
        // down through each container's current page) and the containers it is in.
        protected static List<Page> ShownPages()
        {
            var shown = PopupNavigation.Instance.PopupStack.Reverse().Cast<Page>().ToList();
            var main = Application.Current?.MainPage;
            var chain = new List<Page>();
            for (var page = main?.Navigation.ModalStack.LastOrDefault() ?? main; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Insert(0, page);
            shown.AddRange(chain);
            return shown;
        }

        // Taps, as a user would, the element under root whose Button or tap gesture runs the command (with that
        // parameter, when one is given); a disabled button does nothing.
        protected static void Tap(Element root, System.Windows.Input.ICommand command, object parameter = null)
        {
            Instrumentation.RunOnMainSync(() =>
            {
                foreach (var view in Within(root).OfType<View>())
                {
                    if (view is Xamarin.Forms.Button button && button.Command == command && (parameter == null || Equals(button.CommandParameter, parameter)))
                    {
                        ((IButtonController)button).SendClicked();
                        return;
                    }
                    if (view is ImageButton imageButton && imageButton.Command == command)
                    {
                        ((IButtonController)imageButton).SendClicked();
                        return;
                    }
                    var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>()
                        .FirstOrDefault(t => t.Command == command && (parameter == null || Equals(t.CommandParameter, parameter)));
                    if (tap != null)
                    {
                        tap.SendTapped(view);
                        return;
                    }
                }
                throw new InvalidOperationException("Nothing on " + root.GetType().Name + " runs that command.");
            });
        }

        // The element and all under it, with a ListView's header and footer.
        static IEnumerable<Element> Within(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren
                .Concat(element is Xamarin.Forms.ListView list ? new[] { list.HeaderElement, list.FooterElement }.Where(e => e != null) : Enumerable.Empty<Element>())
                .SelectMany(Within));

        // Types into the entry with this placeholder (a CmEntry's inner entry too) as the keyboard does: focus, text, focus gone.
        protected static void EnterText(Element root, string placeholder, string text)
        {
            Instrumentation.RunOnMainSync(() =>
            {
                var entry = Within(root).OfType<Entry>().First(e => e.Placeholder == placeholder);
                entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                entry.Text = text;
                entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            });
        }

        // Makes a fresh account at the backend (for a test that changes or deletes it) and stores its token as the
        // app does, past onboarding; returns its email (the password is NewUserPassword).
        protected const string NewUserPassword = "Start#2024";

        protected string SignInAsNewUser()
        {
            // A TLD of 2-3 letters: the app's email rule (EmailValidation) takes no longer one.
            var email = "u" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@belbevia.org";
            using (var http = new HttpClient())
            {
                var body = System.Text.Json.JsonSerializer.Serialize(new { Email = email, Password = NewUserPassword, FirstName = "New", LastName = "User" });
                var request = new HttpRequestMessage(HttpMethod.Post, _fixture.Api.BaseAddress + "v1/accounts")
                {
                    Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json"),
                };
                request.Headers.Add("Community", "test");
                var response = http.SendAsync(request).Result;
                response.EnsureSuccessStatusCode();
                SecureStorage.SetAsync("cm_token", response.Content.ReadAsStringAsync().Result).Wait();
            }
            SecureStorage.SetAsync("onboarding", "yes").Wait();
            return email;
        }

        // Reads the backend's state between its requests.
        protected T OnServer<T>(Func<Store, T> read)
        {
            var store = (Store)_fixture.Api.App.Services.GetService(typeof(Store));
            store.Gate.Wait();
            try { return read(store); }
            finally { store.Gate.Release(); }
        }

        // The backend's answer to the seeded demo user (as the app would read it), as JSON.
        protected System.Text.Json.JsonElement OnServerAsDemo(Func<Store, Caller, object> read) =>
            OnServer(s => System.Text.Json.JsonSerializer.SerializeToElement(read(s, new Caller(s.CheckPassword("demo@example.org", "Demo#2024"), _fixture.Api.BaseAddress))));

        // Opens a row of the More tab's sheet as the user does (the bar's fifth item, then the row) and returns its page.
        protected static Page OpenFromMoreMenu(string title)
        {
            var tabs = (MainTabbedPage)Application.Current.MainPage;
            Instrumentation.RunOnMainSync(() => Find<BottomNavigationView>((AView)XPlatform.GetRenderer(tabs)).Single().Menu.PerformIdentifierAction(4, 0));
            Instrumentation.WaitForIdleSync();
            var sheet = (BottomSheetDialog)Instrumentation.ShowingDialogs.Single();
            var row = Find<TextView>(sheet.Window.DecorView).Single(t => t.Text == title).Parent;
            Instrumentation.RunOnMainSync(() => row.PerformClick());
            return WaitForShownPage(p => p == ((NavigationPage)tabs.Children[4]).CurrentPage && p.GetType().Name == title + "Page", title + "Page");
        }

        // Opens a tab as a tap on its bottom-bar item does and returns the tab's page (a first-open help may cover it).
        protected static T OpenTab<T>(int index) where T : Page
        {
            var tabs = (MainTabbedPage)Application.Current.MainPage;
            Instrumentation.RunOnMainSync(() => Find<BottomNavigationView>((AView)XPlatform.GetRenderer(tabs)).Single().Menu.PerformIdentifierAction(index, 0));
            return (T)WaitForShownPage(p => p is T, typeof(T).Name);
        }

        // A tab's first open shows its help popup; closes it as the user does (its close button).
        protected static void CloseHelp()
        {
            var help = WaitForTopPage<HelpPopup>();
            Tap(help, ((HelpPopupViewModel)help.BindingContext).GoBackCommand);
            WaitUntil(() => !(ShownPages()[0] is HelpPopup), () => "The help stays open.");
        }

        // Runs an async call of the app (a service, a view model's task) on the main thread and waits for its result.
        protected static T OnMain<T>(Func<System.Threading.Tasks.Task<T>> call)
        {
            System.Threading.Tasks.Task<T> task = null;
            Instrumentation.RunOnMainSync(() => task = call());
            WaitUntil(() => task.IsCompleted, () => "The call did not finish in time.");
            return task.GetAwaiter().GetResult();
        }

        // Taps, as a user would, the first view under root (a ListView's header too) that the test picks and that has a tap gesture.
        protected static void TapOn(Element root, Func<View, bool> which) =>
            Instrumentation.RunOnMainSync(() =>
            {
                var view = Within(root).OfType<View>().First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && which(v));
                view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
            });

        // The row a ListView shows for its item at index, realized as the platform list does when the row comes on screen.
        protected static View Row(Xamarin.Forms.ListView list, int index)
        {
            View row = null;
            Instrumentation.RunOnMainSync(() => row = ((ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[index]).View);
            return row;
        }

        // Scrolls a ListView to its end: its last row appears, as the platform list reports it.
        protected static void ScrollToEnd(Xamarin.Forms.ListView list) =>
            Instrumentation.RunOnMainSync(() =>
            {
                var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                ((IListViewController)list).SendCellAppearing(rows[rows.Count - 1]);
            });

        protected static IEnumerable<T> Find<T>(AView view) where T : AView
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
