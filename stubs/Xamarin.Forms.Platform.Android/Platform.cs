// Stand-in for Xamarin.Forms.Platform.Android.Platform: renders main and modal pages, sends Appearing/Disappearing, handles Back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform
    {
        /// <summary>
        /// Every page is laid out in this fixed pixel frame, whereas Xamarin.Forms uses the size of
        /// the activity's window.
        /// </summary>
        const int ScreenWidth = 1080, ScreenHeight = 1920;

        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>
        /// Only these element types get their own renderer here; any other falls back to
        /// DefaultRenderer, whereas Xamarin.Forms registers renderers for many more, such as Button
        /// and Image.
        /// </summary>
        static readonly Dictionary<Type, Type> defaultRenderers = new Dictionary<Type, Type>
        {
            [typeof(Entry)] = typeof(EntryRenderer),
            [typeof(Editor)] = typeof(EditorRenderer),
            [typeof(Label)] = typeof(LabelRenderer),
            [typeof(Switch)] = typeof(SwitchRenderer),
            [typeof(ListView)] = typeof(ListViewRenderer),
            [typeof(StructuredItemsView)] = typeof(StructuredItemsViewRenderer),
            [typeof(WebView)] = typeof(WebViewRenderer),
            [typeof(TabbedPage)] = typeof(AppCompat.TabbedPageRenderer),
        };

        readonly Context context;
        readonly Application application;
        readonly Dictionary<Page, IVisualElementRenderer> pageRenderers = new Dictionary<Page, IVisualElementRenderer>();
        List<Page> shownPages = new List<Page>();
        Page rootPage;

        internal Platform(Context context, Application application)
        {
            this.context = context;
            this.application = application;
            RootView = new FrameLayout(context);
            application.ModalPushed += (s, e) => { Render(e.Modal); UpdateShownPages(); };
            application.ModalPopped += (s, e) => { Unrender(e.Modal); UpdateShownPages(); };
        }

        internal ViewGroup RootView { get; }

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) =>
            bindable != null && renderers.TryGetValue(bindable, out var renderer) ? renderer : null;

        // An element with a renderer is platform-enabled: it measures and runs the actions it held back.
        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value)
        {
            renderers.Remove(bindable);
            if (value != null)
                renderers.Add(bindable, value);
            bindable.IsPlatformEnabled = value != null;
        }

        // The renderer registered for the element's type or its nearest base type, else the platform's own.
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var type = Registrar.Registered.GetHandlerTypeForObject(element) ?? DefaultRendererType(element.GetType());
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, context);
            renderer.SetElement(element);
            return renderer;
        }

        static Type DefaultRendererType(Type elementType)
        {
            for (var t = elementType; t != null; t = t.BaseType)
                if (defaultRenderers.TryGetValue(t, out var rendererType))
                    return rendererType;
            return typeof(DefaultRenderer);
        }

        internal void SetPage(Page page)
        {
            if (page == rootPage)
                return;
            if (rootPage != null)
                Unrender(rootPage);
            rootPage = page;
            if (page != null)
                Render(page);
            UpdateShownPages();
        }

        // Back goes to the shown page first; an unhandled Back closes the top modal page.
        internal bool SendBackButtonPressed()
        {
            var modals = application.NavigationProxy.ModalStack;
            var top = modals.Count > 0 ? modals[modals.Count - 1] : rootPage;
            if (top == null)
                return false;
            if (top.SendBackButtonPressed())
                return true;
            if (modals.Count > 0)
            {
                application.NavigationProxy.PopModalAsync();
                return true;
            }
            return false;
        }

        void Render(Page page)
        {
            var renderer = CreateRendererWithContext(page, context);
            pageRenderers[page] = renderer;
            RootView.AddView(renderer.View);
            renderer.View.Layout(0, 0, ScreenWidth, ScreenHeight);
        }

        void Unrender(Page page)
        {
            if (!pageRenderers.TryGetValue(page, out var renderer))
                return;
            pageRenderers.Remove(page);
            RootView.RemoveView(renderer.View);
            renderer.Dispose();
        }

        // The shown page is the top modal page or the main page, down through each container's current page.
        List<Page> ShownPages()
        {
            var modals = application.NavigationProxy.ModalStack;
            var page = modals.Count > 0 ? modals[modals.Count - 1] : rootPage;
            var shown = new List<Page>();
            while (page != null && !shown.Contains(page))
            {
                shown.Add(page);
                page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
            }
            return shown;
        }

        void UpdateShownPages()
        {
            var shown = ShownPages();
            var hidden = shownPages.Where(p => !shown.Contains(p)).ToList();
            foreach (var page in shownPages)
                page.PropertyChanged -= OnShownPagePropertyChanged;
            foreach (var page in shown)
                page.PropertyChanged += OnShownPagePropertyChanged;
            shownPages = shown;
            foreach (var page in Enumerable.Reverse(hidden))
                page.SendDisappearing();
            foreach (var page in shown)
                page.SendAppearing();
        }

        void OnShownPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NavigationPage.CurrentPage) || e.PropertyName == nameof(FlyoutPage.Detail))
                UpdateShownPages();
        }
    }
}
