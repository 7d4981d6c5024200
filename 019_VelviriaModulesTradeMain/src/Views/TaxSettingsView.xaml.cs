namespace Velviria.Modules.Trade.Main.Views;

public partial class TaxSettingsView : System.Windows.Controls.UserControl
{
    public TaxSettingsView()
    {
        InitializeComponent();
    }
}
