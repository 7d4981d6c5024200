namespace Velviria.Modules.Trade.Main.Views;

public partial class BreakingReportWindowView : System.Windows.Window
{
    public BreakingReportWindowView()
    {
        InitializeComponent();
    }
}
