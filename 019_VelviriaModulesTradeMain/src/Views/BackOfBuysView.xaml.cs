namespace Velviria.Modules.Trade.Main.Views;

public partial class BackOfBuysView : System.Windows.Controls.UserControl
{
    public BackOfBuysView()
    {
        InitializeComponent();
    }
}
