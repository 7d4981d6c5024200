using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Velviria.Libs.Core.Converters
{
    public class ReverseBoolToVisConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that does not parse as "true" or "false", including an empty string, falls
            // through to Visible.
            if (bool.TryParse (value.ToString (), out var val))
            {
                if (val)
                {
                    // Only a value that parses as true is hidden.
                    return Visibility.Collapsed;
                }
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (bool.TryParse (value.ToString (), out var val))
            {
                if (val)
                {
                    // This mirrors Convert in reverse, so true maps back to Collapsed and
                    // everything else to Visible.
                    return Visibility.Collapsed;
                }
            }

            return Visibility.Visible;
        }
    }
}
