using System.Windows.Controls;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class PaymentCompareDView : UserControl
    {
        public PaymentCompareDView()
        {
            InitializeComponent();
        }
    }
}
