namespace Velviria.Modules.Trade.Main.Views;

public partial class BackOfBuyListView : System.Windows.Controls.UserControl
{
    public BackOfBuyListView()
    {
        InitializeComponent();
    }
}
