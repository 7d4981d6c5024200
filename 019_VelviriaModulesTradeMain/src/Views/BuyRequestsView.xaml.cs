namespace Velviria.Modules.Trade.Main.Views;

public partial class BuyRequestsView : System.Windows.Controls.UserControl
{
    public BuyRequestsView()
    {
        InitializeComponent();
    }
}
