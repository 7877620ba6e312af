/*
 * Builds the item templates for the story page's upper and lower images, which are identical. Each
 * item becomes a cached image that fills its box, uses the item itself as its source, and takes
 * its height from the element named "page" via a resource converter with parameter "0.45".
 */
using BelbeVia.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class StoryDetailsPage : BaseContentPage
    {
        private DataTemplate CreateUpperImageTemplate()
        {
            return new DataTemplate(CreateStoryImage);
        }

        private DataTemplate CreateLowerImageTemplate()
        {
            return new DataTemplate(CreateStoryImage);
        }

        private object CreateStoryImage()
        {
            var image = new CachedImage
            {
                Aspect = Aspect.AspectFill
            };

            image.SetBinding(
                VisualElement.HeightRequestProperty,
                new Binding(
                    "Height",
                    converter: GetHeightConverter(),
                    converterParameter: "0.45",
                    source: FindByName("page")));

            // The "." path binds to the item itself, so each collection item serves as the image
            // source.
            image.SetBinding(CachedImage.SourceProperty, new Binding("."));

            return image;
        }

        private IValueConverter GetHeightConverter()
        {
            Element element = this;
            // Searches from this page up through its parents; the nearest element holding
            // "heightConverter" wins, and a value that isn't a converter becomes null through the
            // cast.
            while (element != null)
            {
                if (element is VisualElement visual
                    && visual.Resources != null
                    && visual.Resources.TryGetValue("heightConverter", out var local))
                {
                    return local as IValueConverter;
                }

                element = element.Parent;
            }

            // Application resources are checked only after no element in the parent chain holds
            // the key.
            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue("heightConverter", out var shared))
            {
                return shared as IValueConverter;
            }

            // With no converter, the binding passes the page height through unchanged.
            return null;
        }
    }
}
