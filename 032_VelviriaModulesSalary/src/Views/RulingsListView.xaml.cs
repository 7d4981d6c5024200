/*
 * WPF UserControl code-behind that does nothing beyond loading its XAML layout.
 */
using System.Windows.Controls;

namespace Velviria.Modules.Salary.Views
{
    public partial class RulingsListView : UserControl
    {
        public RulingsListView()
        {
            InitializeComponent();
        }
    }
}
