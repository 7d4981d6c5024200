/*
 * Code-behind for the service order screen, which only loads its XAML layout and has no logic of
 * its own.
 */
using Velviria.Modules.Trade.Main.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for ServiceOrderView.xaml
/// </summary>
public partial class ServiceOrderView : UserControl
{
    public ServiceOrderView()
    {
        InitializeComponent();
    }
}
