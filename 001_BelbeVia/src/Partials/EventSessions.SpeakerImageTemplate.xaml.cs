/*
 * Builds a template that shows each speaker's image, fetched from its ImageUrl, cropped to fill a
 * small circle.
 */
using BelbeVia.Models.Ui;
using BelbeVia.Partials;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    public partial class EventSessions : ContentView
    {
        private static DataTemplate CreateSpeakerImageTemplate()
        {
            // The lambda runs once per displayed item, so each speaker gets its own image and
            // frame.
            return new DataTemplate(() =>
            {
                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    DownsampleToViewSize = true
                };
                image.SetBinding(CachedImage.SourceProperty, nameof(EventSpeaker.ImageUrl));

                // CornerRadius 15 is half the 30-unit size, which makes the frame a circle. Zero
                // padding and clipping keep the image filling that circle.
                return new Frame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 15,
                    HasShadow = false,
                    HeightRequest = 30,
                    IsClippedToBounds = true,
                    WidthRequest = 30,
                    Content = image
                };
            });
        }
    }
}
