using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class OwdatChequesDView : UserControl
    {
        public OwdatChequesDView()
        {
            InitializeComponent();
        }
    }
}
