/*
 * Code-behind whose constructor builds the control's elements from its XAML markup.
 */
using System.Windows.Controls;

namespace Velviria.Modules.Salary.Views
{
    public partial class PaySlipView : UserControl
    {
        public PaySlipView()
        {
            InitializeComponent();
        }
    }
}
