/*
 * Runs a cashier sale screen. On first navigation it loads the cashier's products, categories,
 * warehouses and persons. It also applies the user's default person and warehouse and fetches a
 * per-product stock map for the selected warehouse. Category commands filter the product panel.
 * The increase and decrease commands build a cart of one line per product, checked against that
 * stock map. A collection handler keeps the cart totals current. Submit turns the cart into a cash
 * sell factor, with temporary production records for multi-dimensional products and an optional
 * warehouse exit factor for accessories, then clears the cart.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Syncfusion.UI.Xaml.ScrollAxis;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace Velviria.Modules.Trade.Main.ViewModels;

public class NormalCashViewModel : ViewModelBase, INavigationAware
{
    private int uId;
    private FloatItems person;
    private TrWarehouses warehouse;
    private SellArticleDto article;
    private int count;
    private decimal totalPrice;
    private decimal discount;
    private decimal finalPrice;
    /// <summary>
    /// Set to true on the first OnNavigatedTo, before any data is awaited. It gates the one-time
    /// load and lets the Warehouse setter reload stock.
    /// </summary>
    private bool loaded;
    private readonly ISellService sellService;
    private readonly IWarehouseService warehouseService;
    private readonly IProductService productService;
    private readonly IDialogService dialogService;
    private readonly ISharedFloatService floatService;
    private readonly ISharedAccountService accountService;
    private readonly ISharedProductionService productionService;
    private readonly IAvgPriceService avgPriceService;
    /// <summary>
    /// Turned off when the user's cashier settings supply a default person, so the selection is
    /// locked.
    /// </summary>
    public bool IsPersonEnabled { get => isPersonEnabled; set => SetProperty(ref isPersonEnabled, value); }
    public bool IsWarehouseEnabled { get => isWarehouseEnabled; set => SetProperty(ref isWarehouseEnabled, value); }
    public decimal TotalPrice { get => totalPrice; set => SetProperty(ref totalPrice, value); }
    public decimal Discount { get => discount; set => SetProperty(ref discount, value); }
    public decimal FinalPrice { get => finalPrice; set => SetProperty(ref finalPrice, value); }
    public int Count { get => count; set => SetProperty(ref count, value); }
    private List<TrCats> allCats = new List<TrCats>();
    private List<TrProducts> allProducts = new List<TrProducts>();
    public SellArticleDto Article { get => article; set => SetProperty(ref article, value); }
    /// <summary>
    /// Stock is reloaded only when the warehouse actually changes and the first load has already
    /// begun. Before that, OnNavigatedTo decides when to load.
    /// </summary>
    public TrWarehouses Warehouse { get => warehouse; set { if(SetProperty(ref warehouse, value) && loaded) LoadMojudis(); } }
    public FloatItems Person { get => person; set => SetProperty(ref person, value); }
    /// <summary>
    /// Evaluated once, when the view model is constructed, so it does not advance while the screen
    /// stays open.
    /// </summary>
    public string Date { get; set; } = PersianDateTime.Now.ToDateTime().ToShortDateString();
    public int UId { get => uId; set => SetProperty(ref uId, value); }
    public ObservableCollection<FloatItems> Persons { get; set; } = new();
    public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
    public ObservableCollection<SellArticleDto> Articles { get; set; } = new();
    public ObservableCollection<TrCats> RootCats { get; set; } = new();
    public ObservableCollection<TrCats> ChildCats { get; set; } = new();
    public ObservableCollection<TrProducts> Products { get; set; } = new();
    public ObservableCollection<TrProducts> ExtraProducts { get; set; } = new();
    public SellFactorOuterTypes OuterType { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand<TrCats> SelectRootCatCommand { get; set; }
    public DelegateCommand<TrCats> SelectChildCatCommand { get; set; }
    public DelegateCommand<TrProducts> IncreaseProductCommand { get; set; }
    public DelegateCommand<SellArticleDto> DecreaseProductCommand { get; set; }
    public DelegateCommand<object> RowEditedCommand { get; set; }
    public DelegateCommand<string> SetOuterTypeCommand { get; set; }
    bool isPersonEnabled = true;
    bool isWarehouseEnabled = true;
    /// <summary>
    /// Maps a product or component id to its stock in the selected warehouse. LoadMojudis replaces
    /// the whole map, and Submit lowers entries locally after each sale, so later carts are checked
    /// against the reduced figures.
    /// </summary>
    private Dictionary<int, decimal> ProductMojudis = new Dictionary<int, decimal>();
    private AccAccounts sellAccount;

    public NormalCashViewModel(ISellService sellService, IWarehouseService warehouseService, IProductService productService,
                                IDialogService dialogService, ISharedFloatService floatService, ISharedAccountService accountService,
                                ISharedProductionService productionService, IAvgPriceService avgPriceService)
    {
        this.sellService = sellService;
        this.warehouseService = warehouseService;
        this.productService = productService;
        this.dialogService = dialogService;
        this.floatService = floatService;
        this.accountService = accountService;
        this.productionService = productionService;
        this.avgPriceService = avgPriceService;
        SelectRootCatCommand = new DelegateCommand<TrCats>(SelectRootCat);
        SelectChildCatCommand = new DelegateCommand<TrCats>(SelectChildCat);
        SubmitCommand = new DelegateCommand(Submit);
        IncreaseProductCommand = new DelegateCommand<TrProducts>(IncreaseProduct);
        DecreaseProductCommand = new DelegateCommand<SellArticleDto>(DecreaseProduct);
        RowEditedCommand = new DelegateCommand<object>(RowEdited);
        SetOuterTypeCommand = new DelegateCommand<string>(SetOuterType);
        // Any add, remove or clear of cart lines recomputes the totals through
        // Articles_CollectionChanged.
        Articles.CollectionChanged += Articles_CollectionChanged;
        Title = "صندوق فروش";
    }

    private void SetOuterType(string obj)
    {
        // A string that fails to parse yields 0 and selects Main. For example, "1" gives Media1,
        // "x" gives Main, and "5" leaves the current OuterType unchanged.
        _ = int.TryParse(obj, out var type);
        switch (type)
        {
            case 0:
                OuterType = SellFactorOuterTypes.Main;
                break;
            case 1:
                OuterType = SellFactorOuterTypes.Media1;
                break;
            case 2:
                OuterType = SellFactorOuterTypes.Media2;
                break;
            default:
                break;
        }
    }

    private async void Submit()
    {
        // An empty cart is ignored silently, with no message.
        if(Articles.Count <= 0) 
            return;

        if(Warehouse == null)
        {
            dialogService.ShowMessageDialog("هشدار", "انبار انتخاب نشده است");
            return;
        }
        var factorArticles = new List<TrSellFactorArticles>();
        var accessoryArticles = new List<TrWarehouseFactorArticles>();
        // Non-Main sales first ask for accessories. The dialog gets the products whose category,
        // or its parent category, is an accessory category, plus the factor number.
        if(OuterType != SellFactorOuterTypes.Main)
        {
            bool done = false;
            var o = new DialogParameters();
            o.Add("products", allProducts.Where(a => a.Cat.IsAccessory || (a.Cat.ParentCat is not null && a.Cat.ParentCat.IsAccessory)));
            o.Add("factorUId", UId);
            dialogService.ShowDialog("CashAccessoryDView", o, r => {
                if(r.Result == ButtonResult.Yes)
                {
                    done = true;
                    accessoryArticles.AddRange(r.Parameters.GetValue<IEnumerable<TrWarehouseFactorArticles>>("accessories"));
                }
            });
            
            // done is only set inside the dialog callback on a Yes result, so any other result
            // ends the submission before anything is saved.
            if(!done) 
                return;
        }
        // The article entities held by the cart lines are reused and modified in place below; they
        // are not copied.
        factorArticles.AddRange(Articles.Select(a => a.SellFactorArticle));

        factorArticles.ForEach(a =>
        {
            a.UnitId = a.Product.BaseUnitId;
            a.WarehouseId = Warehouse.Id;
            // Totals are recomputed from quantity and price, not taken from the cart. For example,
            // quantity 2 at price 100 with discount 30 gives TotalPrice 200 and FinalPrice 170.
            a.TotalPrice = a.Quantity * a.Price;
            a.FinalPrice = (a.Quantity * a.Price) - a.Discount;
            // Multi-dimensional products may have no stock entry of their own, so only products
            // present in the map are reduced. Their components are reduced below.
            if(ProductMojudis.ContainsKey(a.ProductId))
            {
                ProductMojudis[a.ProductId] -= a.Quantity;
            }
        });
        var mds = factorArticles.Where(a => a.Product.ProductType == ProductTypes.MultiDimensional).Select(a => a.Product);
        var items = new List<PrProduction>();
        
        foreach(var multiDimProduct in mds)
        {
            // The cart keeps one line per product, so the first match holds the full quantity
            // sold.
            decimal quantity = factorArticles.FirstOrDefault(a => a.ProductId == multiDimProduct.Id)?.Quantity ?? decimal.Zero;
            // A temporary production record is built for each multi-dimensional product. Each
            // component's quantity is its per-unit quantity times the quantity sold: a component
            // of 2 per unit, with 3 units sold, gives 6.
            var p = new PrProduction()
            {
                Date = DateTime.Now,
                ProductId = multiDimProduct.Id,
                Quantity = quantity,
                UId = 0,
                UserId = ConstValues.User.Id,
                IsTemp = true,
                WarehouseId = Warehouse.Id,
                SaleMaliId = ConstValues.SaleMali.Id,
                ProductionArticles = multiDimProduct.ProductComponents.Select(x => new PrProductionArticles { ComponentId = x.ComponentId, Quantity = x.Quantity * quantity, WarehouseId = Warehouse.Id }).ToList()
            };
            foreach(var item in p.ProductionArticles)
            {
                // The same component quantities are deducted from the local stock map, so the next
                // cart sees the consumed parts.
                ProductMojudis[item.ComponentId] -= item.Quantity;
            }
            items.Add(p);
        }

        // Productions are saved before the sell factor is created.
        await productionService.InsertProductions(items, false);

        // With no person selected, the sale is booked to the system person returned by the float
        // service.
        var customer = Person is not null ? Person : floatService.GetSystemPerson().FloatItem;
        var sellFactor = new TrSellFactors()
        {
            Articles = factorArticles,
            CustomerId = customer.Id,
            UserId = ConstValues.User.Id,
            UId = sellService.GetLatestSellFactorUId(),
            FactorType = FactorTypes.Cash,
            FactorReason = FactorReasons.Sell,
            Date = DateTime.Now,
            Customer = customer,
            OuterType = OuterType,
            HasDoc = false
        };
        sellFactor = await sellService.InsertSimpleSellFactor(sellFactor);

        //warehouse factor
        if(accessoryArticles.Count > 0)
        {
            // Accessory lines are assigned to the sale's warehouse and deducted from the local
            // stock map, like sold products.
            accessoryArticles.ForEach(a =>
            {
                a.WarehouseId = Warehouse.Id;
                ProductMojudis[a.ProductId] -= a.Quantity;
            });
            // The exit factor reuses the sale's customer. Its description quotes the on-screen
            // UId.
            var warehouseFactor = new TrWarehouseFactors()
            {
                CustomerId = customer.Id,
                Date = DateTime.Now,
                Desc = $"حواله خروج فاکتور شماره {UId}",
                UId = 0,
                UserId = ConstValues.User.Id,
                WarehouseFactorArticles = accessoryArticles,
                HasDoc = false
            };
            warehouseFactor = await sellService.InsertSimpleWarehouseFactor(warehouseFactor);
        }
        // Clearing the cart fires CollectionChanged, which resets all totals to zero. The next
        // factor number is then shown.
        Articles.Clear();
        UId = sellService.GetLatestSellFactorUId();
    }

    private void RowEdited(object obj)
    {
        var e = (CurrentCellEndEditEventArgs)obj;
        // The grid's row index is one ahead of the Articles index, so grid row 1 maps to
        // Articles[0].
        var item = Articles[e.RowColumnIndex.RowIndex - 1];
        if(item is not null)
        {
            // Raising SellFactorArticle lets bindings reread a line whose cell was edited in the
            // grid.
            item.RaisePropertyChanged(nameof(SellArticleDto.SellFactorArticle));
            Articles.NotifyItemUpdated(item, item);
        }
    }

    private void Articles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Totals are sums over all cart lines. Discount is read from the article entity, while the
        // price figures come from the line objects.
        FinalPrice = Articles.Sum(a => a.FinalPrice);
        TotalPrice = Articles.Sum(a => a.TotalPrice);
        Discount = Articles.Sum(a => a.SellFactorArticle.Discount);
        Count = Articles.Count();
    }

    private void DecreaseProduct(SellArticleDto obj)
    {
        if(obj is null)
            return;

        var item = Articles.FirstOrDefault(a => a.SellFactorArticle.ProductId == obj.SellFactorArticle.ProductId);
        if(item is not null)
        {
            // The stock map is not changed here, since adding to the cart does not reserve stock.
            // A line at quantity one is removed instead of going to zero, and the remaining rows
            // are renumbered.
            if(item.SellFactorArticle.Quantity == decimal.One)
            {
                Articles.Remove(item);
                FixRows();
                return;
            }
            // One unit is removed at the line's unit price, and the discount is not changed. For
            // example, price 50 at quantity 3 goes to quantity 2, TotalPrice 150 to 100 and
            // FinalPrice by the same 50.
            item.SellFactorArticle.Quantity--;
            item.SellFactorArticle.TotalPrice -= item.SellFactorArticle.Price;
            item.SellFactorArticle.FinalPrice -= item.SellFactorArticle.Price;
            item.RaisePropertyChanged(nameof(SellArticleDto.SellFactorArticle));
            Articles.NotifyItemUpdated(item, item);
        }
        
    }

    private void FixRows()
    {
        for(int i = 0; i < Articles.Count; i++)
        {
            // Rows are renumbered from 1 in cart order, so they stay consecutive after a line is
            // removed.
            Articles[i].SellFactorArticle.Row = i + 1;
        }
        Articles.Refresh();
    }

    private void IncreaseProduct(TrProducts obj)
    {
        if(obj is null)
            return;
        // Multi-dimensional products are checked through their components, not their own stock, so
        // they may be missing from the stock map.
        bool isMusti = obj.ProductType == ProductTypes.MultiDimensional;
        if(!ProductMojudis.ContainsKey(obj.Id) && !isMusti)
        {
            dialogService.ShowMessageDialog("هشدار", "موجودی این محصول یافت نشد");
            return;
        }
        decimal mojudi = 0;
        if(!isMusti)
            mojudi = ProductMojudis[obj.Id];
        var item = Articles.FirstOrDefault(a => a.SellFactorArticle.ProductId == obj.Id);
        if(item is null)
        {
            // A new line of an ordinary product needs stock above zero for its first unit.
            if(mojudi <= decimal.Zero && !isMusti)
            {
                dialogService.ShowMessageDialog("هشدار", "موجودی کافی نیست");
                return;
            }
            if(isMusti)
            {
                foreach(var component in obj.ProductComponents)
                {
                    // For the first unit, each component must cover its per-unit quantity.
                    if(!ProductMojudis.ContainsKey(component.ComponentId) || ProductMojudis[component.ComponentId] <= decimal.Zero || ProductMojudis[component.ComponentId] < component.Quantity)
                    {
                        dialogService.ShowMessageDialog("هشدار", "موجودی کالای جزء کافی نیست");
                        return;
                    }
                }
            }
            // New lines start at quantity 1 and are numbered after the last row. Price, total and
            // final price come from the product's first price entry, or 0 if it has none.
            Articles.Add(new SellArticleDto()
            {
                SellFactorArticle = new TrSellFactorArticles()
                {
                    Product = obj,
                    ProductId = obj.Id,
                    Quantity = 1,
                    Row = Articles.Count + 1,
                    Price = obj.ProductPrices.FirstOrDefault()?.Price ?? 0,
                    TotalPrice = obj.ProductPrices.FirstOrDefault()?.Price ?? 0,
                    FinalPrice = obj.ProductPrices.FirstOrDefault()?.Price ?? 0,
                }
            });
        }
        else
        {
            // Adding a unit needs stock for the new total quantity. For example, with stock 3 and
            // 3 already in the cart, 4 exceeds 3 and the unit is refused.
            if(mojudi < item.SellFactorArticle.Quantity + 1 && !isMusti)
            {
                dialogService.ShowMessageDialog("هشدار", "موجودی کافی نیست");
                return;
            }
            if(isMusti)
            {
                foreach(var component in obj.ProductComponents)
                {
                    // Each component must cover the new quantity times its per-unit quantity. With
                    // 2 per unit and a line at 2, the component needs at least 6 in stock.
                    if(!ProductMojudis.ContainsKey(component.ComponentId) || ProductMojudis[component.ComponentId] < (component.Quantity * (item.SellFactorArticle.Quantity + 1)))
                    {
                        dialogService.ShowMessageDialog("هشدار", "موجودی کالای جزء کافی نیست");
                        return;
                    }
                }
            }
            // The stock map is left unchanged here. Checks always compare the whole line quantity
            // against stock as loaded or as reduced by earlier submissions.
            item.SellFactorArticle.Quantity++;
            item.SellFactorArticle.TotalPrice += item.SellFactorArticle.Price;
            item.SellFactorArticle.FinalPrice += item.SellFactorArticle.Price;
            item.RaisePropertyChanged(nameof(SellArticleDto.SellFactorArticle));
            Articles.NotifyItemUpdated(item, item);
        }
    }

    private void SelectChildCat(TrCats childCat)
    {  
        if(childCat is null)
            return;
        // A category with a null Children list leaves the current product panel as it is.
        if(childCat.Children == null)
            return;

        Products.Clear();
        // Shows products that sit directly in the chosen category or in any of its children.
        Products.AddRange(allProducts.Where(a => childCat.Children.Select(x => x.Id).Contains(a.CatId) || a.CatId == childCat.Id));

    }

    private void SelectRootCat(TrCats rootCat)
    {
        if(rootCat is null)
            return;
        ChildCats.Clear();
        // Child categories are taken from the loaded category list, which only holds categories
        // that have cashier products.
        ChildCats.AddRange(allCats.Where(a => a.ParentCatId == rootCat.Id));

        Products.Clear();
        // Shows products in the chosen category itself or in any category directly under it.
        Products.AddRange(allProducts.Where(a => a.CatId == rootCat.Id || a.Cat.ParentCatId == rootCat.Id));
    }

    public override bool IsRepeat => false;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true makes Prism reuse this instance on later navigations, which is why the
        // loaded flag guards the one-time setup.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if(!loaded)
        {
            loaded = true;
            // Every list below is derived from the cashier product list. Categories without
            // cashier products never appear.
            allProducts = (await productService.GetCashierProducts()).ToList();
            // Extra products are those whose category, or its parent, is marked as extra.
            ExtraProducts.AddRange(allProducts.Where(a => a.Cat.IsExtra || a.Cat.ParentCat is not null && a.Cat.ParentCat.IsExtra));
            allCats = allProducts.Select(a => a.Cat).Distinct().ToList();
            // Categories shown as roots are those whose parent category is included in the
            // cashier, not top-level categories.
            RootCats.AddRange(allCats.Where(a => a.ParentCat is not null && a.ParentCat.IncludeInCashier));
            UId = sellService.GetLatestSellFactorUId();
            Warehouses.AddRange((await warehouseService.GetWarehouses()).Payload);
            Persons.AddRange(floatService.GetFloatItems(FloatTypes.HesabTafsili));
            sellAccount = accountService.GetSelectedAccount(SelectedAccountTypes.Sell).Payload;
            // Defaults come from the current user's cashier settings. When settings are absent,
            // the id compares against null and no default is applied.
            var deffultPerson = Persons.FirstOrDefault(a => a.Id == ConstValues.User.UserCashierSettings?.FloatItemId);
            var deffultWarehuse = Warehouses.FirstOrDefault(a => a.Id == ConstValues.User.UserCashierSettings?.WarehouseId);
            if(deffultPerson is not null)
            {
                Person = deffultPerson;
                IsPersonEnabled = false;
            }
            if(deffultWarehuse is not null)
            {
                Warehouse = deffultWarehuse;
                IsWarehouseEnabled = false;
            }
            // Stock is fetched for the current warehouse and reloaded whenever it changes, so
            // setting the default warehouse above has already fetched it.
            if(deffultWarehuse is null)
                LoadMojudis();
        }
    }

    private async void LoadMojudis()
    {
        var warehouseId = Warehouse?.Id;
        // Stock is requested for every product and for every component of every product, so the
        // map can serve both kinds of check. An id can appear more than once in the list.
        var prodIds = allProducts.Select(a => a.Id).ToList();
        prodIds.AddRange(allProducts.SelectMany(a => a.ProductComponents.Select(x => x.ComponentId)));
        var mojudis = await avgPriceService.GetProductMojudis(new AvgPriceRequest { ProductIds = prodIds, WarehouseId = warehouseId });
        // The result is kept only if the warehouse is still the one requested, so a late reply for
        // an earlier warehouse does not overwrite the current map. With no warehouse selected, the
        // null ids match and the result is kept.
        if(Warehouse?.Id == warehouseId)
            ProductMojudis = mojudis;
    }
}
