using System.Windows.Controls;

namespace Velviria.Projects.Caldalin.Main.Views;

/// <summary>
/// Interaction logic for CaldalinPersonsListView.xaml
/// </summary>
public partial class CaldalinPersonsListView : UserControl
{
    /// <summary>
    /// Named elements from the XAML stay null until InitializeComponent has loaded the layout here.
    /// </summary>
    public CaldalinPersonsListView()
    {
        InitializeComponent();
    }
}
