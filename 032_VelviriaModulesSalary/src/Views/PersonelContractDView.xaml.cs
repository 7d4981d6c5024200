/*
 * WPF UserControl code-behind; InitializeComponent in the constructor loads the XAML-declared
 * element tree.
 */
using System.Windows.Controls;

namespace Velviria.Modules.Salary.Views
{
    public partial class PersonelContractDView : UserControl
    {
        public PersonelContractDView()
        {
            InitializeComponent();
        }
    }
}
