using System;
using System.Globalization;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BelbeVia.Utils.Converters
{
    /// <summary>
    /// Turns the story's video path into a MediaSource for the MediaElement. A captured video's
    /// path comes with the "ms-appdata:///temp/" display prefix, which is taken off here.
    /// </summary>
    public class LocalPathParserVideoConverter : IValueConverter
    {
        const string TempPrefix = "ms-appdata:///temp/";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string path) || string.IsNullOrEmpty(path))
                return null;
            return (MediaSource)(path.StartsWith(TempPrefix) ? path.Substring(TempPrefix.Length) : path);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as MediaSource)?.Path;
        }
    }
}
