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
using BelbeVia.Events;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.BottomSheet;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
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
