/*
 * Code-behind for a WPF user control whose constructor only loads the layout declared in its XAML.
 */
using Velviria.Models.Entities;
using System.Windows.Controls;

namespace Velviria.Modules.Production.Main.Views
{
    /// <summary>
    /// Interaction logic for ProductFormulasView.xaml
    /// </summary>
    public partial class ProductFormulasView : UserControl
    {
        public ProductFormulasView()
        {
            // Loads and connects the XAML-declared content; remove it and the control shows
            // nothing.
            InitializeComponent();
        }
    }
}
