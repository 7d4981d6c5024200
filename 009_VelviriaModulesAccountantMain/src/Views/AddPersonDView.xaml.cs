using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for AddPersonDView.xaml
    /// </summary>
    public partial class AddPersonDView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first; the named radio buttons are null until then.
        /// </summary>
        public AddPersonDView()
        {
            InitializeComponent();
        }
    }
}
