// Stand-in for the Syncfusion WPF input controls (not served here): SfTextBoxExt is a plain WPF text box, SfTimePicker holds its value and reports changes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Controls.Input")]

namespace Syncfusion.Windows.Controls.Input
{
    public class SfTextBoxExt : TextBox { }

    public class SfTimePicker : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(DateTime?), typeof(SfTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((SfTimePicker)d).ValueChanged?.Invoke(d, e)));

        public DateTime? Value { get => (DateTime?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        // Handlers take (DependencyObject, DependencyPropertyChangedEventArgs).
        public event PropertyChangedCallback ValueChanged;
    }
}
