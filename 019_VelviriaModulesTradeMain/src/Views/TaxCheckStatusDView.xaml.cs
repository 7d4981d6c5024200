namespace Velviria.Modules.Trade.Main.Views;

public partial class TaxCheckStatusDView : System.Windows.Controls.UserControl
{
    public TaxCheckStatusDView()
    {
        InitializeComponent();
    }
}
