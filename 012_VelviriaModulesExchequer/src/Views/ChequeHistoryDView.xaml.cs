using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class ChequeHistoryDView : UserControl
    {
        public ChequeHistoryDView()
        {
            InitializeComponent();
        }
    }
}
