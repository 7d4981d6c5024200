using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for SellHavaleView.xaml
/// </summary>
public partial class SellHavaleView : UserControl
{
    /// <summary>
    /// All content comes from the XAML: a persons drop-down above a data grid.
    /// </summary>
    public SellHavaleView()
    {
        InitializeComponent();
    }
}
