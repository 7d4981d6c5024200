namespace Velviria.Modules.Trade.Main.Views;

public partial class AddTankhahCostDView : System.Windows.Controls.UserControl
{
    public AddTankhahCostDView()
    {
        InitializeComponent();
    }
}
