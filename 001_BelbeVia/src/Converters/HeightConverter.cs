/*
 * Multiplies a numeric binding value by a factor parsed from the converter parameter; converting
 * back returns the value unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelbeVia.Converters
{
    public class HeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsed with en-US culture so "0.5" means a half on any device; a missing or
            // unparsable parameter falls back to 0.83, e.g. 200 becomes 166.
            if (double.TryParse((string)parameter, NumberStyles.Any, new CultureInfo("en-us"), out var dblparam))
                return (double)value * dblparam;
            else
                return (double)value * 0.83;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
