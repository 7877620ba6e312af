/*
 * Builds the gallery item template for a discussion card: each item is a dark-blue stack wrapping
 * a rounded, clipped frame around a cached image. Tapping an item runs the card's
 * ViewCommentsCommand with the card's DiscussionId.
 */
using BelbeVia.Models.Ui;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    public partial class GroupDiscussionCard : ContentView
    {
        private DataTemplate CreateGalleryImageTemplate()
        {
            return new DataTemplate(() =>
            {
                // Looked up each time the template creates an item.
                var darkBlue = (Color)Application.Current.Resources["darkBlue"];

                var layout = new StackLayout
                {
                    BackgroundColor = darkBlue
                };

                var tap = new TapGestureRecognizer();
                // Binding with source: this resolves against the card, not the item, so every
                // image opens the same discussion's comments.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewCommentsCommand", source: this));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("DiscussionId", source: this));
                layout.GestureRecognizers.Add(tap);

                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 8,
                    HasShadow = false,
                    IsClippedToBounds = true
                };

                var image = new CachedImage
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFit,
                    BackgroundColor = darkBlue,
                    HeightRequest = 200
                };
                // No source here, so the path resolves against each gallery item's binding
                // context.
                image.SetBinding(CachedImage.SourceProperty, nameof(DiscussionGalleryImage.Source));

                frame.Content = image;
                layout.Children.Add(frame);

                return layout;
            });
        }
    }
}
