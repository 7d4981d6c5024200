/*
 * Loads the control's XAML layout through InitializeComponent and adds no logic of its own.
 */
using System.Windows.Controls;
using Velviria.Modules.Accountant.Main.ViewModels;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for CodingView.xaml
    /// </summary>
    public partial class CodingView : UserControl
    {
        public CodingView()
        {
            InitializeComponent();
        }

    }
}
