using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for HolidaysDView.xaml
    /// </summary>
    public partial class HolidaysDView : UserControl
    {
        public HolidaysDView()
        {
            InitializeComponent();
        }
    }
}
