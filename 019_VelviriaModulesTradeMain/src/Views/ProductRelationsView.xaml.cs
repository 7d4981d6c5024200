namespace Velviria.Modules.Trade.Main.Views;

public partial class ProductRelationsView : System.Windows.Controls.UserControl
{
    public ProductRelationsView()
    {
        InitializeComponent();
    }
}
