namespace Velviria.Modules.Trade.Main.Views;

public partial class BuyRequestItemsDView : System.Windows.Controls.UserControl
{
    public BuyRequestItemsDView()
    {
        InitializeComponent();
    }
}
