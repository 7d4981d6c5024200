namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for AddMarketerDView.xaml
/// </summary>
public partial class AddMarketerDView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// The code-behind only loads the XAML and holds no logic.
    /// </summary>
    public AddMarketerDView()
    {
        InitializeComponent();
    }
}
