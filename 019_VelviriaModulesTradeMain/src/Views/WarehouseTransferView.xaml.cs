namespace Velviria.Modules.Trade.Main.Views;

public partial class WarehouseTransferView : System.Windows.Controls.UserControl
{
    public WarehouseTransferView()
    {
        InitializeComponent();
    }
}
