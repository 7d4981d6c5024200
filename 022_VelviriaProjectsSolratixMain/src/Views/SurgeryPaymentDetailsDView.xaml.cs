using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for SurgeryPaymentDetailsDView.xaml
    /// </summary>
    public partial class SurgeryPaymentDetailsDView : UserControl
    {
        public SurgeryPaymentDetailsDView()
        {
            InitializeComponent();
        }
    }
}
