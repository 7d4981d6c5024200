/*
 * WPF value converter that shows a panel only for the active report filter type, and maps a bool
 * binding back to a filter type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Accountant.Main.Converters
{
    class FilterTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both the value and the parameter must be ReportFilterTypes, so an active ByNumber
            // with parameter ByDate gives Collapsed.
            if (value is ReportFilterTypes activeType && parameter is ReportFilterTypes panelType)
                return activeType == panelType ? Visibility.Visible : Visibility.Collapsed;

            // Any other value or parameter, including null, hides the panel.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-bool input falls back to ByDate.
            if (!(value is bool result)) return ReportFilterTypes.ByDate;
                // A bool input returns the parameter's own type when it is ByDate or ByNumber, and
                // any other type falls through to ByDate.
                if ((ReportFilterTypes)parameter == ReportFilterTypes.ByDate)
                {
                    return ReportFilterTypes.ByDate;
                }
              else if ((ReportFilterTypes)parameter == ReportFilterTypes.ByNumber)
                {
                    return ReportFilterTypes.ByNumber;
                }


            return ReportFilterTypes.ByDate;
        }

    }
}
