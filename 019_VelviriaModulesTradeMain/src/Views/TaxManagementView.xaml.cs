namespace Velviria.Modules.Trade.Main.Views;

public partial class TaxManagementView : System.Windows.Controls.UserControl
{
    public TaxManagementView()
    {
        InitializeComponent();
    }
}
