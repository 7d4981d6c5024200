namespace Velviria.Modules.Trade.Main.Views;

public partial class PreOrderItemsDView : System.Windows.Controls.UserControl
{
    public PreOrderItemsDView()
    {
        InitializeComponent();
    }
}
