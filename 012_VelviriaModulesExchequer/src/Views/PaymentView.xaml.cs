using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class PaymentView : UserControl
    {
        public PaymentView()
        {
            InitializeComponent();
        }
    }
}
