/*
 * Code-behind for a WPF UserControl; construction just loads the XAML markup.
 */
using System.Windows.Controls;

namespace Velviria.Modules.Salary.Views
{
    public partial class AddRulingDView : UserControl
    {
        public AddRulingDView()
        {
            InitializeComponent();
        }
    }
}
