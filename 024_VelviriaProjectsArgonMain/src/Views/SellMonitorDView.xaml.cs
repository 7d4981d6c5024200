using System.Windows.Controls;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class SellMonitorDView : UserControl
    {
        public SellMonitorDView()
        {
            InitializeComponent();
        }
    }
}
