using System.Windows.Controls;

namespace Velviria.Main.Launcher.Views
{
    /// <summary>
    /// Interaction logic for SaleMaliDView.xaml
    /// </summary>
    public partial class SaleMaliDView : UserControl
    {
        public SaleMaliDView()
        {
            // Loads the XAML markup; the view needs no other setup here.
            InitializeComponent();
        }
    }
}
