/*
 * One editable row of a per-service consumption list. Each row holds a warehouse, a category, a
 * product, a service, a unit and an amount. The constructor receives every warehouse, category and
 * product up front. Choosing a category rebuilds the Products list from the full product list, so
 * the product choices always follow the current Cat.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Models.Entities;
using Velviria.Projects.Solratix.Data.Dtos;
using Prism.Mvvm;

namespace Velviria.Projects.Solratix.Main.ViewModels;

public class ServiceConsumeModel : BindableBase
{
    /// <summary>
    /// The constructor copies the full product list here; it is the only source the Cat setter
    /// filters from.
    /// </summary>
    private List<TrProducts> allProducts = new ();
    private TrWarehouses warehouse;
    private TrCats cat;
    private TrProducts product;
    private AkServices service;
    private string unit;
    private decimal amount;
    public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new ObservableCollection<TrWarehouses>();
    public ObservableCollection<TrCats> Cats { get; set; } = new ObservableCollection<TrCats>();
    public ObservableCollection<TrProducts> Products { get; set; } = new ObservableCollection<TrProducts>();
    public decimal Amount
    {
        get { return amount; }
        set { SetProperty(ref amount, value); }
    }

    public string Unit
    {
        get { return unit; }
        set { SetProperty(ref unit, value); }
    }

    public AkServices Service
    {
        get { return service; }
        set { SetProperty(ref service, value); }
    }

    public TrProducts Product
    {
        get { return product; }
        set { SetProperty(ref product, value); }
    }

    public TrCats Cat
    {
        get { return cat; }
        set
        {
            // Products is cleared and refilled on every assignment, even when the same category is
            // set again, because the SetProperty result is not checked. Setting a category with Id
            // 5 leaves only products whose CatId is 5; setting null leaves the list empty.
            SetProperty(ref cat, value);
            Products.Clear();
            if (value != null)
                Products.AddRange(allProducts.Where(a => a.CatId == value.Id));
        }
    }

    public TrWarehouses Warehouse
    {
        get { return warehouse; }
        set { SetProperty(ref warehouse, value); }
    }

    public ServiceConsumeModel(List<TrWarehouses> warehouses, List<TrProducts> allProducts, List<TrCats> cats)
    {

        Warehouses.AddRange(warehouses);
        // Only categories with a non-null ParentCatId are kept, so top-level categories are never
        // offered.
        Cats.AddRange(cats.Where(a => a.ParentCatId != null));
        this.allProducts.AddRange(allProducts);
    }

    /// <summary>
    /// A 1-based display position, which the skin turn dialog sets to the row count plus one.
    /// </summary>
    public int Row { get; set; }
}
