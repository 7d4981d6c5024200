namespace Velviria.Modules.Trade.Main.Views;

public partial class CashierDailyReportDView : System.Windows.Controls.UserControl
{
    public CashierDailyReportDView()
    {
        InitializeComponent();
    }
}
