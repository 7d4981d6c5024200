/*
 * WPF user control code-behind that only loads its XAML layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Zalviro.Main.Views
{
    /// <summary>
    /// Interaction logic for ImportSellFactorsDView.xaml
    /// </summary>
    public partial class ImportSellFactorsDView : UserControl
    {
        public ImportSellFactorsDView()
        {
            // Named XAML elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
