/*
 * Code-behind for the pre-orders screen, which only loads its XAML layout and has no logic of its
 * own.
 */
using System.Windows.Controls;
using Velviria.Modules.Trade.Main.ViewModels;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for SellPreOrdersView.xaml
/// </summary>
public partial class SellPreOrdersView : UserControl
{
    public SellPreOrdersView()
    {
        InitializeComponent();
    }
}
