namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for AddProductCatDView.xaml
/// </summary>
public partial class AddProductCatDView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// The code-behind only loads the XAML and holds no logic.
    /// </summary>
    public AddProductCatDView()
    {
        InitializeComponent();
    }
}
