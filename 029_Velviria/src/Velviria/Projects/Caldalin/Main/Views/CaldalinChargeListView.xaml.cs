using System.Windows.Controls;

namespace Velviria.Projects.Caldalin.Main.Views;

/// <summary>
/// Interaction logic for CaldalinChargeListView.xaml
/// </summary>
public partial class CaldalinChargeListView : UserControl
{
    /// <summary>
    /// Each instance builds its own layout through InitializeComponent, so named XAML elements
    /// exist only afterwards.
    /// </summary>
    public CaldalinChargeListView()
    {
        InitializeComponent();
    }
}
