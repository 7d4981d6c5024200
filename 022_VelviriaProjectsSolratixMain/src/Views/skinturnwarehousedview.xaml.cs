/*
 * Code-behind that only loads the control's XAML in its constructor and adds no behaviour of its
 * own.
 */
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views;
/// <summary>
/// Interaction logic for SkinTurnWarehouseDView.xaml
/// </summary>
public partial class SkinTurnWarehouseDView : UserControl
{
    public SkinTurnWarehouseDView()
    {
        InitializeComponent();
    }
}
