/*
 * Code-behind for the collective discrepancy dialog only builds the XAML content; the dialog's
 * behaviour is left to the XAML and its view model.
 */
using System.Windows;
using System.Windows.Controls;
using Velviria.Projects.Argon.Main.ViewModels;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Syncfusion.UI.Xaml.Controls.DataPager;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class ArgonCollectiveDiscrepancyDView : UserControl
    {
        public ArgonCollectiveDiscrepancyDView()
        {
            InitializeComponent();
        }
    }
}
