using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for AddRoleDView.xaml
    /// </summary>
    public partial class AddRoleDView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public AddRoleDView()
        {
            InitializeComponent();
        }
    }
}
