using System.Windows.Controls;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class ReceiveMonitorDView : UserControl
    {
        public ReceiveMonitorDView()
        {
            InitializeComponent();
        }
    }
}
