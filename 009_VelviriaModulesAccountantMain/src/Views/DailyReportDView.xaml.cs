using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for DailyReportDView.xaml
    /// </summary>
    public partial class DailyReportDView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public DailyReportDView()
        {
            InitializeComponent();
        }
    }
}
