namespace Velviria.Modules.Trade.Main.Views;

public partial class PubManagementView : System.Windows.Controls.UserControl
{
    public PubManagementView()
    {
        InitializeComponent();
    }
}
