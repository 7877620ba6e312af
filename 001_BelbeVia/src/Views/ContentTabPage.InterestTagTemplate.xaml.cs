/*
 * Builds in code the item template for interest tags on the content tab page. Each item is a
 * rounded, shadowless frame around a centered label bound to the item's Name, inside a stack
 * layout. Tapping the frame runs the page view model's ShowContentForTagCommand, passing the
 * tapped item. Styles and colours come from the page's resources first, then the application's.
 */
using BelbeVia.Models.Ui;
using BelbeVia.Utils;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class ContentTabPage : BaseContentPage
    {
        public ContentTabPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateInterestTagTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The template's binding context is the tag item, so the source is set to the page
                // to reach its view model's command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ShowContentForTagCommand", source: this));
                // The "." path passes the whole tag item as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Style = (Style)FindInterestTagResource("StoryTextLabelStyle"),
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                var tagFrame = new Frame
                {
                    Margin = new Thickness(6),
                    Padding = new Thickness(16),
                    BackgroundColor = (Color)FindInterestTagResource("neutral10Color"),
                    CornerRadius = 8,
                    HasShadow = false,
                    HeightRequest = 75,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsClippedToBounds = true,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                tagFrame.GestureRecognizers.Add(tapGesture);
                tagFrame.Content = nameLabel;

                // The height of 87 is the frame's 75 plus its 6 margin above and below.
                var container = new StackLayout
                {
                    HeightRequest = 87
                };
                container.Children.Add(tagFrame);
                return container;
            });
        }

        private object FindInterestTagResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // This is reached when the page has no such key, so the key must exist in the
            // application's resources.
            return Application.Current.Resources[key];
        }
    }
}
