namespace Velviria.Modules.Trade.Main.Views;

public partial class BackOfSellsView : System.Windows.Controls.UserControl
{
    public BackOfSellsView()
    {
        InitializeComponent();
    }
}
