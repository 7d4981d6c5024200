namespace Velviria.Modules.Trade.Main.Views;

public partial class AddWarehouseDView : System.Windows.Controls.UserControl
{
    public AddWarehouseDView()
    {
        InitializeComponent();
    }
}
