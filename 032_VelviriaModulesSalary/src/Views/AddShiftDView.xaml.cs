/*
 * WPF UserControl with no logic beyond loading its XAML in the constructor.
 */
using System.Windows.Controls;

namespace Velviria.Modules.Salary.Views
{
    public partial class AddShiftDView : UserControl
    {
        public AddShiftDView()
        {
            InitializeComponent();
        }
    }
}
