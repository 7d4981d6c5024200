namespace Velviria.Modules.Trade.Main.Views;

public partial class ReOrderFactorsDView : System.Windows.Controls.UserControl
{
    public ReOrderFactorsDView()
    {
        InitializeComponent();
    }
}
