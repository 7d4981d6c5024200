namespace Velviria.Modules.Trade.Main.Views;

public partial class WarehousesView : System.Windows.Controls.UserControl
{
    public WarehousesView()
    {
        InitializeComponent();
    }
}
