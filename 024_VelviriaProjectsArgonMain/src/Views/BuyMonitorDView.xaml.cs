using System.Windows.Controls;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class BuyMonitorDView : UserControl
    {
        public BuyMonitorDView()
        {
            InitializeComponent();
        }
    }
}
