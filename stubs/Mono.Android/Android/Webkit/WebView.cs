// Stand-in for Android.Webkit.WebView: loads the page over HTTP (no engine draws it) and keeps its address and title.
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Webkit
{
    public class WebView : Views.View
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public WebView(Context context) : base(context)
        {
        }

        public string Url { get; private set; }

        // The loaded page's title; null while loading or when the page could not be loaded.
        public string Title { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
            Title = null;
            Load(url);
        }

        async void Load(string url)
        {
            try
            {
                var page = await http.GetStringAsync(url).ConfigureAwait(false);
                if (Url == url)
                    Title = Regex.Match(page, "<title>(.*?)</title>", RegexOptions.Singleline).Groups[1].Value;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is ArgumentException || e is InvalidOperationException)
            {
                // No page: the web view stays blank, as a device without the page shows its error page.
            }
        }
    }
}
