using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for AutoDocDescDView.xaml
    /// </summary>
    public partial class AutoDocDescDView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public AutoDocDescDView()
        {
            InitializeComponent();
        }
    }
}
