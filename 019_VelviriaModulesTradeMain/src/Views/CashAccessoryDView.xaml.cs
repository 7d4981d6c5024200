namespace Velviria.Modules.Trade.Main.Views;

public partial class CashAccessoryDView : System.Windows.Controls.UserControl
{
    public CashAccessoryDView()
    {
        InitializeComponent();
    }
}
