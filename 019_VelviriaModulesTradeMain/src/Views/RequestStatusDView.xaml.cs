namespace Velviria.Modules.Trade.Main.Views;

public partial class RequestStatusDView : System.Windows.Controls.UserControl
{
    public RequestStatusDView()
    {
        InitializeComponent();
    }
}
