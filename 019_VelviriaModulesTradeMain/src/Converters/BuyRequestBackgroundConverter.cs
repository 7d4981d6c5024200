/*
 * A one-way WPF value converter that turns a true/false value into a light blue or light pink
 * background brush for a buy-request display.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Velviria.Modules.Trade.Main.Converters
{
    public class BuyRequestBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value's text form is parsed, so a bool or the strings "True" and "true" give
            // blue, while false, null and any text that is not a bool all fall through to pink.
            if (bool.TryParse(value?.ToString(), out bool val))
            {
                if (val)
                {
                    return new SolidColorBrush(Colors.LightBlue);
                }
                else
                {
                    return new SolidColorBrush(Colors.LightPink);
                }
            }
            else
            {
                return new SolidColorBrush(Colors.LightPink);
            }
        }

        /// <summary>
        /// Only Convert is supported, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
