using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelbeVia.Utils.Converters
{
    /// <summary>
    /// Turns a picture given as an address or file path into an ImageSource; an ImageSource passes
    /// as is, and an empty value gives none, so the image shows its default.
    /// </summary>
    public class AvatarParserConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string path)
                return string.IsNullOrEmpty(path) ? null : (ImageSource)path;
            return value as ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
