using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class TotalBalanceDView : UserControl
{
    public TotalBalanceDView()
    {
        InitializeComponent();
    }
}
