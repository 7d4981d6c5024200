/*
 * Loads the control's XAML layout and adds no logic of its own.
 */
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for PostUpCheckListDView.xaml
    /// </summary>
    public partial class PostUpCheckListDView : UserControl
    {
        public PostUpCheckListDView()
        {
            InitializeComponent();
        }
    }
}
