/*
 * Constructor of this WPF UserControl only loads the content declared in its XAML.
 */
using System.Windows.Controls;

namespace Velviria.Modules.Salary.Views
{
    public partial class PersonelPaySlipDView : UserControl
    {
        public PersonelPaySlipDView()
        {
            InitializeComponent();
        }
    }
}
