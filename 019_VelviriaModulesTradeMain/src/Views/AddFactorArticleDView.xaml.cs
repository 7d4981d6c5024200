/*
 * Code-behind that gives keyboard focus to the products control when the view loads and each time
 * the view model raises PropertyChanged for "RowAdded".
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for AddFactorArticleDView.xaml
/// </summary>
public partial class AddFactorArticleDView : System.Windows.Controls.UserControl
{
    AddFactorArticleDViewModel viewModel;
    public AddFactorArticleDView()
    {
        
        InitializeComponent();
        // DataContext must already be an AddFactorArticleDViewModel when InitializeComponent
        // returns. Otherwise the cast yields null and the next line throws NullReferenceException.
        viewModel = DataContext as AddFactorArticleDViewModel;
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if(e.PropertyName == "RowAdded")
        {
            this.products.Focus();
            Keyboard.Focus(products);
        }
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        this.products.Focus();
        Keyboard.Focus(this.products);
    }
}
