using System.Windows.Controls;

namespace Velviria.Modules.Salary.Main.Views;
/// <summary>
/// Interaction logic for AddWorkshopDView.xaml
/// </summary>
public partial class AddWorkshopDView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; behavior lives in the view model.
    /// </summary>
    public AddWorkshopDView()
    {
        InitializeComponent();
    }
}
