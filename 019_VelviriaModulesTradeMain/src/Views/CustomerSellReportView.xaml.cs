namespace Velviria.Modules.Trade.Main.Views;

public partial class CustomerSellReportView : System.Windows.Controls.UserControl
{
    public CustomerSellReportView()
    {
        InitializeComponent();
    }
}
