/*
 * Runs a year-end closing for trading from a Prism dialog, carrying every warehouse's remaining
 * stock into the financial year the user picks. OnDialogOpened loads the products, leaf accounts,
 * financial years and product categories that later steps read. Submit then reads per-warehouse
 * stock and average prices up to the close date and saves a closing warehouse factor. It copies
 * that factor into an opening buy factor, saves a closing and an opening accounting document from
 * the two factors, and links each document to its factor. Each stage adds a line to Logs, and any
 * failure after validation ends the run with a dialog.
 */
using System.Collections.ObjectModel;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Repositories.User.Contracts;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Service.Contracts;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace  Velviria.Modules.Trade.Main.ViewModels;

/// <summary>
/// Its state is filled in two steps: lookup data when the dialog opens, then the user's choices of
/// target year, accounts and dates before Submit.
/// </summary>
internal class TradeClosingDViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// Product categories, set only in OnDialogOpened and searched by GetAccountIds to resolve each
    /// product's ledger account.
    /// </summary>
    List<TrCats> cats;
    private readonly ISharedUserRepository userRepository;
    private readonly ISharedAccountService accountService;
    private readonly IDialogService dialogService;
    private readonly IMojudiService mojudiService;
    private readonly IAvgPriceService avgPriceService;
    private readonly IWarehouseService warehouseService;
    private readonly ISharedFloatService floatService;
    private readonly ISellService sellService;
    private readonly IProductService productService;
    private readonly IBuyService buyService;
    /// <summary>
    /// Starts at the end date of the current financial year and is replaced by the chosen year's
    /// start date when SaleMali changes.
    /// </summary>
    private string openDate = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
    /// <summary>
    /// Defaults to the end of the current financial year. It raises no change notification, so code
    /// that sets it will not refresh the view.
    /// </summary>
    public string CloseDate { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
    public string OpenDate
    {
        get => openDate;
        set => SetProperty(ref openDate, value);
    }

    public ObservableCollection<SaleMaliDto> SaleMalis { get; set; } = new();

    /// <summary>
    /// The target financial year. Selecting one copies its Persian start date into OpenDate, while
    /// clearing it leaves OpenDate unchanged.
    /// </summary>
    public SaleMaliDto SaleMali
    {
        get => saleMali;
        set
        {
            SetProperty(ref saleMali, value);
            if (value != null)
            {
                OpenDate = value.PersianFrom;
            }
        }
    }

    /// <summary>
    /// Holds only leaf accounts, meaning those with no children, as filtered in OnDialogOpened.
    /// </summary>
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();
    public AccountDto OpenAccount { get; set; }
    public AccountDto CloseAccount { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    /// <summary>
    /// Set only in OnDialogOpened. GetWarehouseFactor looks up each stocked product here, so Submit
    /// depends on that load having finished.
    /// </summary>
    List<TrProducts> allProducts;

    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }

    public ObservableCollection<string> Logs { get; set; } = new();
    SaleMaliDto saleMali;
    bool isBusy;


    public TradeClosingDViewModel(ISharedUserRepository userRepository, ISharedAccountService accountRepository, IDialogService dialogService, IMojudiService mojudiService, IAvgPriceService avgPriceService, IWarehouseService warehouseService, ISharedFloatService floatService, ISellService sellService, IProductService productService, IBuyService buyService)
    {
        this.userRepository = userRepository;
        this.accountService = accountRepository;
        this.dialogService = dialogService;
        this.mojudiService = mojudiService;
        this.avgPriceService = avgPriceService;
        this.warehouseService = warehouseService;
        this.floatService = floatService;
        this.sellService = sellService;
        this.productService = productService;
        this.buyService = buyService;
        SubmitCommand = new DelegateCommand(Submit);
    }

    /// <summary>
    /// As an async void command handler, it catches exceptions raised after the first await and
    /// shows them in a dialog, since there is no caller to receive them.
    /// </summary>
    public async void Submit()
    {
        // IsBusy is cleared on the validation exits, at the end of a successful run, and when a later
        // awaited step throws. The records already inserted are not rolled back.
        IsBusy = true;
        Logs.Clear();
        Logs.Add("شروع عملیات");
        if (SaleMali == null)
        {
            dialogService.ShowMessageDialog("هشدار", "سال مالی هدف انتخاب نشده است");
            IsBusy = false;
            return;
        }

        if (OpenAccount == null || CloseAccount == null)
        {
            dialogService.ShowMessageDialog("هشدار", "کدینگ انتخاب نشده است");
            IsBusy = false;
            return;
        }

        DateTime open, close;
        try
        {
            // Both dates are Persian-calendar strings. A parse failure in either one stops the run
            // before anything is read or saved.
            open = PersianDateTime.Parse(OpenDate).ToDateTime();
            close = PersianDateTime.Parse(CloseDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
            IsBusy = false;
            return;
        }

        try
        {
        // Each warehouse's stock is read separately, and the result maps product id to quantity as
        // of the close date.
        var warehouses = (await warehouseService.GetWarehouses()).Payload.ToList();
        Logs.Add($"تعداد {warehouses.Count} انبار یافت شد");
        // Keyed by the warehouse objects themselves, so a warehouse's id is read from the key when
        // its factor rows are built.
        Dictionary<TrWarehouses, Dictionary<int, decimal>> warehouseMojudis = new Dictionary<TrWarehouses, Dictionary<int, decimal>>();
        Logs.Add($"آغاز عملیات دریافت موجودی انبارها");
        foreach (var warehouse in warehouses)
        {
            Logs.Add($"در حال دریافت موجودی انبار {warehouse.Name}");
            var mojudis = await avgPriceService.GetProductMojudis(new AvgPriceRequest()
            {
                EndDate = close,
                WarehouseId = warehouse.Id
            });
            warehouseMojudis.Add(warehouse, mojudis);
            Logs.Add($"موجودی انبار {warehouse.Name} دریافت شد");
        }

        Logs.Add($"در حال دریافت بهای تمام شده کالا ها");
        // Average cost per product id up to the close date, taken across all warehouses because no
        // WarehouseId is set in the request.
        var avgPrices = await avgPriceService.GetAvgPrices(new AvgPriceRequest()
        {
            EndDate = close
        });
        Logs.Add($"بهای تمام شده {avgPrices.Count} کالا دریافت شد");
        Logs.Add("در حال ساخت حواله انبار اختتامیه");
        // The steps must run in this order: the buy factor copies the warehouse factor's rows, and
        // each document reads the factor it is built from.
        var warehouseFactor = await GetWarehouseFactor(warehouseMojudis, avgPrices, close);
        Logs.Add($"حواله انبار با کد {warehouseFactor.UId} و با {warehouseFactor.WarehouseFactorArticles.Count} ردیف ایجاد شد");
        Logs.Add("در حال ساخت فاکتور خرید افتتاحیه سال مالی جدید");
        var buyFactor = GetBuyFactor(warehouseFactor, open);
        Logs.Add($"فاکتور خرید با کد {buyFactor.UId} ایجاد شد");
        Logs.Add($"در حال تولید سند اختتامیه");
        var closeDoc = GetClosingDoc(warehouseFactor, avgPrices, close);
        Logs.Add($"سند اختتامیه با کد {closeDoc.UId} ایجاد شد");
        Logs.Add($"در حال تولید سند افتتاحیه");
        var openDoc = GetOpenDoc(buyFactor);
        Logs.Add($"سند افتتاحیه با کد {openDoc.UId} ایجاد شد");

        // Links the closing document to the warehouse factor and the opening document to the buy
        // factor, using ids returned by the insert calls.
        var docReferences = new List<AccDocReferences>()
        {
            new()
            {
                DocReferenceType = DocReferenceTypes.WarehouseFactor,
                DocId = closeDoc.Id,
                WarehouseFactorId = warehouseFactor.Id,
            },
            new()
            {
                DocReferenceType = DocReferenceTypes.BuyFactor,
                DocId = openDoc.Id,
                BuyFactorId = buyFactor.Id,
            }
        };
        await sellService.InsertDocReferences(docReferences);
        Logs.Add("عملیات با موفقیت انجام شد");
        IsBusy = false;
        }
        catch (Exception ex)
        {
            Logs.Add(ex.Message);
            dialogService.ShowMessageDialog("هشدار", ex.Message);
            IsBusy = false;
        }
    }

    /// <summary>
    /// Builds the opening document in the target year. Each product's account takes one debit-side
    /// row with that account's buy total, and a single opposite row to OpenAccount carries the full
    /// sum, so the document balances.
    /// </summary>
    AccDocs GetOpenDoc(TrBuyFactors factor)
    {
        // Numbers the document one past the latest document number in the target year.
        var uId = accountService.GetLatestDocUId(SaleMali.SaleMali.Id) + 1;

        var doc = new AccDocs()
        {
            Cat = DocCats.OpenDocAuto,
            UId = uId,
            DocDate = factor.Date,
            Desc = "بابت فاکتور خرید اختتامیه خرید و فروش",
            IsAuto = true,
            SaleMaliId = SaleMali.SaleMali.Id,
            Status = DocStatus.Final_Verified,
            UserId = ConstValues.User.Id
        };
        var children = new List<AccDocArticles>();
        var sum = factor.BuyFactorArticles.Sum(a => a.FinalPrice);
        var accountIds = GetAccountIds(factor.BuyFactorArticles.Select(a => a.Product).ToList());
        var openDoc = new Dictionary<int, decimal>();
        // Sums FinalPrice per account. For example, products 1 and 2 under account 501 at 100 and
        // 50, and product 3 under 502 at 70, give 501 at 150 and 502 at 70, against 220 on
        // OpenAccount.
        foreach (var productAccount in accountIds)
        {
            if (openDoc.ContainsKey(productAccount.Value))
            {
                openDoc[productAccount.Value] += factor.BuyFactorArticles.Where(a => a.ProductId == productAccount.Key).Sum(x => x.FinalPrice);
            }
            else
            {
                openDoc.Add(productAccount.Value, factor.BuyFactorArticles.Where(a => a.ProductId == productAccount.Key).Sum(x => x.FinalPrice));
            }
        }

        foreach (var account in openDoc)
        {
            children.Add(new AccDocArticles()
            {
                AccountId = account.Key,
                Amount = account.Value,
                Row = children.Count + 1,
                Type = ArticleNature.Mado,
                UserId = ConstValues.User.Id
            });
        }
        // Because every product was mapped by GetAccountIds, the per-account amounts always add up
        // to this row's sum.
        children.Add(new AccDocArticles()
        {
            AccountId = OpenAccount.Account.Id,
            Amount = sum,
            Row = children.Count + 1,
            Type = ArticleNature.Bede,
            UserId = ConstValues.User.Id
        });
        doc.Children = children;
        doc = accountService.AddDoc(doc);
        return doc;
    }

    /// <summary>
    /// Mirrors GetOpenDoc with the natures swapped. Product accounts take the Bede rows, and
    /// CloseAccount takes one Mado row for the total. The document is saved in the current
    /// financial year, not the target one.
    /// </summary>
    AccDocs GetClosingDoc(TrWarehouseFactors factor, Dictionary<int, double> avgPrices, DateTime close)
    {
        // Passes null for the year, so the number follows whatever GetLatestDocUId returns for
        // that argument.
        var uId = accountService.GetLatestDocUId(null) + 1;

        var doc = new AccDocs()
        {
            Cat = DocCats.CloseDocAuto,
            UId = uId,
            DocDate = factor.Date,
            Desc = "بابت حواله انبار اختتامیه خرید و فروش",
            IsAuto = true,
            SaleMaliId = ConstValues.SaleMali.Id,
            Status = DocStatus.Final_Verified,
            UserId = ConstValues.User.Id
        };
        var children = new List<AccDocArticles>();
        var sum = factor.WarehouseFactorArticles.Sum(a => a.FinalPrice);
        var accountIds = GetAccountIds(factor.WarehouseFactorArticles.Select(a => a.Product).ToList());
        var openDoc = new Dictionary<int, decimal>();
        foreach (var productAccount in accountIds)
        {
            if (openDoc.ContainsKey(productAccount.Value))
            {
                openDoc[productAccount.Value] += factor.WarehouseFactorArticles.Where(a => a.ProductId == productAccount.Key).Sum(x => x.FinalPrice);
            }
            else
            {
                openDoc.Add(productAccount.Value, factor.WarehouseFactorArticles.Where(a => a.ProductId == productAccount.Key).Sum(x => x.FinalPrice));
            }
        }

        foreach (var account in openDoc)
        {
            children.Add(new AccDocArticles()
            {
                AccountId = account.Key,
                Amount = account.Value,
                Row = children.Count + 1,
                Type = ArticleNature.Bede,
                UserId = ConstValues.User.Id
            });
        }
        children.Add(new AccDocArticles()
        {
            AccountId = CloseAccount.Account.Id,
            Amount = sum,
            Row = children.Count + 1,
            Type = ArticleNature.Mado,
            UserId = ConstValues.User.Id
        });
        doc.Children = children;
        doc = accountService.AddDoc(doc);
        return doc;
    }

    /// <summary>
    /// Maps each distinct product id to the ledger account of its category, resolved up the
    /// category tree. A repeated product is mapped only once.
    /// </summary>
    Dictionary<int, int> GetAccountIds(List<TrProducts> products)
    {
        // Climbs through parent categories until one has a positive RelatedAccountId. For example,
        // category 12 with none and parent 3 with account 501 resolves to 501. A root with no
        // account makes ParentCatId.Value throw, and Single throws if the id is absent or
        // duplicated in cats.
        int GetProductCatAccountId(int catId)
        {
            var cat = cats.Single(r => r.Id == catId);
            // A null RelatedAccountId fails the <= 0 comparison, so the explicit null test is what
            // catches it.
            if (cat.RelatedAccountId <= 0 || cat.RelatedAccountId == null)
            {
                return GetProductCatAccountId(cat.ParentCatId.Value);
            }

            return cat.RelatedAccountId.Value;
        }
        Dictionary<int, int> accountIds = new Dictionary<int, int>();
        foreach (var product in products)
        {
            if (!accountIds.ContainsKey(product.Id))
            {
                accountIds.Add(product.Id, GetProductCatAccountId(product.CatId));
            }
        }

        return accountIds;
    }

    /// <summary>
    /// Creates the opening buy factor in the target year, dated on the open date. Each row copies
    /// one warehouse factor row, and TotalPrice is set equal to FinalPrice.
    /// </summary>
    TrBuyFactors GetBuyFactor(TrWarehouseFactors warehouseFactor, DateTime open)
    {

        var factorUId = buyService.GetLatestBuyFactorUId();
        // The customer is the Customer-type float item with a fixed name. First throws if no such
        // item exists.
        var systemFloatItemId = floatService.GetFloatItems(FloatTypes.Customer).First(a => a.Name == "سیستم").Id;
        _ = floatService.GetFloatGroups(FloatTypes.Customer).First().Id;
        var factor = new TrBuyFactors()
        {
            CustomerId = systemFloatItemId,
            FactorType = FactorTypes.BUY_TMP_OPEN,
            Status = SellFactorStatuses.Saved,
            Time = DateTime.Now.TimeOfDay,
            Desc = "افتتاحیه ایجاد شده از اختتامیه سال مالی قبل",
            Date = open,
            UId = factorUId,
            UserId = ConstValues.User.Id,
            SaleMaliId = SaleMali.SaleMali.Id
        };

        var articles = new List<TrBuyFactorArticles>();
        foreach (var article in warehouseFactor.WarehouseFactorArticles)
        {
            var buyArticle = new TrBuyFactorArticles()
            {
                FinalPrice = article.FinalPrice,
                Price = article.Price,
                ProductId = article.ProductId,
                Quantity = article.Quantity,
                Row = articles.Count + 1,
                TotalPrice = article.FinalPrice,
                UnitId = article.UnitId,
                UserUnitId = article.UserUnitId,
                WarehouseId = article.WarehouseId
            };
            articles.Add(buyArticle);

        }

        factor.BuyFactorArticles = articles;
        factor = buyService.InsertBuyFactor(factor);
        return factor;
    }

    /// <summary>
    /// Builds and saves the closing warehouse factor in the current year, dated on the close date.
    /// Its rows are numbered continuously across all warehouses.
    /// </summary>
    async Task<TrWarehouseFactors> GetWarehouseFactor(Dictionary<TrWarehouses, Dictionary<int, decimal>> warehouseMojudis, Dictionary<int, double> avgPrices, DateTime close)
    {
        var factorUId = sellService.GetLatestWarehouseFactorUId();
        var factor = new TrWarehouseFactors()
        {
            HasDoc = true,
            Time = DateTime.Now.TimeOfDay,
            UId = factorUId,
            UserId = ConstValues.User.Id,
            WarehouseFactorType = TrWarehouseFactors.WarehouseFactorTypes.Warehouse_InRemainAuto,
            Date = close,
            SaleMaliId = ConstValues.SaleMali.Id
        };

        var articles = new List<TrWarehouseFactorArticles>();
        foreach (var warehouseMojudi in warehouseMojudis)
        {
            foreach (var mojudi in warehouseMojudi.Value)
            {
                // Only positive quantities are carried over, so zero and negative stock produce no
                // row.
                if (mojudi.Value > 0)
                {
                    // A product with no average price is valued at 0. Otherwise the double price
                    // becomes a decimal, so a quantity of 4 at 2.5 gives a FinalPrice of 10.
                    var price = avgPrices.ContainsKey(mojudi.Key) ? Convert.ToDecimal(avgPrices[mojudi.Key]) : 0;

                    // Throws if a stocked product is missing from allProducts. The product's base
                    // unit is used as both the unit and the user unit.
                    var product = allProducts.First(a => a.Id == mojudi.Key);
                    var warehouseArticle = new TrWarehouseFactorArticles()
                    {
                        Desc = "بابت اختتامیه",
                        Price = price,
                        ProductId = product.Id,
                        WarehouseId = warehouseMojudi.Key.Id,
                        UnitId = product.BaseUnitId,
                        Quantity = mojudi.Value,
                        Row = articles.Count + 1,
                        UserUnitId = product.BaseUnitId,
                        FinalPrice = price * mojudi.Value
                    };
                    articles.Add(warehouseArticle);
                }
            }
        }
        
        factor.WarehouseFactorArticles = articles;
        factor = await sellService.InsertWarehouseFactor(factor);
        return factor;
    }

    public string Title => "اختتامیه خرید و فروش";
    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Runs as async void, so Submit can be invoked before these loads finish. Nothing here clears
    /// the collections, and each call appends to them.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        var products = await productService.GetSimpleProducts(null);
        allProducts = products.ToList();
        var result = await accountService.GetRawAccountsWithParent(true);
        // Reads result.Result, and an account counts as a leaf when Children is null or empty.
        Accounts.AddRange(result.Result.Where(a => a.Children == null || a.Children.Count() == 0));
        SaleMalis.AddRange(userRepository.GetSaleMalis().Select(a => new SaleMaliDto() { SaleMali = a }));
        cats = productService.GetCats().ToList();
    }
}
