/*
 * Code-behind for a WPF user control with no logic beyond loading its XAML markup.
 */
using Velviria.Models.Entities;
using System.Windows.Controls;

namespace Velviria.Modules.Production.Main.Views
{
    /// <summary>
    /// Interaction logic for ProductionFilterDView.xaml
    /// </summary>
    public partial class ProductionFilterDView : UserControl
    {
        public ProductionFilterDView()
        {
            // Builds the element tree from the markup and assigns any named elements to their
            // fields.
            InitializeComponent();
        }
    }
}
