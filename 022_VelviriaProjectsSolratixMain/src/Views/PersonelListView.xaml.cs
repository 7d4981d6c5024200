using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for PersonelListView.xaml
    /// </summary>
    public partial class PersonelListView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; layout and bindings are defined there.
        /// </summary>
        public PersonelListView()
        {
            InitializeComponent();
        }
    }
}
