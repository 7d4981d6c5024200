namespace Velviria.Modules.Trade.Main.Views;

public partial class PriceChangerDView : System.Windows.Controls.UserControl
{
    public PriceChangerDView()
    {
        InitializeComponent();
    }
}
