/*
 * Android renderer for HtmlLabel that shows the label's Text as parsed HTML with tappable links in
 * a fixed link color. Parsing runs once when the element attaches and again each time Text
 * changes. Null or empty text leaves the native control untouched.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using LabelNew = BelbeVia.Controls.HtmlLabel;

[assembly: ExportRenderer(typeof(LabelNew), typeof(BelbeVia.Droid.Renderers.HtmlFormattedLabelRenderer))]

namespace BelbeVia.Droid.Renderers
{
    public class HtmlFormattedLabelRenderer : LabelRenderer
    {
        /// <summary>
        /// The attached HtmlLabel, cached so the property-change handler can read its Text.
        /// </summary>
        private LabelNew view;

        public HtmlFormattedLabelRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            view = (LabelNew)Element;

            if (view == null)
                return;

            HandleHtmlText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == nameof(view.Text) && view != null)
            {
                HandleHtmlText();
            }
        }

        private void HandleHtmlText()
        {
            if (!string.IsNullOrEmpty(view?.Text))
            {
                // LinkMovementMethod makes the links in the parsed text respond to taps.
                Control.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                Control.SetLinkTextColor(Android.Graphics.Color.ParseColor("#DB5629"));
                // From Android 7 the mode argument is required; ModeLegacy keeps the parsing the
                // single-argument overload gave on earlier versions.
                Control.TextFormatted = Build.VERSION.SdkInt >= BuildVersionCodes.N ? Html.FromHtml(view.Text, FromHtmlOptions.ModeLegacy) : Html.FromHtml(view.Text);

            }
        }
    }

}
