namespace Velviria.Modules.Trade.Main.Views;

public partial class CashierDailyReportView : System.Windows.Controls.UserControl
{
    public CashierDailyReportView()
    {
        InitializeComponent();
    }
}
