namespace Velviria.Modules.Trade.Main.Views;

public partial class SelectDateDView : System.Windows.Controls.UserControl
{
    public SelectDateDView()
    {
        InitializeComponent();
    }
}
