using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for DocFilterDView.xaml
    /// </summary>
    public partial class DocFilterDView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public DocFilterDView()
        {
            InitializeComponent();
        }
    }
}
