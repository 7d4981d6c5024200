namespace Velviria.Modules.Trade.Main.Views;

public partial class BuyHavaleListView : System.Windows.Controls.UserControl
{
    public BuyHavaleListView()
    {
        InitializeComponent();
    }
}
