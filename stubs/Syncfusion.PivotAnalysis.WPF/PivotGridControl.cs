// Stand-in for the Syncfusion WPF pivot grid (not served here): a plain WPF control holding its item source; it computes and draws nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Controls.PivotGrid")]

namespace Syncfusion.Windows.Controls.PivotGrid
{
    public class PivotGridControl : Control
    {
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register(nameof(ItemSource), typeof(object), typeof(PivotGridControl), new PropertyMetadata(null));
        public object ItemSource { get => GetValue(ItemSourceProperty); set => SetValue(ItemSourceProperty, value); }

        public event DataRefreshedEventHandler DataRefreshed;
        public event EventHandler OnDemandCalculationsCompleted;

        // Nothing is computed; a refresh reports itself done.
        public void Refresh()
        {
            DataRefreshed?.Invoke(this, new DataRefreshedArgs());
            OnDemandCalculationsCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void ExpandAllGroup() { }
    }

    public class DataRefreshedArgs : EventArgs { }

    public delegate void DataRefreshedEventHandler(object sender, DataRefreshedArgs e);
}
