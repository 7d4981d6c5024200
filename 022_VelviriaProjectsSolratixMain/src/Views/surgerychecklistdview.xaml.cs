/*
 * Loads the control's XAML in its constructor; the code-behind adds nothing else.
 */
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views;
/// <summary>
/// Interaction logic for SurgeryCheckListDView.xaml
/// </summary>
public partial class SurgeryCheckListDView : UserControl{
public SurgeryCheckListDView() {
		InitializeComponent();
	}
}
