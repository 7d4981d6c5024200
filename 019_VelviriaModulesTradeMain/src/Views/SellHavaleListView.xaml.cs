namespace Velviria.Modules.Trade.Main.Views;

public partial class SellHavaleListView : System.Windows.Controls.UserControl
{
    public SellHavaleListView()
    {
        InitializeComponent();
    }
}
