/*
 * Code-behind for a dialog view; it only calls InitializeComponent.
 */
using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class AddCostCenterDView : UserControl
{
    public AddCostCenterDView()
    {
        InitializeComponent();
    }
}
