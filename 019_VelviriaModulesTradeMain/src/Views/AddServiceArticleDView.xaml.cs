namespace Velviria.Modules.Trade.Main.Views;

public partial class AddServiceArticleDView : System.Windows.Controls.UserControl
{
    public AddServiceArticleDView()
    {
        InitializeComponent();
    }
}
