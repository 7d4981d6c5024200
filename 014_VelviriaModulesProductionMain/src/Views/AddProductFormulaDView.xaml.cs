/*
 * Code-behind for a WPF user control that adds no behaviour of its own; its constructor only
 * builds the visual tree declared in the matching XAML.
 */
using Velviria.Models.Entities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Production.Main.Views
{
    /// <summary>
    /// Interaction logic for AddProductFormulaDView.xaml
    /// </summary>
    public partial class AddProductFormulaDView : UserControl
    {
        public AddProductFormulaDView()
        {
            // InitializeComponent is generated from the XAML, so fields for named elements in the
            // markup stay null until it has run.
            InitializeComponent();
        }
    }
}
