// Stand-in for the PersianToolkit date picker (not served here): a plain WPF date picker holding SelectedDate and the text.
namespace Microsoft.Windows.Controls
{
    public class DatePicker : System.Windows.Controls.DatePicker { }
}
