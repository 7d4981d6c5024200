using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class PaidChequesVosulDView : UserControl
    {
        public PaidChequesVosulDView()
        {
            InitializeComponent();
        }
    }
}
