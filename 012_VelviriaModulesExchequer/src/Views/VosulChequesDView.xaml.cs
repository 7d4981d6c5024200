using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class VosulChequesDView : UserControl
    {
        public VosulChequesDView()
        {
            InitializeComponent();
        }
    }
}
