using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for ClosingDView.xaml
    /// </summary>
    public partial class ClosingDView : UserControl
    {
        /// <summary>
        /// InitializeComponent creates the accounts drop-down declared in the XAML.
        /// </summary>
        public ClosingDView()
        {
            InitializeComponent();
        }
    }
}
