namespace Velviria.Modules.Trade.Main.Views;

public partial class ReviewSellReportView : System.Windows.Controls.UserControl
{
    public ReviewSellReportView()
    {
        InitializeComponent();
    }
}
