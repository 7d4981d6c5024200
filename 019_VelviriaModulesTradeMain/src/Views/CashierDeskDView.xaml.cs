namespace Velviria.Modules.Trade.Main.Views;

public partial class CashierDeskDView : System.Windows.Controls.UserControl
{
    public CashierDeskDView()
    {
        InitializeComponent();
    }
}
