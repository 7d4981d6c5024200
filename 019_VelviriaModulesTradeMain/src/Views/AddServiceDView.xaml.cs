namespace Velviria.Modules.Trade.Main.Views;

public partial class AddServiceDView : System.Windows.Controls.UserControl
{
    public AddServiceDView()
    {
        InitializeComponent();
    }
}
