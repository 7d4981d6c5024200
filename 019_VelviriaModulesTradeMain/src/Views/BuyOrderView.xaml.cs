namespace Velviria.Modules.Trade.Main.Views;

public partial class BuyOrderView : System.Windows.Controls.UserControl
{
    public BuyOrderView()
    {
        InitializeComponent();
    }
}
