/*
 * Builds the page from its XAML, then binds its web views and cached images to string paths on
 * whatever BindingContext the page receives.
 */
using BelbeVia.Controls;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentDetailsPage : BaseContentPage
    {
        public ContentDetailsPage()
        {
            // Must run first, because it creates the named views that the bindings below use.
            InitializeComponent();

            video.SetBinding(WebView.SourceProperty, "VideoSource");
            videoIOS.SetBinding(WebView.SourceProperty, "VideoSource");
            // The three images share the same nested path.
            blogImage.SetBinding(CachedImage.SourceProperty, "ContentDetails.FeaturePhoto");
            audioImage.SetBinding(CachedImage.SourceProperty, "ContentDetails.FeaturePhoto");
            audioPlayer.SetBinding(WebView.SourceProperty, "Audio");
            documentImage.SetBinding(CachedImage.SourceProperty, "ContentDetails.FeaturePhoto");
        }
    }
}
