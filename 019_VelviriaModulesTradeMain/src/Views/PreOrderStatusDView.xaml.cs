namespace Velviria.Modules.Trade.Main.Views;

public partial class PreOrderStatusDView : System.Windows.Controls.UserControl
{
    public PreOrderStatusDView()
    {
        InitializeComponent();
    }
}
