// Stand-in for Xamarin.Forms' Android renderers of Entry, Editor, Label, Switch, ListView, CollectionView and WebView, and FormsEditText.
using System.ComponentModel;
using Android.Content;
using AListView = Android.Widget.ListView;
using ASwitch = Android.Widget.Switch;
using TextView = Android.Widget.TextView;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    // Entry and Editor: their text in a FormsEditText.
    public abstract class InputViewRenderer<TElement> : ViewRenderer<TElement, FormsEditText> where TElement : InputView
    {
        protected InputViewRenderer(Context context) : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
                Control.Text = e.NewElement.Text;
        }

        /// <summary>
        /// Only Text is mirrored, and only from the element to the control. Typing into the
        /// FormsEditText does not set the element's Text here, unlike the Xamarin.Forms entry and
        /// editor renderers, which write edits back.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == InputView.TextProperty.PropertyName)
                Control.Text = Element.Text;
        }
    }

    public class EntryRenderer : InputViewRenderer<Entry>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    public class EditorRenderer : InputViewRenderer<Editor>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override TextView CreateNativeControl() => new TextView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
                Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName)
                Control.Text = Element.Text;
        }
    }

    public class SwitchRenderer : ViewRenderer<Switch, ASwitch>
    {
        public SwitchRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// The native switch's Checked state is neither set from IsToggled nor reported back to it
        /// here, unlike Xamarin.Forms.
        /// </summary>
        protected override ASwitch CreateNativeControl() => new ASwitch(Context);
    }

    public class ListViewRenderer : ViewRenderer<ListView, AListView>
    {
        public ListViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// No adapter is set, so the native list shows no rows here, unlike Xamarin.Forms.
        /// </summary>
        protected override AListView CreateNativeControl() => new AListView(Context);
    }

    // A WebView loads the address its source gives.
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override global::Android.Webkit.WebView CreateNativeControl() => new global::Android.Webkit.WebView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
                Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
                Load();
        }

        void Load()
        {
            // Only a URL source with an address loads. An HtmlWebViewSource loads nothing here,
            // unlike Xamarin.Forms.
            if (Element.Source is UrlWebViewSource source && !string.IsNullOrEmpty(source.Url))
                Control.LoadUrl(source.Url);
        }
    }

    // A CollectionView shows its header and footer views as its children (the items stay unrealized here).
    public class StructuredItemsViewRenderer : VisualElementRenderer<StructuredItemsView>
    {
        public StructuredItemsViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<StructuredItemsView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                Realize(e.NewElement.Header);
                Realize(e.NewElement.Footer);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == StructuredItemsView.HeaderProperty.PropertyName)
                Realize(Element.Header);
            else if (e.PropertyName == StructuredItemsView.FooterProperty.PropertyName)
                Realize(Element.Footer);
        }

        void Realize(object headerOrFooter)
        {
            if (headerOrFooter is View view && view.Parent != Element)
                Element.AddLogicalChild(view);
        }
    }
}
