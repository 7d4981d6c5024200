namespace Velviria.Modules.Trade.Main.Views;

public partial class UncompleteOrdersView : System.Windows.Controls.UserControl
{
    public UncompleteOrdersView()
    {
        InitializeComponent();
    }
}
