/*
 * Backs a dialog that defines manufacturing formulas for a product. Each formula is a named set of
 * component lines (component, quantity and warehouse) plus cost lines charged to leaf accounts.
 * OnDialogOpened loads the lookup lists and, when a product is passed in, seeds the working lists
 * from it. allComponents holds the components of every formula, while ProductComponents and Costs
 * show only the rows of the selected FormulaName. Submit saves all components and the current
 * formula's costs through the services, then closes the dialog with OK.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Production.Data.Models;
using Velviria.Modules.Production.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Production.Main.ViewModels;

internal class AddProductFormulaDViewModel : BindableBase, IDialogAware
{
    private readonly ISharedTradeServices productService;
    private readonly IDialogService dialogService;
    private readonly ISharedAccountService sharedAccountService;
    private readonly IProductionService productionService;
    /// <summary>
    /// Master list of component rows across every formula name. ProductComponents is a filtered
    /// copy rebuilt from it, so adds and removals change this list first.
    /// </summary>
    private readonly List<TrProductComponents> allComponents = new();
    /// <summary>
    /// Saved cost rows for all formulas of the passed product; it is assigned only in
    /// OnDialogOpened.
    /// </summary>
    private List<PrFormulaCosts> allCosts = new();

    private TrCats cat;
    private ProductDto product;
    private TrProducts component;
    private decimal componentQuantity;
    private ProductDto preProduct;
    private TrWarehouses warehouse;
    private decimal costValue;
    private AccountDto costAccount;
    private string costDesc;
    private ProductionCostDto cost;
    public ProductionCostDto Cost
    {
        get { return cost; }
        set { SetProperty(ref cost, value); }
    }
    public AccountDto CostAccount
    {
        get { return costAccount; }
        set { SetProperty(ref costAccount, value); }
    }
    public string CostDesc
    {
        get { return costDesc; }
        set { SetProperty(ref costDesc, value); }
    }
    public decimal CostValue
    {
        get { return costValue; }
        set { SetProperty(ref costValue, value); }
    }

    public ObservableCollection<TrProductComponents> ProductComponents { get; set; } = new();
    public ObservableCollection<TrProducts> AllProducts { get; set; } = new();
    public ObservableCollection<TrCats> Cats { get; set; } = new();
    public ObservableCollection<ProductDto> Products { get; set; } = new();
    public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
    public ObservableCollection<string> FormulaNames { get; set; } = new();
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();
    public ObservableCollection<ProductionCostDto> Costs { get; set; } = new();

    private string formulaName = string.Empty;
    public string FormulaName
    {
        get
        {
            return formulaName;
        }
        set
        {
            SetProperty(ref formulaName, value);
            // Switching formula replaces both visible lists. Component rows must match the name
            // exactly, while cost rows match ignoring case and surrounding spaces, so a saved cost
            // under " Mix " shows for formula "mix".
            ProductComponents.Clear();
            Costs.Clear();

            if (!string.IsNullOrEmpty(value))
            {
                if (allComponents.Any(a => a.Name == value))
                {
                    ProductComponents.AddRange(allComponents.Where(a => a.Name == value));
                }
                else
                {
                    ProductComponents.Clear();
                }

                if (allCosts.Any(a => a.FormulaName.Trim().ToLower() == value.Trim().ToLower()))
                {
                    // Costs is rebuilt only from allCosts and numbered 1, 2, 3 in saved order.
                    // AddCost never writes to allCosts, so cost rows added in the dialog are not
                    // shown again after switching formula away and back.
                    Costs.AddRange(allCosts.Where(a => a.FormulaName.Trim().ToLower() == value.Trim().ToLower()).Select((a, i) => new ProductionCostDto(new CostDto(a.Account, a.UnitPrice, a.Desc), i + 1)));
                }
            }
        }
    }
    public TrWarehouses Warehouse
    {
        get
        {
            return warehouse;
        }
        set { SetProperty(ref warehouse, value); }
    }


    public AddProductFormulaDViewModel(ISharedTradeServices productService, IDialogService dialogService, ISharedAccountService sharedAccountService, IProductionService productionService)
    {
        this.productService = productService;
        this.dialogService = dialogService;
        this.sharedAccountService = sharedAccountService;
        this.productionService = productionService;

        AddComponentCommand = new DelegateCommand(AddComponent);
        RemoveComponentCommand = new DelegateCommand<TrProductComponents>(RemoveComponent);
        SubmitCommand = new DelegateCommand(Submit);
        AddCostCommand = new DelegateCommand(AddCost);
        RemoveCostCommand = new DelegateCommand<ProductionCostDto>(RemoveCost);
	}

    private void RemoveCost(ProductionCostDto dto)
    {
        if (dto is null)
        {
            return;
        }

        Costs.Remove(dto);
    }

    private void AddCost()
    {
        // An account and a positive amount are both required; the description may stay empty.
        if (CostAccount is null || CostValue <= 0)
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
            return;
        }

        // Keeps one cost row per account: a row with the same account Id is overwritten instead of
        // duplicated.
        var cost = Costs.FirstOrDefault(a => a.Cost.Account.Id == CostAccount.Account.Id);

        if (cost is not null)
        {
            // Cost is replaced by a copy made with a with expression, and NotifyItemUpdated then
            // signals the collection that this row changed.
            cost.Cost = cost.Cost with { UnitPrice = CostValue, Desc = CostDesc };
            Costs.NotifyItemUpdated(cost, cost);
        }
        else
        {
            Costs.Add(new ProductionCostDto(new CostDto(CostAccount.Account, CostValue, CostDesc), Costs.Count + 1));
        }

        // Clears the entry fields for the next cost line.
        CostAccount = null;
        CostValue = 0;
        CostDesc = string.Empty;
    }

    private async void Submit()
    {
        // Saving needs at least one component under any formula name and a chosen product; cost
        // lines are optional.
        if (allComponents.Any() == false || Product is null)
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را وارد کنید");
            return;
        }

        // A raw product is switched to manufacturable and saved first. The returned entity
        // replaces the local one, and the saves below use its Id.
        if (Product.Product.ProductType == ProductTypes.Raw)
        {
            Product.Product.ProductType = ProductTypes.Manufacturable;
            Product.Product = await productService.UpdateSimpleProduct(Product.Product);
        }

        // Sends the components of every formula name together, not only those of the visible
        // formula.
        await productService.UpdateProductComponents(allComponents, Product.Product.Id);
        // Only the visible Costs, which belong to the current FormulaName, are saved. Each row is
        // stamped with that name and the product Id.
        if (Costs.Any())
        {
            var costs = new List<PrFormulaCosts>();
            Costs.ForEach(a =>
            {
                costs.Add(new PrFormulaCosts {
                    AccountId = a.Cost.Account.Id,
                    Account = a.Cost.Account,
                    Desc = a.Cost.Desc,
                    FormulaName = FormulaName,
                    ProductId = Product.Product.Id,
                    UnitPrice = a.Cost.UnitPrice,
                    Product = Product.Product
                });
            });

            costs = await productionService.InsertFormulaCosts(costs);
        }
        
        var p = new DialogParameters();
        // Closes the dialog with OK and an empty parameter set.
        RequestClose.Invoke(new DialogResult(ButtonResult.OK, p));
    }

    private void RemoveComponent(TrProductComponents obj)
    {
        if(obj is null)
        {
            return;
        }

        // Removes the row from the master list, then rebuilds the visible rows and FormulaNames.
        // Removing the last row of a formula therefore drops that name from FormulaNames.
        allComponents.Remove(obj);
        SetProductComponents();
        
    }

    private bool isCatEnabled =true;

    public bool IsCatEnabled
    {
        get { return isCatEnabled; }
        set { SetProperty(ref isCatEnabled, value); }
    }

    private bool isProductEnabled = true;

    public bool IsProductEnabled
    {
        get { return isProductEnabled; }
        set { SetProperty(ref isProductEnabled, value); }
    }

    private void AddComponent()
    {
        if (Component is null || ComponentQuantity <= 0 || Warehouse is null)
        {
            dialogService.ShowMessageDialog("هشدار","لطفا مقادیر خواسته شده را وارد کنید");
            return;
        }

        // A component is unique within a formula: the same product can appear once under each
        // formula name, and adding it again updates the existing row.
        var productComponent = allComponents.FirstOrDefault(a => a.Component.Id == Component.Id && a.Name == FormulaName);

        if (productComponent is not null)
        {
            productComponent.Quantity = ComponentQuantity;
            productComponent.Warehouse = Warehouse;
            productComponent.Name = FormulaName;
        }
        else
        {
            // New rows take the current FormulaName, which is empty when none was entered, so such
            // rows group under an empty name.
            allComponents.Add(new TrProductComponents
            {
                ComponentId = Component.Id,
                Quantity = ComponentQuantity,
                Component = Component,
                Warehouse = Warehouse,
                WarehouseId = Warehouse.Id,
                Name = FormulaName
            });
        }
        
        SetProductComponents();
        // Clears the component and quantity but keeps Warehouse for the next line.
        Component = null;
        ComponentQuantity = 0;
    }

    private void SetProductComponents()
    {
        ProductComponents.Clear();
        FormulaNames.Clear();
        // Lists formula names in first-seen order, unlike OnDialogOpened, which sorts them
        // alphabetically.
        FormulaNames.AddRange(allComponents.Select(a => a.Name).Distinct());

        ProductComponents.AddRange(allComponents.Where(a => a.Name == FormulaName));
    }

    public TrCats Cat
    {
        get
        {
            return cat;
        }
        set
        {
            SetProperty(ref cat, value);

            if (value is not null)
            {
                Products.Clear();
                // Includes products in the category itself and in its direct child categories,
                // matched through the parent Id. Each product's Cat must be loaded or the parent
                // check throws. A null category leaves Products unchanged.
                Products.AddRange(AllProducts.Where(a => a.CatId == value.Id || (a.Cat.ParentCatId == value.Id)).Select(a => new ProductDto { Product = a }));
            }
        }
    }

    public ProductDto Product
    {
        get
        {
            return product;
        }
        set { SetProperty(ref product, value); }
    }

    public TrProducts Component
    {
        get
        {
            return component;
        }
        set { SetProperty(ref component, value); }
    }

    public decimal ComponentQuantity
    {
        get
        {
            return componentQuantity;
        }
        set { SetProperty(ref componentQuantity, value); }
    }

    public DelegateCommand AddComponentCommand { get; set; }
    public DelegateCommand<TrProductComponents> RemoveComponentCommand { get; set; }
    public DelegateCommand<ProductionCostDto> RemoveCostCommand { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand AddCostCommand { get; set; }

    public string Title => "فرمول ساخت کالا";

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        // The dialog can always be closed.
        return true;
    }

    public void OnDialogClosed()
    {

    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        Cats.AddRange(productService.GetCats());
        var products = await productService.GetSimpleProducts();
        AllProducts.AddRange(products);
        // The warehouse and account lookups return a wrapper whose Result holds the list.
        Warehouses.AddRange((await productService.GetWarehouses()).Result);
        var accounts = await sharedAccountService.GetRawAccountsWithParent(true);

        // Only leaf accounts, with null or empty Children, can be chosen for cost lines.
        Accounts.AddRange(accounts.Result.Where(a => a.Children is null || a.Children.Count() == 0));

        if (parameters.ContainsKey("product"))
        {
            preProduct = parameters.GetValue<ProductDto>("product");

            if (preProduct is not null)
            {
                allComponents.AddRange(preProduct.Product.ProductComponents);
                // Edit mode fixes the category and product to the passed product. Cat is set first
                // so that Products is filled before Product is assigned.
                IsCatEnabled = IsProductEnabled = false;
                Cat = Cats.FirstOrDefault(a => a.Id == preProduct.Product.CatId);
                Product = preProduct;

                FormulaNames.AddRange(allComponents.OrderBy(a => a.Name).Select(a => a.Name).Distinct());

                // allCosts must be loaded before FormulaName is set, because the FormulaName
                // setter fills Costs from it.
                allCosts = await productionService.GetCosts(preProduct.Product.Id);

                // Selects the alphabetically first formula; for example, names Cake and Bread
                // select Bread.
                FormulaName = FormulaNames.FirstOrDefault() ?? string.Empty;
                if (!string.IsNullOrEmpty(FormulaName))
                {
                    // Rebuilds FormulaNames in first-seen order and refreshes the visible
                    // component rows for the selected formula.
                    SetProductComponents();
                }
            }
        }
    }
}
