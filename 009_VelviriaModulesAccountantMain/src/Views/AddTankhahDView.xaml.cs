using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for AddTankhahDView.xaml
    /// </summary>
    public partial class AddTankhahDView : UserControl
    {
        /// <summary>
        /// InitializeComponent creates the accounts and persons drop-downs declared in XAML.
        /// </summary>
        public AddTankhahDView()
        {
            InitializeComponent();
        }
    }
}
