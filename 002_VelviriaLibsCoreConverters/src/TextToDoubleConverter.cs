/*
 * Turns typed text into a number for a binding, replacing a slash or an Arabic decimal separator
 * with a dot before an invariant-culture parse. A trailing dot is kept by returning a formatted
 * string, so a value mid-entry survives.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Velviria.Libs.Core.Converters
{
    public class TextToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strValue = value?.ToString ();
            if (string.IsNullOrEmpty (strValue))
            {
                return 0;
            }

            // A separator at position 0 is left alone, so "/5" fails to parse and gives 0.
            if (strValue.IndexOf ('/') > 0)
            {
                strValue = strValue.Replace ('/', '.');
            }

            if (strValue.IndexOf ('٫') > 0)
            {
                strValue = strValue.Replace ('٫', '.');
            }

            // Commas count as group separators here, so "1,5" parses as 15.
            if (double.TryParse (strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var d))
            {
                // For "3." the parse gives 3 and "#.0" returns the string "3.0".
                if (strValue.Last () == '.')
                {
                    return Math.Round (d, 2).ToString ("#.0");
                }

                else
                {
                    return d;
                }
            }
            else
            {
                return System.Convert.ToDouble (0);
            }
        }

        /// <summary>
        /// Same steps as Convert, except the Arabic separator is not replaced.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strValue = value?.ToString ();
            if (string.IsNullOrEmpty (strValue))
            {
                return 0;
            }

            if (strValue.IndexOf ('/') > 0)
            {
                strValue = strValue.Replace ('/', '.');
            }

            if (double.TryParse (strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var d))
            {
                if (strValue.Last () == '.')
                {
                    return Math.Round (d, 2).ToString ("#.0");
                }

                else
                {
                    return d;
                }
            }
            else
            {
                return System.Convert.ToDouble (0);
            }
        }
    }
}
