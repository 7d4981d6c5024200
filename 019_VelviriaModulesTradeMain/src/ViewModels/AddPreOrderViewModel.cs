/*
 * Backs a form that creates a sales pre-order or edits one passed in by navigation. On first
 * navigation it loads units, price types, warehouses, persons and the next number. Articles come
 * back from the article dialog through AddSellArticleEvent, and every change to the article list
 * or to the factor-level discount, cost or extra recomputes the displayed totals. Submit checks
 * the form, then either updates the loaded pre-order or inserts a new one. It then fills and shows
 * a Stimulsoft report, publishes AddPreOrderEvent and closes the tab. The locker field is shared
 * state that keeps the discount percent and amount setters from driving each other in a loop.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using NumberToWordsLib;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class AddPreOrderViewModel : ViewModelBase, INavigationAware
{
    int uId;
    string date;
    string desc;
    TrUnits unit;
    TrPriceTypes priceType;
    TrWarehouses warehouse;
    /// <summary>
    /// Factor-level discount, held both as a percent and as an amount. SetDiscounts keeps the two
    /// in step against the sum of the article final prices.
    /// </summary>
    decimal discountPercent;
    decimal discountAmount;
    decimal cost;
    decimal extra;
    decimal totalPrice;
    decimal taxes;
    decimal extras;
    decimal finalPrice;
    decimal totalDiscount;
    /// <summary>
    /// Display copies of the decimal totals, written only by their matching decimal setters.
    /// </summary>
    string totalPriceValue;
    string taxesValue;
    string extrasValue;
    string finalPriceValue;
    string totalDiscountValue;

    readonly ISellService sellService;
    readonly IProductService productService;
    readonly IWarehouseService warehouseService;
    readonly ISharedAccountService accountService;
    readonly IDialogService dialogService;
    readonly IEventAggregator eventAggregator;
    readonly IRegionManager regionManager;
    readonly ISharedFloatService floatService;

    bool havePersonFloat;
    bool haveProjectFloat;
    bool haveCostCenterFloat;
    /// <summary>
    /// Set while SetDiscounts writes one discount field, so the setter it triggers does not call
    /// back into the conversion in the other direction.
    /// </summary>
    bool locker;
    string totalAvarez;
    string totalTax;
    /// <summary>
    /// Set at the end of the first OnNavigatedTo, so later navigations to this reused instance do
    /// not reload lookups or add the lists a second time.
    /// </summary>
    bool isLoaded;
    FloatItems person;
    int expireDays;
    SellArticleDto article;
    /// <summary>
    /// Non-null only when a pre-order arrived in the "factor" navigation parameter; Submit then
    /// updates it instead of inserting a new one.
    /// </summary>
    TrPreOrders preFactor;
    private bool isFormal;

    public bool IsFormal { get => isFormal; set => SetProperty(ref isFormal, value); }

    public SellArticleDto Article
    {
        get => article;
        set => SetProperty(ref article, value);
    }

    public int ExpireDays
    {
        get => expireDays;
        set => SetProperty(ref expireDays, value);
    }

    public FloatItems Person { get => person; set => SetProperty(ref person, value); }

    public string TotalPriceValue { get => totalPriceValue; set => SetProperty(ref totalPriceValue, value); }
    public string TaxesValue { get => taxesValue; set => SetProperty(ref taxesValue, value); }
    public string ExtrasValue { get => extrasValue; set => SetProperty(ref extrasValue, value); }
    public string FinalPriceValue { get => finalPriceValue; set => SetProperty(ref finalPriceValue, value); }
    public string TotalDiscountValue { get => totalDiscountValue; set => SetProperty(ref totalDiscountValue, value); }

    /// <summary>
    /// The text copy is the amount with no decimals and group separators from the current culture,
    /// plus the rial suffix; zero or a negative value shows as an empty string. The other formatted
    /// totals below follow the same rule.
    /// </summary>
    public decimal TotalDiscount
    {
        get => totalDiscount;
        set
        {
            SetProperty(ref totalDiscount, value);
            if (value > 0)
            {
                TotalDiscountValue = $"{value:n0} ریال";
            }
            else
            {
                TotalDiscountValue = string.Empty;
            }
        }
    }

    public bool HavePersonFloat { get => havePersonFloat; set => SetProperty(ref havePersonFloat, value); }
    public bool HaveProjectFloat { get => haveProjectFloat; set => SetProperty(ref haveProjectFloat, value); }
    public bool HaveCostCenterFloat { get => haveCostCenterFloat; set => SetProperty(ref haveCostCenterFloat, value); }

    public decimal TotalPrice
    {
        get => totalPrice;
        set
        {
            SetProperty(ref totalPrice, value);
            if (value > 0)
            {
                TotalPriceValue = $"{value:n0} ریال";
            }
            else
            {
                TotalPriceValue = string.Empty;
            }
        }
    }

    public decimal Taxes
    {
        get => taxes;
        set
        {
            SetProperty(ref taxes, value);
            if (value > 0)
            {
                TaxesValue = $"{value:n0} ریال";
            }
            else
            {
                TaxesValue = string.Empty;
            }
        }
    }

    public decimal Extras
    {
        get => extras;
        set
        {
            SetProperty(ref extras, value);
            if (value > 0)
            {
                ExtrasValue = $"{value:n0} ریال";
            }
            else
            {
                ExtrasValue = string.Empty;
            }
        }
    }

    public decimal FinalPrice
    {
        get => finalPrice;
        set
        {
            SetProperty(ref finalPrice, value);
            if (value > 0)
            {
                FinalPriceValue = $"{value:n0} ریال";
            }
            else
            {
                FinalPriceValue = string.Empty;
            }
        }
    }

    /// <summary>
    /// Setting the percent derives the amount. Example: article final prices summing to 2,000,000
    /// with 5 percent give 2,000,000 × 0.05 = 100,000. The amount setter fires during this, but
    /// locker stops it from recomputing the percent.
    /// </summary>
    public decimal DiscountPercent
    {
        get => discountPercent;
        set
        {
            SetProperty(ref discountPercent, value);
            SetDiscounts(false);
            SetAmounts();
        }
    }

    /// <summary>
    /// Setting the amount derives the percent. Example: 100,000 against a 2,000,000 total gives
    /// 100,000 / 2,000,000 × 100 = 5.
    /// </summary>
    public decimal DiscountAmount
    {
        get => discountAmount;
        set
        {
            SetProperty(ref discountAmount, value);
            SetDiscounts(true);
            SetAmounts();
        }
    }
    public string TotalTax { get => totalTax; set => SetProperty(ref totalTax, value); }
    public string TotalAvarez { get => totalAvarez; set => SetProperty(ref totalAvarez, value); }

    /// <summary>
    /// Cost and Extra feed Extras and FinalPrice, so each change recomputes the totals at once.
    /// </summary>
    public decimal Cost { get => cost; set { SetProperty(ref cost, value); SetAmounts(); } }
    public decimal Extra { get => extra; set { SetProperty(ref extra, value); SetAmounts(); } }

    public string Desc { get => desc; set => SetProperty(ref desc, value); }
    public int UId { get => uId; set => SetProperty(ref uId, value); }
    public string Date { get => date; set => SetProperty(ref date, value); }
    public TrUnits Unit { get => unit; set => SetProperty(ref unit, value); }
    public TrWarehouses Warehouse { get => warehouse; set => SetProperty(ref warehouse, value); }
    public TrPriceTypes PriceType { get => priceType; set => SetProperty(ref priceType, value); }

    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand AddArticleCommand { get; set; }
    public DelegateCommand EditArticleCommand { get; set; }
    public DelegateCommand<SellArticleDto> RemoveArticleCommand { get; set; }

    /// <summary>
    /// Lists bound to the view's pickers and grid. The lookup lists are filled once, on the UI
    /// thread, in OnNavigatedTo.
    /// </summary>
    public ObservableCollection<TrUnits> Units { get; set; } = new ObservableCollection<TrUnits>();
    public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new ObservableCollection<TrPriceTypes>();
    public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new ObservableCollection<TrWarehouses>();
    public ObservableCollection<SellArticleDto> Articles { get; set; } = new ObservableCollection<SellArticleDto>();
    public ObservableCollection<FloatItems> Persons { get; set; } = new ObservableCollection<FloatItems>();

    public AddPreOrderViewModel(ISellService sellService,
                                 IProductService productService,
                                 IWarehouseService warehouseService,
                                 ISharedAccountService accountService,
                                 IDialogService dialogService,
                                 IEventAggregator eventAggregator,
                                 IRegionManager regionManager,
                                 ISharedFloatService floatService)
    {
        Title = "پیش فاکتور فروش";
        SubmitCommand = new DelegateCommand(Submit);
        AddArticleCommand = new DelegateCommand(AddArticle);
        EditArticleCommand = new DelegateCommand(EditArticle);
        RemoveArticleCommand = new DelegateCommand<SellArticleDto>(RemoveArticle);
        this.sellService = sellService;
        this.productService = productService;
        this.warehouseService = warehouseService;
        this.accountService = accountService;
        this.dialogService = dialogService;
        this.eventAggregator = eventAggregator;
        this.regionManager = regionManager;
        this.floatService = floatService;
        // Articles built in the article dialog arrive through this event; the callback passed to
        // the dialog in AddArticle does nothing.
        this.eventAggregator.GetEvent<AddSellArticleEvent>().Subscribe(HandleArticleAdded);
        // Every add, remove, clear or replace in Articles recomputes the totals and the discount
        // percent.
        Articles.CollectionChanged += Articles_CollectionChanged;
        // Default date text for the form; Submit later parses it with PersianDateTime.Parse and
        // rejects the save if that fails.
        Date = DateTime.Now.ToShortDateString();
    }

    /// <summary>
    /// A null row is ignored. Otherwise the row is removed only after the user answers Yes, and the
    /// remaining rows are then renumbered.
    /// </summary>
    private void RemoveArticle(SellArticleDto obj)
    {
        if (obj == null)
        {
            return;
        }

        this.dialogService.ShowMessageDialog("هشدار", "آیا از حذف این ردیف اطمینان دارید؟", MessageDialogButtons.YesNo,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    Articles.Remove(obj);
                    UpdateRows();
                }
            });
    }

    /// <summary>
    /// Renumbers rows from 1 in list order, so removing row 2 of three turns row 3 into row 2. The
    /// list is cleared and refilled so the grid shows the new numbers. The Clear also raises a
    /// reset that recomputes the totals.
    /// </summary>
    void UpdateRows()
    {
        var models = Articles.ToList();
        for (int i = 0; i < Articles.Count; i++)
        {
            models[i].SellFactorArticle.Row = i + 1;
        }
        Articles.Clear();
        Articles.AddRange(models);
    }

    /// <summary>
    /// Reopens the article dialog for the selected row, passing that row's own unit, row number and
    /// article. On Yes, the edited article replaces the selected item. Tax on the edited row turns
    /// IsFormal on; nothing here turns it back off.
    /// </summary>
    void EditArticle()
    {
        if (Article is null)
        {
            return;
        }
        var parameters = new DialogParameters();
        // HandleArticleAdded accepts only this event source, so the dialog must echo it back for
        // an added article to be taken.
        parameters.Add("eventSource", Velviria.Models.Dtos.BuyArticleDto.EventSources.FactorArticleView);
        parameters.Add("units", Units.ToList());
        parameters.Add("defaultUnit", Article.SellFactorArticle.Unit);
        parameters.Add("defaultPriceType", PriceType);
        parameters.Add("warehouses", Warehouses.ToList());
        parameters.Add("defaultWarehouse", Warehouse);
        parameters.Add("row", Article.SellFactorArticle.Row);
        parameters.Add("side", PriceSides.Bargozar);
        parameters.Add("article", Article.SellFactorArticle);

        dialogService.ShowDialog("AddFactorArticleDView", parameters, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                var newItem = new SellArticleDto { SellFactorArticle = r.Parameters.GetValue<TrSellFactorArticles>("editedArticle") };
                Articles.NotifyItemUpdated(Article, newItem);
                if (newItem.SellFactorArticle.Tax > 0)
                {
                    IsFormal = true;
                }
            }
        });
    }

    /// <summary>
    /// SetDiscounts(true) keeps the discount amount fixed and recomputes the percent against the
    /// new total; SetAmounts runs again at its end.
    /// </summary>
    private void Articles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        SetAmounts();
        SetDiscounts(true);
    }

    /// <summary>
    /// All totals are recomputed from the rows plus the factor-level fields. Example: rows with
    /// final prices 1,000,000 and 500,000, discount 100,000, cost 20,000 and extra 30,000 give
    /// Extras 50,000 and FinalPrice 1,500,000 − 100,000 + 50,000 = 1,450,000. TotalDiscount adds
    /// the row discounts to the factor discount, and Taxes adds tax and avarez together.
    /// </summary>
    void SetAmounts()
    {
        TotalTax = $"{Articles.Sum(a => a.SellFactorArticle.Tax):n0} ریال";
        TotalAvarez = $"{Articles.Sum(a => a.SellFactorArticle.Avarez):n0} ریال";
        TotalPrice = Articles.Sum(a => a.SellFactorArticle.TotalPrice);
        TotalDiscount = Articles.Sum(a => a.SellFactorArticle.Discount) + DiscountAmount;
        Taxes = Articles.Sum(a => a.SellFactorArticle.Tax) + Articles.Sum(a => a.SellFactorArticle.Avarez);
        Extras = Extra + Cost;
        FinalPrice = Articles.Sum(a => a.SellFactorArticle.FinalPrice) - DiscountAmount + Extras;
    }

    /// <summary>
    /// fromAmount picks the direction of the conversion: true derives the percent from the amount,
    /// false derives the amount from the percent. A zero total yields 0 to avoid dividing by zero.
    /// SetAmounts runs even when locker blocks the conversion.
    /// </summary>
    void SetDiscounts(bool fromAmount)
    {
        if (!locker)
        {
            locker = true;
            var totalFinalPrice = Articles.Sum(a => a.SellFactorArticle.FinalPrice);
            if (fromAmount)
            {
                DiscountPercent = totalFinalPrice == 0 ? 0 : DiscountAmount / totalFinalPrice * 100;
            }
            else
            {
                DiscountAmount = totalFinalPrice == 0 ? 0 : totalFinalPrice * (DiscountPercent / 100);
            }
            locker = false;
        }
        SetAmounts();
    }

    /// <summary>
    /// Events from other sources are ignored. Accepted articles are marked internal and appended.
    /// Any tax on them makes the whole pre-order formal.
    /// </summary>
    void HandleArticleAdded(SellArticleDto obj)
    {
        if (obj.EventSource == BuyArticleDto.EventSources.FactorArticleView)
        {
            obj.IsInternal = true;
            Articles.Add(obj);
            if (obj.SellFactorArticle.Tax > 0)
            {
                IsFormal = true;
            }
        }
    }

    /// <summary>
    /// Opens the article dialog for a new row, numbered one past the current count, with the form's
    /// default unit, price type and warehouse. Unlike editing, it also tells the dialog whether the
    /// factor is already formal.
    /// </summary>
    void AddArticle()
    {
        var parameters = new DialogParameters();
        parameters.Add("eventSource", Velviria.Models.Dtos.BuyArticleDto.EventSources.FactorArticleView);
        parameters.Add("units", Units.ToList());
        parameters.Add("defaultUnit", Unit);
        parameters.Add("defaultPriceType", PriceType);
        parameters.Add("warehouses", Warehouses.ToList());
        parameters.Add("defaultWarehouse", Warehouse);
        parameters.Add("row", Articles.Count + 1);
        parameters.Add("side", PriceSides.Bargozar);
        parameters.Add("isFormalFactor", IsFormal);

        dialogService.ShowDialog("AddFactorArticleDView", parameters, r =>
        {
        });
    }

    /// <summary>
    /// The checks run in order, and the first one that fails shows its warning and stops the save.
    /// The credit check compares the sum of row final prices, before the factor discount, cost and
    /// extra, with the current role's BuyRequestCredit.
    /// </summary>
    async void Submit()
    {
        if (Articles.Count == 0)
        {
            dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود");
            return;
        }
        else if (Warehouse is null)
        {
            dialogService.ShowMessageDialog("هشدار", "انبار انتخاب نشده است");
            return;
        }
        else if (ExpireDays <= 0)
        {
            dialogService.ShowMessageDialog("هشدار", "تاریخ اعتبار پیش فاکتور مشخص نشده است");
            return;
        }
        else if (Articles.Sum(a => a.SellFactorArticle.FinalPrice) > ConstValues.User.Role.BuyRequestCredit)
        {
            dialogService.ShowMessageDialog("هشدار", "امکان ثبت این پیش فاکتور با توجه به اعتبار نقش شما وجود ندارد");
            return;
        }
        // This local shadows the date field; from here on, date is the parsed value, while the
        // Date property still holds the text sent to the report.
        DateTime date;
        try
        {
            // A date that fails to parse stops the save.
            date = PersianDateTime.Parse(Date).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
            return;
        }
        // Both bounds are inclusive: a date equal to the fiscal year's start or end is accepted. A
        // missing bound is not checked.
        if (ConstValues.SaleMali.Until is not null && date > ConstValues.SaleMali.Until || ConstValues.SaleMali.From is not null && date < ConstValues.SaleMali.From)
        {
            dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
            return;
        }
        // Each row is copied into a pre-order article with Remain starting equal to Quantity.
        // UserUnitId falls back to UnitId when no user unit is set.
        var articles = new List<TrPreOrderArticles>();
        foreach (var article in Articles.Select(a => a.SellFactorArticle))
        {
            articles.Add(new TrPreOrderArticles
            {
                Avarez = article.Avarez,
                Desc = article.Desc,
                Discount = article.Discount,
                FinalPrice = article.FinalPrice,
                Price = article.Price,
                Product = article.Product,
                Quantity = article.Quantity,
                ProductId = article.ProductId,
                Remain = article.Quantity,
                Row = article.Row,
                Tax = article.Tax,
                TotalPrice = article.TotalPrice,
                UnitId = article.UnitId,
                Unit = article.Unit,
                UserUnitId = article.UserUnit?.Id ?? article.UnitId,
                ShowPackage = article.ShowPackage
            });
        }
        TrPreOrders request = null;
        // Edit mode changes the loaded entity in place and links the person by id. The expiry is
        // the parsed date plus ExpireDays, so 10 days after a given date gives that date plus 10.
        if (preFactor is not null)
        {
            preFactor.PreOrderArticles = articles;
            preFactor.Date = date;
            preFactor.WarehouseId = Warehouse.Id;
            preFactor.PersonFloatId = Person?.Id;
            preFactor.ExpireDate = date.AddDays(ExpireDays);
            preFactor.Discount = DiscountAmount;
            preFactor.Desc = Desc;
            preFactor.Cost = Cost;
            preFactor.Extra = Extra;
            preFactor.IsFormal = IsFormal;
            preFactor = await sellService.UpdatePreOrder(preFactor);
            dialogService.ShowMessageDialog("پیغام", "ویرایش با موفقیت انجام شد");
        }
        else
        {
            // Insert mode also records the current user, the number loaded on navigation and the
            // current fiscal year.
            request = new TrPreOrders
            {
                PreOrderArticles = articles,
                Date = date,
                UserId = ConstValues.User.Id,
                UId = UId,
                WarehouseId = Warehouse.Id,
                PersonFloat = Person,
                ExpireDate = date.AddDays(ExpireDays),
                Discount = DiscountAmount,
                Cost = Cost,
                Desc = Desc,
                Extra = Extra,
                IsFormal = IsFormal,
                SaleMaliId = ConstValues.SaleMali.Id
            };
            request = await sellService.InsertPreOrder(request);
            dialogService.ShowMessageDialog("پیغام", "پیش فاکتور با موفقیت ثبت شد");
        }

        // The report template is loaded from this relative path.
        var reportFile = "Reports/SellFactor.mrt";

        // With no person selected, id 0 is requested; the address and phone fields below read from
        // whatever that call returns.
        var p = await floatService.GetPerson(Person?.Id ?? 0);
        var report = new StiReport();
        report.Load(reportFile);
        report.Dictionary.Variables["Deposit"].Value = "";
        report.Dictionary.Variables["Date"].Value = Date;
        report.Dictionary.Variables["UId"].Value = UId.ToString();
        report.Dictionary.Variables["Person"].Value = Person?.Name;
        report.Dictionary.Variables["Cost"].Value = Cost.ToString();
        report.Dictionary.Variables["Extra"].Value = Extra.ToString();
        report.Dictionary.Variables["FactorDiscount"].Value = DiscountAmount.ToString();
        // TotalTax is already formatted text holding tax only, without avarez.
        report.Dictionary.Variables["Tax"].Value = TotalTax.ToString();
        report.Dictionary.Variables["FinalPrice"].Value = FinalPrice.ToString();
        report.Dictionary.Variables["Address"].Value = p.Address;
        report.Dictionary.Variables["Phone"].Value = p.Phone;
        report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
        report.Dictionary.Variables["FactorType"].Value = "پیش فاکتور فروش";
        // The final price is also written out in Persian words, followed by the rial suffix.
        report.Dictionary.Variables["FinalPriceValue"].Value = NumberToWordsLib.HumanReadableInteger.NumberToText(FinalPrice, Language.Persian) + " ریال";
        report.Dictionary.Variables["Mobile"].Value = p.Mobile;
        report.Dictionary.Variables["PostalCode"].Value = p.PostalCode;
        report.Dictionary.Variables["FactorDesc"].Value = Desc;
        report.Dictionary.Variables["ExpireDate"].Value = date.AddDays(ExpireDays).ConvertMiladiToShamsi();
        // Set only when the template defines the variable. The value is a ratio, not a percent:
        // 100,000 on 2,000,000 gives 0.05.
        if (report.Dictionary.Variables.Contains("TotalDiscountPercent"))
        {
            report.Dictionary.Variables["TotalDiscountPercent"].Value = (Articles.Sum(a => a.FinalPrice) == 0 ? 0 : DiscountAmount / Articles.Sum(a => a.FinalPrice)).ToString();
        }
        // When the setting is on, the buyer's remaining balance is the last entry returned for the
        // person's float item, or 0 if nothing comes back. The balance without this factor is
        // shown only when it is positive: 3,000,000 − 1,450,000 = 1,550,000 is shown.
        if (ConstValues.Settings.FirstOrDefault(a => a.Key == "EnableRemainingInInformalSellFactor")?.BoolValue ?? false)
        {
            var floatRemains = await floatService.GetFloatRemains(new FloatRequest { FloatItemIds = new List<int> { p.FloatItemId } });
            var remain = floatRemains?.LastOrDefault().Value ?? 0;
            var remainString = $"مانده حساب خریدار: {remain.ConvertDecimalToString()}";
            report.Dictionary.Variables["CustomerRemain"].Value = remainString;
            var remainstring2 = $"مانده حساب بدون این فاکتور: {(remain - FinalPrice).ConvertDecimalToString()}";
            if (remain - FinalPrice > 0)
            {
                report.Dictionary.Variables["CustomerPureRemain"].Value = remainstring2;
            }
        }
        // One report row per article. Tax combines tax and avarez, and DiscountPercent is the row
        // discount over the row total price, with 0 when the total is zero.
        report.RegBusinessObject("Items", Articles.Select(a => new
        {
            Name = a.SellFactorArticle.Product.Name,
            Price = a.UnitPrice,
            Quantity = a.UnitQuantity,
            RowDiscount = a.SellFactorArticle.Discount,
            RowPrice = a.SellFactorArticle.FinalPrice,
            ProductUId = a.SellFactorArticle.Product.UId,
            Tax = a.SellFactorArticle.Tax + a.SellFactorArticle.Avarez,
            DiscountPercent = a.SellFactorArticle.TotalPrice == 0 ? 0 : a.SellFactorArticle.Discount / a.SellFactorArticle.TotalPrice
        }));
        // The report is rendered and shown before the events go out; the event carries the
        // inserted pre-order, or else the updated one.
        report.RenderWithWpf(true);
        report.ShowWithWpf();
        eventAggregator.GetEvent<AddPreOrderEvent>().Publish(new PreOrderDto { PreOrder = request ?? preFactor });
        eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("AddPreOrderView");
    }

    /// <summary>
    /// A product with zero per box returns "0" instead of dividing by zero. Otherwise 24 units at
    /// 12 per box give 2, formatted by StupidFormat.
    /// </summary>
    string GetBox(TrProducts product, decimal quantity)
    {
        if (product.InBoxCount == 0)
        {
            return "0";
        }
        return (quantity / (decimal)product.InBoxCount).StupidFormat();
    }

    public override bool IsRepeat => false;

    /// <summary>
    /// Always true, so navigation reuses this instance, and isLoaded then guards the one-time
    /// loading.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Lookups load one after another. The bound collections are filled through the dispatcher, so
    /// the adds happen on the UI thread.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!isLoaded)
        {
            var uid = await sellService.GetLatestPreOrderUId();
            var units = await productService.GetUnits();
            var priceTypes = await productService.GetPriceTypes();
            var warehouses = await warehouseService.GetWarehouses();
            var persons = await floatService.GetPersons();
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                UId = uid;
                Units.AddRange(units.Payload);
                PriceTypes.AddRange(priceTypes.Payload);
                Warehouses.AddRange(warehouses.Payload);
                Persons.AddRange(persons.Result.Select(a => a.FloatItem));
            });
            if (navigationContext.Parameters.ContainsKey("factor"))
            {
                preFactor = navigationContext.Parameters.GetValue<TrPreOrders>("factor");
                // Rebuilds the rows from the stored articles. Unit is looked up among the loaded
                // units by id. UserUnit is taken from the stored user unit, then a lookup by
                // UserUnitId, then the stored unit. Adding them raises collection changes, so the
                // totals are computed.
                Articles.AddRange(preFactor.PreOrderArticles.Select(a => new SellArticleDto
                {
                    SellFactorArticle = new()
                    {
                        Product = a.Product,
                        ProductId = a.ProductId,
                        Quantity = a.Quantity,
                        UnitId = a.UnitId,
                        Unit = units.Payload.FirstOrDefault(x => x.Id == a.UnitId),
                        Price = a.Price,
                        TotalPrice = a.TotalPrice,
                        Discount = a.Discount,
                        Tax = a.Tax,
                        Avarez = a.Avarez,
                        FinalPrice = a.FinalPrice,
                        Id = a.Id,
                        Row = a.Row,
                        UserUnit = a.UserUnit ?? units.Payload.FirstOrDefault(x => x.Id == a.UserUnitId) ?? a.Unit,
                        UserUnitId = a.UserUnit?.Id ?? a.UnitId,
                        Desc = a.Desc,
                        ShowPackage = a.ShowPackage
                    }
                }));
                // DiscountAmount is set after the rows so its percent is derived from the loaded
                // total. ExpireDays is the whole number of days between the stored dates, and the
                // cast drops any fraction. Cost and Extra recompute the totals as they are set.
                Warehouse = preFactor.Warehouse;
                Person = Persons.FirstOrDefault(a => a.Id == preFactor.PersonFloatId);
                ExpireDays = (int)(preFactor.ExpireDate - preFactor.Date).TotalDays;
                DiscountAmount = preFactor.Discount;
                Title = $"ویرایش پیش فاکتور {preFactor.UId}";
                Desc = preFactor.Desc;
                Cost = preFactor.Cost;
                Extra = preFactor.Extra;


            }
            isLoaded = true;
        }
    }
}
