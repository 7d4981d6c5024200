/*
 * Code-behind for a WPF user control that only loads its XAML layout and adds no behaviour of its
 * own.
 */
using Velviria.Models.Enums;
using Velviria.Modules.Accountant.Data.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for TransferDocsDView.xaml
    /// </summary>
    public partial class TransferDocsDView : UserControl
    {
        public TransferDocsDView()
        {
            // Builds the controls declared in the markup, so any code that uses them must come
            // after this call.
            InitializeComponent();
        }
    }

}
