/*
 * Code-behind of the check preview dialog; it only loads its XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Main.Views
{
    /// <summary>
    /// Interaction logic for CheckPreviewDView.xaml
    /// </summary>
    public partial class CheckPreviewDView : UserControl
    {
        public CheckPreviewDView()
        {
            InitializeComponent();
        }
    }
}
