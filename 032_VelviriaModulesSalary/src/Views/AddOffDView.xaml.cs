/*
 * WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Velviria.Modules.Salary.Views
{
    public partial class AddOffDView : UserControl
    {
        public AddOffDView()
        {
            InitializeComponent();
        }
    }
}
