/*
 * Builds the template for category cards: each item becomes a fixed-size rounded frame with its
 * background bound to the item's Color and a bottom-aligned heading label showing its Text.
 * Tapping a card runs the page's CategorySelectedCommand with the item as parameter. Resources are
 * looked up on the page first, then on the application.
 */
using Xamarin.Forms;

namespace BelbeVia.Views
{
    public partial class ContentTabPage : BaseContentPage
    {
        private DataTemplate CreateCategoryTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(24),
                    Style = (Style)FindStaticResource("Heading1LabelStyle"),
                    TextColor = (Color)FindStaticResource("whiteColor"),
                    VerticalOptions = LayoutOptions.End
                };
                label.SetBinding(Label.TextProperty, "Text");

                var tap = new TapGestureRecognizer();
                // The source is the page, not the item, so the command is resolved from the page's
                // binding context rather than the item's.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CategorySelectedCommand", source: this));
                // The "." path passes the whole bound item to the command.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 8f,
                    HasShadow = false,
                    HeightRequest = 180d,
                    IsClippedToBounds = true,
                    WidthRequest = 280d,
                    Content = label
                };
                frame.SetBinding(VisualElement.BackgroundColorProperty, "Color");
                frame.GestureRecognizers.Add(tap);

                return frame;
            });
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // This falls back to the application resources when the page has no such key.
            return Application.Current.Resources[key];
        }
    }
}
