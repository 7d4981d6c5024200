using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for CostCentersView.xaml
    /// </summary>
    public partial class CostCentersView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public CostCentersView()
        {
            InitializeComponent();
        }
    }
}
