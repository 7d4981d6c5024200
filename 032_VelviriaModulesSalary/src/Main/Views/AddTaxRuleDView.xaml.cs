using System.Windows.Controls;

namespace Velviria.Modules.Salary.Main.Views;
/// <summary>
/// Interaction logic for AddTaxRuleDView.xaml
/// </summary>
public partial class AddTaxRuleDView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; behavior lives in the view model.
    /// </summary>
    public AddTaxRuleDView()
    {
        InitializeComponent();
    }
}
