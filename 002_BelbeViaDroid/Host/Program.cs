// Stands in for Android's launcher: starts MainActivity with a launch intent, waits for the first page, prints it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Application = Xamarin.Forms.Application;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BelbeVia.Droid.Host
{
    /// <summary>
    /// Parses the options, exports them as environment variables for the app, starts MainActivity,
    /// and prints the settled screen. It returns 0 on success or help and 2 on an unknown option; a
    /// missing value throws ArgumentException.
    /// </summary>
    public static class Program
    {
        const string Usage =
            "usage: BelbeVia.Droid.Host [--data-dir DIR] [--api URL] [--extra name=value]... [--timeout SECONDS]\n" +
            "  --data-dir  the app's data folder (its SecureStorage); default: a new temp folder\n" +
            "  --api       the backend address: every address the app uses points at that server (BELBEVIA_API_ADDRESS and\n" +
            "              BELBEVIA_PROD_API_ADDRESS; its web/ for BELBEVIA_WEB_ADDRESS and BELBEVIA_PROD_WEB_ADDRESS; its stream for\n" +
            "              BELBEVIA_STREAM_ADDRESS)\n" +
            "  --extra     an extra of the launch intent, as a tapped notification carries (notificationType, resourceId, groupId)\n" +
            "  --timeout   how long to wait for the page to settle; default 30";

        public static int Main(string[] args)
        {
            string dataDir = null, api = null;
            var extras = new List<KeyValuePair<string, string>>();
            var timeout = TimeSpan.FromSeconds(30);
            for (var i = 0; i < args.Length; i++)
            {
                // Next advances the shared loop index, so the loop skips the consumed value; a
                // flag given as the last argument, such as a bare "--api", throws.
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
                switch (args[i])
                {
                    case "--data-dir": dataDir = Next(); break;
                    case "--api": api = Next(); break;
                    // Parsed with double.Parse, so fractional seconds such as "1.5" work and a
                    // non-number throws.
                    case "--timeout": timeout = TimeSpan.FromSeconds(double.Parse(Next())); break;
                    case "--extra":
                        var pair = Next();
                        var eq = pair.IndexOf('=');
                        // Rejects a pair with no '=' or an empty name. "a=" gives an empty value,
                        // and "a=b=c" splits at the first '=' into name "a" and value "b=c".
                        if (eq <= 0) throw new ArgumentException("--extra takes name=value");
                        extras.Add(new KeyValuePair<string, string>(pair.Substring(0, eq), pair.Substring(eq + 1)));
                        break;
                    case "-h":
                    case "--help":
                        Console.WriteLine(Usage);
                        return 0;
                    default:
                        Console.Error.WriteLine("unknown argument " + args[i] + "\n" + Usage);
                        return 2;
                }
            }

            // Without --data-dir, each run gets its own new folder, named from a GUID in "N"
            // format (32 hex digits, no hyphens).
            dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "belbevia-droid-" + Guid.NewGuid().ToString("N"));
            // The path is resolved to a full path now, so a relative folder is anchored at the
            // current directory. All variables are set before the activity starts, so the app sees
            // them at startup.
            Environment.SetEnvironmentVariable("BELBEVIA_DATA_DIR", Path.GetFullPath(dataDir));
            if (api != null)
            {
                // Normalises the address to end in exactly one slash, however many it had. The web
                // and stream addresses are then formed by appending "web/" and "stream".
                api = api.TrimEnd('/') + "/";
                Environment.SetEnvironmentVariable("BELBEVIA_API_ADDRESS", api);
                Environment.SetEnvironmentVariable("BELBEVIA_PROD_API_ADDRESS", api);
                Environment.SetEnvironmentVariable("BELBEVIA_WEB_ADDRESS", api + "web/");
                Environment.SetEnvironmentVariable("BELBEVIA_PROD_WEB_ADDRESS", api + "web/");
                Environment.SetEnvironmentVariable("BELBEVIA_STREAM_ADDRESS", api + "stream");
            }
            Console.WriteLine("data folder: " + Path.GetFullPath(dataDir));

            // The launcher's intent; a tapped notification adds its extras.
            var intent = new Intent("android.intent.action.MAIN");
            foreach (var extra in extras)
                intent.PutExtra(extra.Key, extra.Value);

            Instrumentation.StartActivity<MainActivity>(intent);
            var shown = WaitForSettledPage(timeout);
            Console.WriteLine();
            Console.WriteLine(shown);
            // Returns 0 even when the wait ended because of the timeout.
            return 0;
        }

        // Waits until the main thread is idle and what the screen shows has not changed for 2 seconds.
        static string WaitForSettledPage(TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            string last = null;
            // Elapsed time at which the screen description last changed.
            var stableSince = TimeSpan.Zero;
            while (true)
            {
                try
                {
                    // Exceptions thrown on the main thread arrive here as an AggregateException;
                    // they are printed and polling continues.
                    Instrumentation.WaitForIdleSync();
                }
                catch (AggregateException e)
                {
                    foreach (var inner in e.InnerExceptions)
                        Console.Error.WriteLine("uncaught on the main thread: " + inner.GetType().Name + ": " + inner.Message);
                }
                string screen = null;
                // Describe reads Forms elements, so it runs on the main thread and hands its
                // result back through the closure.
                Instrumentation.RunOnMainSync(() => screen = Screen.Describe());
                if (screen != last)
                {
                    last = screen;
                    stableSince = clock.Elapsed;
                }
                else if (clock.Elapsed - stableSince >= TimeSpan.FromSeconds(2) || clock.Elapsed >= timeout)
                {
                    return screen;
                }
                // Polls every 200 ms.
                Thread.Sleep(200);
            }
        }
    }

    // What the app shows: the page on top (popup, modal page, or the main page down through its current pages),
    // with the visible texts of its visual tree.
    public static class Screen
    {
        public static Page TopPage()
        {
            // Popups come first, then the topmost modal page, then the main page.
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
                return popups[popups.Count - 1];
            var main = Application.Current?.MainPage;
            if (main == null)
                return null;
            var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
            while (true)
            {
                // Descends through a flyout's Detail or a container's CurrentPage until there is
                // no deeper page, or a page returns itself.
                var next = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
                if (next == null || next == page)
                    return page;
                page = next;
            }
        }

        public static string Describe()
        {
            var page = TopPage();
            if (page == null)
                return "no page is shown";
            var lines = new List<string> { "page: " + page.GetType().FullName + Path(page) };
            if (page.BindingContext != null)
                lines.Add("view model: " + page.BindingContext.GetType().FullName);
            if (!string.IsNullOrEmpty(page.Title))
                lines.Add("title: " + page.Title);
            // FindTabs starts at the page itself and walks up its parents. The current tab is
            // shown in brackets, e.g. "A | [B] | C".
            if (FindTabs(page) is TabbedPage tabs)
                lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "[" + c.Title + "]" : c.Title)));
            lines.Add("texts:");
            var texts = new List<string>();
            Walk(page, texts, 0);
            lines.AddRange(texts.Select(t => "  " + t));
            return string.Join(Environment.NewLine, lines);
        }

        static string Path(Page page)
        {
            var parts = new List<string>();
            // Each ancestor page is inserted at the front, so the path reads outermost first; the
            // walk stops at the first parent that is not a Page.
            for (Element e = page.Parent; e is Page p; e = e.Parent)
                parts.Insert(0, p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : " \"" + p.Title + "\""));
            return parts.Count == 0 ? "" : " (in " + string.Join(" > ", parts) + ")";
        }

        static TabbedPage FindTabs(Page page)
        {
            for (Element e = page; e != null; e = e.Parent)
                if (e is TabbedPage tabs)
                    return tabs;
            return null;
        }

        /// <summary>
        /// At most this many items of each list are built and read.
        /// </summary>
        const int MaxItems = 10;

        static void Walk(Element element, List<string> texts, int depth)
        {
            // The depth limit bounds the recursion; an invisible element is skipped together with
            // its whole subtree.
            if (depth > 60 || element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    // A formatted label's text is the concatenation of its spans' texts.
                    Add(texts, label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);
                    break;
                case Button button:
                    Add(texts, button.Text, "[{0}]");
                    break;
                case Entry entry:
                    Add(texts, string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, "<{0}>");
                    break;
                case Editor editor:
                    Add(texts, string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text, "<{0}>");
                    break;
                case SearchBar search:
                    Add(texts, string.IsNullOrEmpty(search.Text) ? search.Placeholder : search.Text, "<{0}>");
                    break;
                case ItemsView items:
                    // Returns instead of walking children, because the rows are built from the
                    // template in WalkItems.
                    WalkItems(items.ItemsSource, items.ItemTemplate, items, texts, depth);
                    return;
                case ListView list:
                    WalkItems(list.ItemsSource, list.ItemTemplate, list, texts, depth);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, texts, depth + 1);
        }

        // Lists build their rows on the platform; here each of the first items is built from the template to read it.
        static void WalkItems(IEnumerable source, DataTemplate template, BindableObject container, List<string> texts, int depth)
        {
            if (source == null || template == null)
                return;
            foreach (var item in source.Cast<object>().Take(MaxItems))
            {
                // A selector picks the template for each item. CreateContent builds a new view
                // every time, and that view is never attached to the page.
                var content = (template is DataTemplateSelector selector ? selector.SelectTemplate(item, container) : template).CreateContent();
                // A ViewCell is unwrapped to its View; content that is not an Element yields null
                // and is skipped.
                var view = content is ViewCell cell ? cell.View : content as Element;
                if (view is BindableObject bindable)
                    bindable.BindingContext = item;
                if (view != null)
                    Walk(view, texts, depth + 1);
            }
        }

        // Buttons show as [text], entries as <text or placeholder>; icon-font glyphs (private use characters) are left out.
        static void Add(List<string> texts, string value, string format = "{0}")
        {
            // A value is kept only if it has at least one character that is neither whitespace nor
            // in U+E000–U+F8FF. Newlines become spaces and the result is trimmed, so "12\nlikes"
            // becomes "12 likes", and a label holding only a glyph is dropped.
            if (value != null && value.Any(c => !char.IsWhiteSpace(c) && (c < '\uE000' || c > '\uF8FF')))
                texts.Add(string.Format(format, value.Replace("\n", " ").Trim()));
        }
    }
}
