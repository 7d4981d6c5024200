using System.Windows.Controls;

namespace Velviria.Modules.Salary.Main.Views;
/// <summary>
/// Interaction logic for PersonelTerafficDView.xaml
/// </summary>
public partial class PersonelTerafficDView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; behavior lives in the view model.
    /// </summary>
    public PersonelTerafficDView()
    {
        InitializeComponent();
    }
}
