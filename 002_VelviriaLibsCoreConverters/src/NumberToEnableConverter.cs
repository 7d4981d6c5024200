/*
 * Maps a bound number to a bool that is true only for zero or negative values, the same way in
 * both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Velviria.Libs.Core.Converters
{
    public class NumberToEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = decimal.Parse (value.ToString ());
            // For example "-3" and "0" give true and "5" gives false; text that is not a number
            // makes decimal.Parse throw.
            return val <= 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = decimal.Parse (value.ToString ());
            return val <= 0;
        }
    }
}
