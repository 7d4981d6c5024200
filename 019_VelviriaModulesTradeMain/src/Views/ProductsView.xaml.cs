using Velviria.Models.Entities;
using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class ProductsView : System.Windows.Controls.UserControl
{
    public ProductsView()
    {
        InitializeComponent();
        // A tree view's selection cannot be bound, so the chosen group is handed over here.
        cats.SelectedItemChanged += (s, e) => ((ProductsViewModel)DataContext).Cat = e.NewValue as TrCats;
    }
}
