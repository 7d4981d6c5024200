using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class ReceiveFactorDView : UserControl
    {
        public ReceiveFactorDView()
        {
            InitializeComponent();
        }
    }
}
