using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for CodingEditDView.xaml
    /// </summary>
    public partial class CodingEditDView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public CodingEditDView()
        {
            InitializeComponent();
        }
    }
}
