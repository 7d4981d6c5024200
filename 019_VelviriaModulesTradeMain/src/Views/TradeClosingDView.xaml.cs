namespace Velviria.Modules.Trade.Main.Views;

public partial class TradeClosingDView : System.Windows.Controls.UserControl
{
    public TradeClosingDView()
    {
        InitializeComponent();
    }
}
