using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for EditArticleDView.xaml
    /// </summary>
    public partial class EditArticleDView : UserControl
    {
        /// <summary>
        /// Loads the XAML; elements declared there exist only after this returns.
        /// </summary>
        public EditArticleDView()
        {
            InitializeComponent();
        }
    }
}
