using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for SurgeryReportDView.xaml
    /// </summary>
    public partial class SurgeryReportDView : UserControl
    {
        public SurgeryReportDView()
        {
            InitializeComponent();
        }
    }
}
