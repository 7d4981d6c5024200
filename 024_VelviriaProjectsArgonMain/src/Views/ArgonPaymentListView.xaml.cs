/*
 * Code-behind for the payment list view only builds its XAML content; no paging code runs here.
 */
using System.Windows;
using System.Windows.Controls;
using Velviria.Projects.Argon.Main.ViewModels;
using Velviria.Models.Dtos;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class ArgonPaymentListView : UserControl
    {
        public ArgonPaymentListView()
        {
            InitializeComponent();
        }
    }
}
