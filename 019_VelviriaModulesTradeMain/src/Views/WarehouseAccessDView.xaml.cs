namespace Velviria.Modules.Trade.Main.Views;

public partial class WarehouseAccessDView : System.Windows.Controls.UserControl
{
    public WarehouseAccessDView()
    {
        InitializeComponent();
    }
}
