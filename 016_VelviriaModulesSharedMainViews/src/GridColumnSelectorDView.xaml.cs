/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Velviria.Modules.Shared.Main.Views
{
    /// <summary>
    /// Interaction logic for GridColumnSelectorDView
    /// </summary>
    public partial class GridColumnSelectorDView : UserControl
    {
        public GridColumnSelectorDView()
        {
            // Builds the control from its XAML; before this call, named elements are null.
            InitializeComponent();
        }
    }
}
