/*
 * Code-behind for a WPF UserControl; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Velviria.Modules.Salary.Views
{
    public partial class ShiftListView : UserControl
    {
        public ShiftListView()
        {
            InitializeComponent();
        }
    }
}
