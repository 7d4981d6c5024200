using System.Windows.Controls;

namespace Velviria.Modules.Salary.Main.Views;
/// <summary>
/// Interaction logic for PersonelListView.xaml
/// </summary>
public partial class PersonelListView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; the grid is filled through binding.
    /// </summary>
    public PersonelListView()
    {
        InitializeComponent();
    }
}
