/*
 * Code-behind that adds no logic beyond loading the view's XAML through InitializeComponent.
 */
using Velviria.Modules.Accountant.Main.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class AccPLView : UserControl
{
    public AccPLView()
    {
        InitializeComponent();
    }

}
