namespace Velviria.Modules.Trade.Main.Views;

public partial class BuyHavaleView : System.Windows.Controls.UserControl
{
    public BuyHavaleView()
    {
        InitializeComponent();
    }
}
