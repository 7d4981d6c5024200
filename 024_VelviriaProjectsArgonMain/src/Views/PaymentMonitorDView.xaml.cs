using System.Windows.Controls;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class PaymentMonitorDView : UserControl
    {
        public PaymentMonitorDView()
        {
            InitializeComponent();
        }
    }
}
