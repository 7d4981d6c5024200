namespace Velviria.Modules.Trade.Main.Views;

public partial class BuyHavaleConfirmListView : System.Windows.Controls.UserControl
{
    public BuyHavaleConfirmListView()
    {
        InitializeComponent();
    }
}
