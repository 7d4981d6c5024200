/*
 * Code-behind for the cashier list dialog, which only loads its XAML layout and has no logic of
 * its own.
 */
using Syncfusion.Windows.Shared;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for SimpleModernCashierListDView.xaml
/// </summary>
public partial class SimpleModernCashierListDView : UserControl
{
    public SimpleModernCashierListDView()
    {
        InitializeComponent();
    }
}
