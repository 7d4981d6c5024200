/*
 * Code-behind of the exchequer filter dialog; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Main.Views
{
    /// <summary>
    /// Interaction logic for ExFilterDView.xaml
    /// </summary>
    public partial class ExFilterDView : UserControl
    {
        public ExFilterDView()
        {
            InitializeComponent();
        }
    }
}
