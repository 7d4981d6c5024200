/*
 * Loads the control's XAML layout and holds no further logic of its own.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for PreSurgeryDView.xaml
    /// </summary>
    public partial class PreSurgeryDView : UserControl
    {
        public PreSurgeryDView()
        {
            InitializeComponent();
        }
    }
}
