using System.Windows.Controls;

namespace Velviria.Modules.Salary.Main.Views;
/// <summary>
/// Interaction logic for EditPersonelDView.xaml
/// </summary>
public partial class EditPersonelDView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; all logic sits elsewhere.
    /// </summary>
    public EditPersonelDView()
    {
        InitializeComponent();
    }
}
