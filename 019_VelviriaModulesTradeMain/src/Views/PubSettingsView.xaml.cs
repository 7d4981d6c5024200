namespace Velviria.Modules.Trade.Main.Views;

public partial class PubSettingsView : System.Windows.Controls.UserControl
{
    public PubSettingsView()
    {
        InitializeComponent();
    }
}
