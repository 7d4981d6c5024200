namespace Velviria.Modules.Trade.Main.Views.Sells;

public partial class ExternalFactorsDView : System.Windows.Controls.UserControl
{
    public ExternalFactorsDView()
    {
        InitializeComponent();
    }
}
