/*
 * A one-way WPF converter that turns DateTime values into their Shamsi text through the
 * ConvertMiladiToShamsi extension and passes every other value through unchanged.
 */
using Velviria.Models.Helpers.Extensions;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Velviria.Modules.Trade.Main.Converters
{
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime time)
            {
                return time.ConvertMiladiToShamsi();
            }
            else
            {
                // A null value, or a value that is already text, reaches the view as it is.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
