using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class TankhahCostDView : UserControl
{
    public TankhahCostDView()
    {
        InitializeComponent();
    }
}
