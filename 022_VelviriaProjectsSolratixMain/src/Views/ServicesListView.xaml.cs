using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for ServicesListView.xaml
    /// </summary>
    public partial class ServicesListView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; layout and bindings are defined there.
        /// </summary>
        public ServicesListView()
        {
            InitializeComponent();
        }
    }
}
