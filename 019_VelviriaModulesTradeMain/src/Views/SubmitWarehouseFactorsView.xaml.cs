namespace Velviria.Modules.Trade.Main.Views;

public partial class SubmitWarehouseFactorsView : System.Windows.Controls.UserControl
{
    public SubmitWarehouseFactorsView()
    {
        InitializeComponent();
    }
}
