// Stand-in for Prism.Navigation.INavigationService and Prism.Forms' page navigation (with Prism.Plugin.Popups' popup stack).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Prism's INavigationService also has Uri overloads of NavigateAsync, which this stub lacks,
    /// and Prism.Forms gives GoBackToRootAsync as an extension method rather than a member.
    /// </summary>
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null);
    }

    // One per page (bound to it) or, unbound, for the application: relative navigation starts from the bound page,
    // else from the page on top.
    class PageNavigationService : INavigationService
    {
        readonly UnityContainerExtension _container;

        public PageNavigationService(UnityContainerExtension container, Page page = null)
        {
            _container = container;
            Page = page;
        }

        public Page Page { get; }

        // Navigation of the service's own under way; a page popped while none is was popped by the device's Back.
        static int busy;

        // As Prism does for the device's Back: the popped page and the one it reveals get their navigation calls.
        internal static void WireSystemGoBack(Application app) =>
            app.ModalPopped += (s, e) => SystemGoBack(e.Modal, ModalStack.LastOrDefault() ?? App.MainPage);

        static void SystemGoBack(Page removed, Page revealed)
        {
            if (busy > 0)
                return;
            var p = NavigationParameters.For(null, null, NavigationMode.Back);
            Invoke<INavigatedAware>(Chain(removed), x => x.OnNavigatedFrom(p));
            Invoke<INavigatedAware>(Chain(revealed), x => x.OnNavigatedTo(p));
            Invoke<IDestructible>(Subtree(removed), x => x.Destroy());
        }

        static Application App => Application.Current;
        static IReadOnlyList<Page> ModalStack => App?.MainPage?.Navigation.ModalStack ?? (IReadOnlyList<Page>)new Page[0];
        IReadOnlyList<PopupPage> Popups => _container.PopupNavigation ? PopupNavigation.Instance.PopupStack : new PopupPage[0];

        /// <summary>
        /// Unlike Prism.Forms, nothing here asks an IConfirmNavigation or IConfirmNavigationAsync
        /// page or view model whether it may be left, and IInitializeAsync is never called.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            busy++;
            try
            {
                var segments = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                // Unknown names fail before anything is taken off the screen.
                var unknown = segments.Select(s => s.Split('?')[0]).FirstOrDefault(n => n != ".." && !_container.Pages.ContainsKey(n));
                if (unknown != null)
                    throw new InvalidOperationException($"No page is registered for navigation with the name '{unknown}'.");
                var segmentParameters = segments.Select(s => NavigationParameters.For(parameters, Query(s), NavigationMode.New)).ToArray();
                var absolute = name.StartsWith("/");
                var previous = absolute ? TopPage() : Page ?? TopPage();
                var current = previous;
                var removed = new List<Page>();
                var i = 0;
                for (; i < segments.Length && segments[i] == ".."; i++)
                {
                    removed.Add(current);
                    current = await RemoveAsync(current);
                }
                if (absolute)
                {
                    removed.AddRange(await ClearAllAsync());
                    current = null;
                }
                var fromParameters = i < segments.Length ? segmentParameters[i] : NavigationParameters.For(parameters, null, NavigationMode.New);
                var notifyPrevious = previous != null;
                while (i < segments.Length)
                {
                    var page = CreatePage(segments[i], segmentParameters[i]);
                    var created = new List<(Page Page, NavigationParameters Parameters)> { (page, segmentParameters[i++]) };
                    // "NavigationPage/X": X is the navigation page's root.
                    if (page is NavigationPage navigationPage && navigationPage.CurrentPage == null && i < segments.Length)
                    {
                        var root = CreatePage(segments[i], segmentParameters[i]);
                        created.Add((root, segmentParameters[i++]));
                        await navigationPage.PushAsync(root, false);
                    }
                    foreach (var c in created)
                        Invoke<IInitialize>(c.Page is MultiPage<Page> ? Subtree(c.Page) : new[] { c.Page }, x => x.Initialize(c.Parameters));
                    await PresentAsync(current, page, useModalNavigation, animated);
                    if (notifyPrevious)
                        Invoke<INavigatedAware>(Chain(previous), x => x.OnNavigatedFrom(fromParameters));
                    notifyPrevious = false;
                    foreach (var c in created)
                        Invoke<INavigatedAware>(c.Page is MultiPage<Page> ? Chain(c.Page) : new[] { c.Page }, x => x.OnNavigatedTo(c.Parameters));
                    if (page is MultiPage<Page> tabs)
                        SetActive(tabs.CurrentPage, true);
                    current = page is NavigationPage nav ? nav.CurrentPage ?? nav : page;
                }
                foreach (var page in removed)
                    Invoke<IDestructible>(Subtree(page), x => x.Destroy());
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
            finally
            {
                busy--;
            }
        }

        /// <summary>
        /// Prism.Forms asks an IConfirmNavigation page or view model whether it may be left before
        /// going back; this stub goes back without asking.
        /// </summary>
        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            busy++;
            try
            {
                var p = NavigationParameters.For(parameters, null, NavigationMode.Back);
                var page = Page ?? TopPage();
                Page removed, revealed;
                var popup = page as PopupPage;
                if (popup == null && Page == null)
                    popup = Popups.LastOrDefault();
                if (popup != null && Popups.Contains(popup))
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, animated);
                    (removed, revealed) = (popup, TopPage());
                }
                else if (useModalNavigation != true && page?.Parent is NavigationPage nav && nav.Navigation.NavigationStack.Count > 1)
                {
                    removed = await nav.PopAsync(animated);
                    revealed = nav.CurrentPage;
                }
                else if (ModalStack.Count > 0)
                {
                    removed = await App.MainPage.Navigation.PopModalAsync(animated);
                    revealed = ModalStack.LastOrDefault() ?? App.MainPage;
                }
                else
                    throw new InvalidOperationException("There is no page to go back to.");
                Invoke<INavigatedAware>(Chain(removed), x => x.OnNavigatedFrom(p));
                Invoke<INavigatedAware>(Chain(revealed), x => x.OnNavigatedTo(p));
                Invoke<IDestructible>(Subtree(removed), x => x.Destroy());
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
            finally
            {
                busy--;
            }
        }

        public async Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            busy++;
            try
            {
                var p = NavigationParameters.For(parameters, null, NavigationMode.Back);
                var nav = Ancestors(Page ?? TopPage(false)).OfType<NavigationPage>().FirstOrDefault();
                if (nav != null && nav.Navigation.NavigationStack.Count > 1)
                {
                    var popped = nav.Navigation.NavigationStack.Skip(1).ToList();
                    Invoke<INavigatedAware>(Chain(nav.CurrentPage), x => x.OnNavigatedFrom(p));
                    await nav.PopToRootAsync(false);
                    Invoke<INavigatedAware>(Chain(nav.RootPage), x => x.OnNavigatedTo(p));
                    foreach (var page in popped)
                        Invoke<IDestructible>(Subtree(page), x => x.Destroy());
                }
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
            finally
            {
                busy--;
            }
        }

        internal async Task<INavigationResult> ClearPopupStackAsync(INavigationParameters parameters, bool animated)
        {
            busy++;
            try
            {
                var p = NavigationParameters.For(parameters, null, NavigationMode.Back);
                var popups = PopupNavigation.Instance.PopupStack.Reverse().ToList();
                if (popups.Count > 0)
                {
                    Invoke<INavigatedAware>(popups, x => x.OnNavigatedFrom(p));
                    await PopupNavigation.Instance.PopAllAsync(animated);
                    Invoke<INavigatedAware>(Chain(TopPage(false)), x => x.OnNavigatedTo(p));
                    Invoke<IDestructible>(popups, x => x.Destroy());
                }
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
            finally
            {
                busy--;
            }
        }

        internal INavigationResult SelectTab(string name)
        {
            var tabs = Ancestors(Page ?? TopPage(false)).OfType<MultiPage<Page>>().FirstOrDefault() ?? App?.MainPage as MultiPage<Page>;
            var tab = tabs == null ? null : FindTab(tabs, name);
            if (tab == null)
                return new NavigationResult { Exception = new InvalidOperationException($"No tab '{name}' to select.") };
            tabs.CurrentPage = tab;
            return new NavigationResult { Success = true };
        }

        // The page on top: the last popup, else the last modal page, else the main page, down to its current page.
        Page TopPage(bool withPopups = true)
        {
            if (withPopups && Popups.Count > 0)
                return Popups[Popups.Count - 1];
            var top = ModalStack.LastOrDefault() ?? App?.MainPage;
            return top == null ? null : Chain(top).Last();
        }

        Page CreatePage(string segment, NavigationParameters parameters)
        {
            var page = (Page)_container.Instance.Resolve(typeof(object), segment.Split('?')[0]);
            if (page is MultiPage<Page> tabs)
            {
                // Pages declared inside the tabbed page get their own view models before the tabbed page's is set.
                foreach (var child in tabs.Children.SelectMany(Subtree).Where(c => c.BindingContext == null).ToList())
                    Autowire(child);
                if (parameters.TryGetValue("selectedTab", out string selected) && FindTab(tabs, selected) is Page tab)
                    tabs.CurrentPage = tab;
                WireActiveAware(tabs);
            }
            Autowire(page);
            return page;
        }

        // The registered view model, else BelbeVia.Views.XPage -> BelbeVia.ViewModels.XPageViewModel; built by the
        // container with a navigation service bound to the page.
        void Autowire(Page page)
        {
            var view = page.GetType();
            if (!_container.ViewModels.TryGetValue(view, out var viewModel))
            {
                var name = view.FullName.Replace(".Views.", ".ViewModels.");
                viewModel = view.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
            }
            if (viewModel != null)
                page.BindingContext = _container.Resolve(viewModel, null, typeof(INavigationService), new PageNavigationService(_container, page));
        }

        async Task PresentAsync(Page current, Page page, bool? useModalNavigation, bool animated)
        {
            if (current == null)
                App.MainPage = page;
            else if (_container.PopupNavigation && page is PopupPage popup)
                await PopupNavigation.Instance.PushAsync(popup, animated);
            else if (current is NavigationPage navigationPage)
                await navigationPage.PushAsync(page, animated);
            else if (useModalNavigation != true && !(current is PopupPage) && current.Parent is NavigationPage nav)
                await nav.PushAsync(page, animated);
            else
            {
                // A page (not a popup) shown from a popup clears the popup stack: ViewA/PopupA/PopupB then ViewB is ViewA/ViewB.
                if (current is PopupPage && Popups.Count > 0)
                    await PopupNavigation.Instance.PopAllAsync(false);
                await App.MainPage.Navigation.PushModalAsync(page, animated);
            }
        }

        // "..": takes the page off its stack and returns the page now on top.
        async Task<Page> RemoveAsync(Page page)
        {
            if (page is PopupPage popup && Popups.Contains(popup))
            {
                await PopupNavigation.Instance.RemovePageAsync(popup, false);
                return TopPage();
            }
            if (page?.Parent is NavigationPage nav && nav.Navigation.NavigationStack.Count > 1)
            {
                if (nav.CurrentPage == page)
                    await nav.PopAsync(false);
                else
                    nav.Navigation.RemovePage(page);
                return nav.CurrentPage;
            }
            if (page != null && ModalStack.LastOrDefault() == Ancestors(page).OfType<Page>().Last())
            {
                await App.MainPage.Navigation.PopModalAsync(false);
                return TopPage(false);
            }
            throw new InvalidOperationException("There is no page to go back to.");
        }

        // An absolute navigation starts a new stack: popups, modal pages and the main page all go.
        async Task<List<Page>> ClearAllAsync()
        {
            var removed = new List<Page>(Popups.Reverse());
            if (removed.Count > 0)
                await PopupNavigation.Instance.PopAllAsync(false);
            var main = App?.MainPage;
            if (main != null)
            {
                while (main.Navigation.ModalStack.Count > 0)
                    removed.Add(await main.Navigation.PopModalAsync(false));
                removed.Add(main);
            }
            return removed;
        }

        Page FindTab(MultiPage<Page> tabs, string name)
        {
            _container.Pages.TryGetValue(name, out var type);
            bool Is(Page p) => p != null && (type != null ? p.GetType() == type : p.GetType().Name == name);
            return tabs.Children.FirstOrDefault(c => Is(c) || c is NavigationPage nav && Is(nav.RootPage));
        }

        // IActiveAware: the selected tab (and the page on top of its navigation page) is active, the others are not.
        static void WireActiveAware(MultiPage<Page> tabs)
        {
            var selected = tabs.CurrentPage;
            tabs.CurrentPageChanged += (s, e) =>
            {
                SetActive(selected, false);
                selected = tabs.CurrentPage;
                SetActive(selected, true);
            };
            foreach (var nav in tabs.Children.OfType<NavigationPage>())
            {
                nav.Pushed += (s, e) =>
                {
                    if (tabs.CurrentPage != nav) return;
                    var stack = nav.Navigation.NavigationStack;
                    if (stack.Count > 1) SetActive(stack[stack.Count - 2], false);
                    SetActive(e.Page, true);
                };
                nav.Popped += (s, e) =>
                {
                    SystemGoBack(e.Page, nav.CurrentPage);
                    if (tabs.CurrentPage != nav) return;
                    SetActive(e.Page, false);
                    SetActive(nav.CurrentPage, true);
                };
                nav.PoppedToRoot += (s, e) =>
                {
                    if (tabs.CurrentPage != nav) return;
                    foreach (var page in ((PoppedToRootEventArgs)e).PoppedPages)
                        SetActive(page, false);
                    SetActive(nav.CurrentPage, true);
                };
            }
        }

        static void SetActive(Page page, bool active)
        {
            if (page != null)
                Invoke<IActiveAware>(Chain(page), x => x.IsActive = active);
        }

        static string Query(string segment)
        {
            var q = segment.IndexOf('?');
            return q < 0 ? null : segment.Substring(q + 1);
        }

        static IEnumerable<Element> Ancestors(Page page)
        {
            for (Element e = page; e != null; e = e.Parent)
                yield return e;
        }

        // The page and, down through navigation and tabbed pages, the page each one shows.
        static IEnumerable<Page> Chain(Page page)
        {
            for (; page != null; page = page is NavigationPage nav ? nav.CurrentPage : (page as MultiPage<Page>)?.CurrentPage)
                yield return page;
        }

        // The page and every page it holds.
        static IEnumerable<Page> Subtree(Page page)
        {
            IEnumerable<Page> children = page is NavigationPage nav ? nav.Navigation.NavigationStack
                : page is MultiPage<Page> tabs ? tabs.Children : Enumerable.Empty<Page>();
            return new[] { page }.Concat(children.ToList().SelectMany(Subtree));
        }

        // Calls the pages and their own view models (not a binding context inherited from the parent), each once.
        static void Invoke<T>(IEnumerable<Page> pages, Action<T> action)
        {
            var targets = new List<object>();
            foreach (var page in pages)
            {
                targets.Add(page);
                var context = page.BindingContext;
                if (context != null && !ReferenceEquals(context, page.Parent?.BindingContext))
                    targets.Add(context);
            }
            foreach (var target in targets.Distinct(ReferenceComparer.Instance).OfType<T>().ToList())
                action(target);
        }

        class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }
}
