/*
 * Code-behind for the add-customer dialog, which only loads its XAML layout and has no logic of
 * its own.
 */
using Syncfusion.Windows.Shared;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for SimpleModernAddCustomerDView.xaml
/// </summary>
public partial class SimpleModernAddCustomerDView : UserControl
{
    public SimpleModernAddCustomerDView()
    {
        InitializeComponent();
    }
}
