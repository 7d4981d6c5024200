using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for CodingTreeDView.xaml
    /// </summary>
    public partial class CodingTreeDView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public CodingTreeDView()
        {
            InitializeComponent();
        }
    }
}
