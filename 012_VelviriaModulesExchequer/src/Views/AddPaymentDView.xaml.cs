using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class AddPaymentDView : UserControl
    {
        public AddPaymentDView()
        {
            InitializeComponent();
        }
    }
}
