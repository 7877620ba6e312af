// Stand-in for LabelHtml.Forms.Plugin.Abstractions.HtmlLabel: a Xamarin.Forms Label that shows its Text as HTML, with the LinkColor BelbeVia sets.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
        public static readonly BindableProperty LinkColorProperty =
            BindableProperty.Create(nameof(LinkColor), typeof(Color), typeof(HtmlLabel), Color.Default);

        public HtmlLabel()
        {
            TextType = TextType.Html;
        }

        public Color LinkColor
        {
            get => (Color)GetValue(LinkColorProperty);
            set => SetValue(LinkColorProperty, value);
        }
    }
}
