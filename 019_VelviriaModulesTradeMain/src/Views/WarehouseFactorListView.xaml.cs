namespace Velviria.Modules.Trade.Main.Views;

public partial class WarehouseFactorListView : System.Windows.Controls.UserControl
{
    public WarehouseFactorListView()
    {
        InitializeComponent();
    }
}
