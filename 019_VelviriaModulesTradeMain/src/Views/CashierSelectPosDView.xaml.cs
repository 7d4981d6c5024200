namespace Velviria.Modules.Trade.Main.Views;

public partial class CashierSelectPosDView : System.Windows.Controls.UserControl
{
    public CashierSelectPosDView()
    {
        InitializeComponent();
    }
}
