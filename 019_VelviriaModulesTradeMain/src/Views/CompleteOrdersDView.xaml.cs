namespace Velviria.Modules.Trade.Main.Views;

public partial class CompleteOrdersDView : System.Windows.Controls.UserControl
{
    public CompleteOrdersDView()
    {
        InitializeComponent();
    }
}
