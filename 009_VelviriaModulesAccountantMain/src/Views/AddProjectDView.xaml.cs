using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for AddProjectDView.xaml
    /// </summary>
    public partial class AddProjectDView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public AddProjectDView()
        {
            InitializeComponent();
        }
    }
}
