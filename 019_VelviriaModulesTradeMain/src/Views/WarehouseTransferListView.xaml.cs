namespace Velviria.Modules.Trade.Main.Views;

public partial class WarehouseTransferListView : System.Windows.Controls.UserControl
{
    public WarehouseTransferListView()
    {
        InitializeComponent();
    }
}
