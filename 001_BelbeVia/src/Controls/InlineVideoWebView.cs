/*
 * Extends the Xamarin.Forms WebView with a bindable Url, a FullSize flag and a StopVideoPlaying
 * handler slot; nothing in this class acts on them.
 */
using System;
using Xamarin.Forms;

namespace BelbeVia.Controls
{
    public class InlineVideoWebView : WebView
    {
        /// <summary>
        /// Defaults to the empty string, not null.
        /// </summary>
        public static BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(InlineVideoWebView), "");
        public string Url
        {
            get
            {
                return (string)GetValue(UrlProperty);
            }
            set
            {
                SetValue(UrlProperty, value);
            }
        }

        /// <summary>
        /// Bindable, so it can be set through XAML bindings; defaults to false.
        /// </summary>
        public static BindableProperty FullSizeProperty = BindableProperty.Create(nameof(FullSize), typeof(bool), typeof(InlineVideoWebView), false);
        public bool FullSize
        {
            get
            {
                return (bool)GetValue(FullSizeProperty);
            }
            set
            {
                SetValue(FullSizeProperty, value);
            }
        }

        /// <summary>
        /// A plain property, not bindable; this class never invokes it.
        /// </summary>
        public EventHandler StopVideoPlaying { get; set; }
    }
}
