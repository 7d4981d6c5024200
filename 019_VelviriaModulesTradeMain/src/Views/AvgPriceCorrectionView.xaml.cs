using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class AvgPriceCorrectionView : System.Windows.Controls.UserControl
{
    public AvgPriceCorrectionView()
    {
        InitializeComponent();
    }

    // ListBox.SelectedItems can't be bound, so the selection is copied to the view model here.
    private void ProductsList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (DataContext is not AvgPriceCorrectionViewModel vm)
            return;
        vm.SelectedProducts.Clear();
        foreach (var item in productsList.SelectedItems)
            vm.SelectedProducts.Add(item);
    }
}
