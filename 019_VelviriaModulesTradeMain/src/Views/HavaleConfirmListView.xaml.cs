namespace Velviria.Modules.Trade.Main.Views;

public partial class HavaleConfirmListView : System.Windows.Controls.UserControl
{
    public HavaleConfirmListView()
    {
        InitializeComponent();
    }
}
