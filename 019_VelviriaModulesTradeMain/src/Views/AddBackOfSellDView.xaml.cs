namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for AddBackOfSellDView.xaml
/// </summary>
public partial class AddBackOfSellDView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// The code-behind only loads the XAML and holds no logic.
    /// </summary>
    public AddBackOfSellDView()
    {
        InitializeComponent();
    }
}
