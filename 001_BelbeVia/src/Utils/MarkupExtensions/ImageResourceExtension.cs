using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Utils.MarkupExtensions
{
    /// <summary>
    /// An image embedded in this assembly, named by its path under the images folder with dots:
    /// "Icons.close.png" or "defaultUser.png".
    /// </summary>
    [ContentProperty(nameof(Image))]
    public class ImageResourceExtension : IMarkupExtension<ImageSource>
    {
        public string Image { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            var assembly = typeof(ImageResourceExtension).GetTypeInfo().Assembly;
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("." + Image));
            return ImageSource.FromResource(resource, assembly);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
