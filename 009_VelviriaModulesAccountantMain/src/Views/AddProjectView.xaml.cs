using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for AddProjectView.xaml
    /// </summary>
    public partial class AddProjectView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public AddProjectView()
        {
            InitializeComponent();
        }
    }
}
