using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for AddPostUpDView.xaml
    /// </summary>
    public partial class AddPostUpDView : UserControl
    {
        /// <summary>
        /// Only loads the XAML. Opening this screen requires the ADD_POSTUP flag.
        /// </summary>
        public AddPostUpDView()
        {
            InitializeComponent();
        }
    }
}
