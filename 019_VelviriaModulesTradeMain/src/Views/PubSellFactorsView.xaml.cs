namespace Velviria.Modules.Trade.Main.Views;

public partial class PubSellFactorsView : System.Windows.Controls.UserControl
{
    public PubSellFactorsView()
    {
        InitializeComponent();
    }
}
