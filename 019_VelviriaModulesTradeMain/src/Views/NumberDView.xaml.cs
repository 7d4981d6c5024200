namespace Velviria.Modules.Trade.Main.Views;

public partial class NumberDView : System.Windows.Controls.UserControl
{
    public NumberDView()
    {
        InitializeComponent();
    }
}
