using System.Windows.Controls;

namespace Velviria.Projects.Caldalin.Main.Views;

/// <summary>
/// Interaction logic for CaldalinChargeDView.xaml
/// </summary>
public partial class CaldalinChargeDView : UserControl
{
    /// <summary>
    /// InitializeComponent loads the compiled XAML layout; controls declared there are null until
    /// it runs.
    /// </summary>
    public CaldalinChargeDView()
    {
        InitializeComponent();
    }
}
