using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Common
{
    /// <summary>
    /// Image from the app's bundled files, by file name.
    /// </summary>
    [ContentProperty(nameof(Path))]
    public class ThemedResource : IMarkupExtension<ImageSource>
    {
        public string Path { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider) => ImageSource.FromFile(Path);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
