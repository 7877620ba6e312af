/*
 * Builds, in code, the view for one photo thumbnail on the add-story page: a 66-unit grid holding
 * a rounded, clipped 60-unit image bound to an ImageModel's ImageSource. An icon label sits at the
 * top-right, and tapping it runs the page view model's RemoveImageCommand with the item itself.
 */
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using FFImageLoading.Forms;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.Views
{
    public partial class AddStoryPage : BaseContentPage
    {
        #region -- Private Methods --

        private object LoadDataTemplate()
        {
            var cellGrid = new Grid
            {
                HeightRequest = 66,
                WidthRequest = 66
            };

            // CacheType.None keeps FFImageLoading from caching these thumbnails.
            var image = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                CacheType = FFImageLoading.Cache.CacheType.None,
                HeightRequest = 60,
                WidthRequest = 60
            };
            image.SetBinding(CachedImage.SourceProperty, nameof(ImageModel.ImageSource));

            // A 3-unit margin on each side centres the 60-unit image in the 66-unit cell (3 + 60 +
            // 3 = 66).
            var backgroundFrame = new Frame
            {
                Margin = new Thickness(3),
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                CornerRadius = 8f,
                HasShadow = false,
                IsClippedToBounds = true,
                Content = image
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Using the page as the source reaches the page's view model instead of the cell's own
            // item.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveImageCommand", source: this));
            // The "." path passes the cell's bound item as the command parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var cancelButton = new Label
            {
                FontFamily = "fa_solid",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                Text = "\uF057",
                TextColor = (Color)App.Current.Resources["whiteColor"],
                VerticalOptions = LayoutOptions.Start,
                GestureRecognizers =
                {
                    tapGestureRecognizer
                }
            };

            // The label is added after the frame, so it draws on top of the image.
            cellGrid.Children.Add(backgroundFrame);
            cellGrid.Children.Add(cancelButton);

            return cellGrid;
        }
        #endregion
    }
}
