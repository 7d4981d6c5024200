namespace Velviria.Modules.Trade.Main.Views;

public partial class AddProductDView : System.Windows.Controls.UserControl
{
    public AddProductDView()
    {
        InitializeComponent();
    }
}
