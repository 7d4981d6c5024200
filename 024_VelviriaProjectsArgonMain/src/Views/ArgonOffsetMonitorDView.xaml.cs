/*
 * Code-behind for the offset monitor dialog just builds the XAML content; its behaviour lives in
 * the XAML and its view model.
 */
using System.Windows;
using System.Windows.Controls;
using Velviria.Projects.Argon.Main.ViewModels;
using Velviria.Models.Dtos;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class ArgonOffsetMonitorDView : UserControl
    {
        public ArgonOffsetMonitorDView()
        {
            InitializeComponent();
        }
    }
}
