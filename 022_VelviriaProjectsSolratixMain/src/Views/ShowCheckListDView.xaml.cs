/*
 * Only loads the XAML layout of this control and has no logic of its own.
 */
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for ShowCheckListDView.xaml
    /// </summary>
    public partial class ShowCheckListDView : UserControl
    {
        public ShowCheckListDView()
        {
            InitializeComponent();
        }
    }
}
