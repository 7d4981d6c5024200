namespace Velviria.Modules.Trade.Main.Views;

public partial class WarehouseFactorView : System.Windows.Controls.UserControl
{
    public WarehouseFactorView()
    {
        InitializeComponent();
    }
}
