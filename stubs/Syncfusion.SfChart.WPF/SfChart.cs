// Stand-in for the Syncfusion WPF chart (not served here): a plain WPF control holding its series and axes; it draws nothing.
// The events are for XAML handlers; with nothing drawn, nothing raises them.
#pragma warning disable CS0067
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Charts")]

namespace Syncfusion.UI.Xaml.Charts
{
    [ContentProperty(nameof(Series))]
    public class SfChart : Control
    {
        public ObservableCollection<ChartSeries> Series { get; } = new();
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public event ChartSelectionChangedEventHandler SelectionChanged;
    }

    public abstract class ChartSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), new PropertyMetadata(null));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
    }

    public class PieSeries : ChartSeries { }

    public class ChartAxis : Control
    {
        public event LabelCreatedEventHandler LabelCreated;
    }

    public class CategoryAxis : ChartAxis { }

    public class ChartAxisLabel
    {
        public double Position { get; set; }
        public object LabelContent { get; set; }
    }

    public class LabelCreatedEventArgs : EventArgs
    {
        public LabelCreatedEventArgs(ChartAxisLabel axisLabel) { AxisLabel = axisLabel; }
        public ChartAxisLabel AxisLabel { get; }
    }

    public class ChartSelectionChangedEventArgs : EventArgs
    {
        public object NewPointInfo { get; set; }
    }

    public delegate void LabelCreatedEventHandler(object sender, LabelCreatedEventArgs e);
    public delegate void ChartSelectionChangedEventHandler(object sender, ChartSelectionChangedEventArgs e);
}
