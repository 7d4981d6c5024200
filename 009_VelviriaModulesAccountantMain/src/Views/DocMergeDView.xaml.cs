using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for DocMergeDView.xaml
    /// </summary>
    public partial class DocMergeDView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public DocMergeDView()
        {
            InitializeComponent();
        }
    }
}
