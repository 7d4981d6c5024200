/*
 * Backs a purchase remittance entry form that collects article rows, keeps running totals and a
 * form-level discount, and saves the result as a buy factor through the buy service. OnNavigatedTo
 * loads lookup lists once. A "factor" navigation parameter switches the form into edit mode with
 * that factor's rows. Rows arrive from the shared article dialog through an aggregator event, and
 * every change to Articles recomputes the totals and the discount percentage. Submit validates the
 * rows, person, date and fiscal year range. It then either updates the edited factor and closes
 * the tab, or inserts a new factor, optionally prints it, and resets the form for the next number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;

namespace Velviria.Modules.Trade.Main.ViewModels;

/// <summary>
/// Implements INavigationAware so that Prism calls OnNavigatedTo. That call fills the lookup
/// collections and, when a factor is passed in, the edit state, before any row can be added.
/// </summary>
internal class BuyHavaleViewModel : ViewModelBase, INavigationAware
{
    private int uId;
    private string date;
    private string desc;
    private string serial;
    private TrUnits unit;
    private TrPriceTypes priceType;
    private TrWarehouses warehouse;
    private AccountDto account;
    private FloatItemGroupDto project;
    private FloatItemGroupDto costCenter;
    private FloatItemGroupDto person;
    private decimal discountPercent;
    private decimal discountAmount;
    private decimal cost;
    private decimal extra;
    private decimal totalPrice;
    private decimal taxes;
    private decimal extras;
    private decimal finalPrice;
    private decimal totalDiscount;
    private string totalPriceValue;
    private string taxesValue;
    private string extrasValue;
    private string finalPriceValue;
    private string totalDiscountValue;
    private readonly IBuyService buyService;
    private readonly IProductService productService;
    private readonly IWarehouseService warehouseService;
    private readonly ISharedAccountService accountService;
    private readonly IDialogService dialogService;
    private readonly IEventAggregator eventAggregator;
    private readonly ISharedFloatService floatService;
    private readonly IAvgPriceService avgPriceService;
    private bool havePersonFloat;
    private bool haveProjectFloat;
    private bool haveCostCenterFloat;
    private IEnumerable<FloatItemGroupDto> floatItemGroupDtos;
    private IEnumerable<FloatGroupAccounts> floatGroupAccounts;
    /// <summary>
    /// Guard used by SetDiscounts while it writes one discount field from the other. The setter it
    /// triggers then recalculates amounts without starting a conversion back the other way.
    /// </summary>
    private bool locker;
    private string totalAvarez;
    private string totalTax;
    private IEnumerable<FloatItems> persons;
    private bool isFormal;
    private bool isEdit;
    /// <summary>
    /// Stays false until OnNavigatedTo has finished loading, so AddArticle does nothing while
    /// lookups are still empty.
    /// </summary>
    private bool isLoaded;
    private BuyArticleDto article;
    private bool allowNewArticle = true;
    /// <summary>
    /// True only while the add dialog opened by AddArticle is showing. HandleArticleAdded ignores
    /// row events that arrive at any other time.
    /// </summary>
    private bool awaitingArticle;
    /// <summary>
    /// Holds the factor passed in for editing. It is set only in edit mode, and Submit writes the
    /// form values back into it before updating.
    /// </summary>
    private TrBuyFactors editedFactor;

    public BuyArticleDto Article
    {
        get => article;
        set { SetProperty(ref article, value); }
    }

    public string Serial
    {
        get => serial;
        set { SetProperty(ref serial, value); }
    }

    public bool IsFormal
    {
        get => isFormal;
        set { SetProperty(ref isFormal, value); }
    }

    public bool AllowNewArticle
    {
        get => allowNewArticle;
        set { SetProperty(ref allowNewArticle, value); }
    }

    public string TotalPriceValue
    {
        get => totalPriceValue;
        set { SetProperty(ref totalPriceValue, value); }
    }

    public string TaxesValue
    {
        get => taxesValue;
        set { SetProperty(ref taxesValue, value); }
    }

    public string ExtrasValue
    {
        get => extrasValue;
        set { SetProperty(ref extrasValue, value); }
    }

    public string FinalPriceValue
    {
        get => finalPriceValue;
        set { SetProperty(ref finalPriceValue, value); }
    }

    public string TotalDiscountValue
    {
        get => totalDiscountValue;
        set { SetProperty(ref totalDiscountValue, value); }
    }

    /// <summary>
    /// Each display string shows the amount with group separators and a rial suffix when positive,
    /// and is blank for zero or negative values. For example, 1234567 gives "1,234,567" followed by
    /// the suffix.
    /// </summary>
    public decimal TotalDiscount
    {
        get => totalDiscount;
        set
        {
            SetProperty(ref totalDiscount, value);
            if (value > decimal.Zero)
                TotalDiscountValue = $"{value:n0}" + " ریال";
            else
                TotalDiscountValue = string.Empty;
        }
    }

    public bool HavePersonFloat
    {
        get => havePersonFloat;
        set
        {
            SetProperty(ref havePersonFloat, value);
        }
    }
    public bool HaveProjectFloat
    {
        get => haveProjectFloat;
        set
        {
            SetProperty(ref haveProjectFloat, value);
        }
    }
    public bool HaveCostCenterFloat
    {
        get => haveCostCenterFloat;
        set
        {
            SetProperty(ref haveCostCenterFloat, value);
        }
    }

    public decimal TotalPrice
    {
        get => totalPrice;
        set
        {
            SetProperty(ref totalPrice, value);
            if (value > decimal.Zero)
                TotalPriceValue = $"{value:n0}" + " ریال";
            else
                TotalPriceValue = string.Empty;
        }
    }

    public decimal Taxes
    {
        get => taxes;
        set
        {
            SetProperty(ref taxes, value);
            if (value > decimal.Zero)
                TaxesValue = $"{value:n0}" + " ریال";
            else
                TaxesValue = string.Empty;
        }
    }
    public decimal Extras
    {
        get => extras;
        set
        {
            SetProperty(ref extras, value);
            if (value > decimal.Zero)
                ExtrasValue = $"{value:n0}" + " ریال";
            else
                ExtrasValue = string.Empty;
        }
    }

    public decimal FinalPrice
    {
        get => finalPrice;
        set
        {
            SetProperty(ref finalPrice, value);
            if (value > decimal.Zero)
                FinalPriceValue = $"{value:n0}" + " ریال";
            else
                FinalPriceValue = string.Empty;
        }
    }

    /// <summary>
    /// Changing the percentage recomputes DiscountAmount from the sum of row final prices through
    /// SetDiscounts(false), then refreshes all totals.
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
    /// Changing the amount recomputes DiscountPercent from the sum of row final prices through
    /// SetDiscounts(true), so the two fields stay consistent.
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

    public string TotalTax
    {
        get => totalTax;
        set { SetProperty(ref totalTax, value); }
    }
    public string TotalAvarez
    {
        get => totalAvarez;
        set { SetProperty(ref totalAvarez, value); }
    }
    /// <summary>
    /// Cost and Extra are both added into Extras by SetAmounts, so changing either one moves
    /// FinalPrice by the same amount.
    /// </summary>
    public decimal Cost
    {
        get => cost;
        set
        {
            SetProperty(ref cost, value);
            SetAmounts();
        }
    }
    public decimal Extra
    {
        get => extra;
        set
        {
            SetProperty(ref extra, value);
            SetAmounts();
        }
    }
    public string Desc
    {
        get => desc;
        set { SetProperty(ref desc, value); }
    }


    public int UId
    {
        get => uId;
        set { SetProperty(ref uId, value); }
    }

    public string Date
    {
        get => date;
        set { SetProperty(ref date, value); }
    }


    public TrUnits Unit
    {
        get => unit;
        set
        {
            SetProperty(ref unit, value);
        }
    }
    public TrWarehouses Warehouse
    {
        get => warehouse;
        set
        {
            SetProperty(ref warehouse, value);
        }
    }

    public TrPriceTypes PriceType
    {
        get => priceType;
        set
        {
            SetProperty(ref priceType, value);
        }
    }

    /// <summary>
    /// floatGroupAccounts must already be loaded, because the float flags are derived from it.
    /// OnNavigatedTo assigns Account only after loading that list. A null account leaves the flags
    /// and lists as they were.
    /// </summary>
    public AccountDto Account
    {
        get => account;
        set
        {
            SetProperty(ref account, value);
            if (value != null)
            {
                HavePersonFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Person);
                HaveProjectFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Project);
                HaveCostCenterFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.CostCenter);
            }
            // Persons is cleared before it is refilled, so it lists only the person float items
            // whose group is linked to the newly chosen account.
            if (value != null && HavePersonFloat)
            {
                Persons.Clear();
                Persons.AddRange(floatItemGroupDtos
                    .Where(a => a.FloatItem.FloatType == FloatTypes.Person &&
                    a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
            }
            if (value != null && HaveProjectFloat)
                Projects.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Project &&
                    a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
            if (value != null && HaveCostCenterFloat)
                CostCenters.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.CostCenter &&
                    a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
        }

    }

    public FloatItemGroupDto Project
    {
        get => project;
        set { SetProperty(ref project, value); }
    }
    public FloatItemGroupDto Person
    {
        get => person;
        set { SetProperty(ref person, value); }
    }
    public FloatItemGroupDto CostCenter
    {
        get => costCenter;
        set { SetProperty(ref costCenter, value); }
    }

    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand AddArticleCommand { get; set; }
    public DelegateCommand EditArticleCommand { get; set; }
    public DelegateCommand<BuyArticleDto> RemoveArticleCommand { get; set; }

    public ObservableCollection<TrUnits> Units { get; set; } = new();
    public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new();
    public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();
    public ObservableCollection<FloatItemGroupDto> Projects { get; set; } = new();
    public ObservableCollection<FloatItemGroupDto> CostCenters { get; set; } = new();
    public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();
    public ObservableCollection<BuyArticleDto> Articles { get; set; } = new();
    private bool isBusy;
    /// <summary>
    /// Wires the commands and subscribes to the article event. The Articles change handler makes
    /// every add, remove, clear or item update recalculate totals.
    /// </summary>
    public BuyHavaleViewModel(ISellService sellService,
        IProductService productService,
        IWarehouseService warehouseService,
        ISharedAccountService accountService,
        IDialogService dialogService,
        IEventAggregator eventAggregator,
        ISharedFloatService floatService,
        IAvgPriceService avgPriceService,
        IBuyService buyService)
    {
        SubmitCommand = new DelegateCommand(Submit);
        AddArticleCommand = new DelegateCommand(AddArticle);
        EditArticleCommand = new DelegateCommand(EditArticle);
        RemoveArticleCommand = new DelegateCommand<BuyArticleDto>(RemoveArticle);
        this.productService = productService;
        this.warehouseService = warehouseService;
        this.accountService = accountService;
        this.dialogService = dialogService;
        this.eventAggregator = eventAggregator;
        this.floatService = floatService;
        this.avgPriceService = avgPriceService;
        this.buyService = buyService;
        // Rows built in the add dialog come back through this event, not through the dialog
        // callback. That is why the callback in AddArticle only ends the wait for rows.
        eventAggregator.GetEvent<AddBuyArticleEvent>().Subscribe(HandleArticleAdded);
        Articles.CollectionChanged += Articles_CollectionChanged;
        // Starts the form with today's date as a short date string in the current culture. Submit
        // later parses this string back.
        Date = DateTime.Now.ToShortDateString();
    }

    /// <summary>
    /// Asks for a Yes/No confirmation and removes the row only on Yes, then renumbers the remaining
    /// rows so they stay consecutive.
    /// </summary>
    private void RemoveArticle(BuyArticleDto obj)
    {
        if (obj == null)
            return;
        dialogService.ShowMessageDialog("هشدار", "آیا از حذف این ردیف اطمینان دارید؟", MessageButtons.YesNo, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                Articles.Remove(obj);
                UpdateRows();
            }
        });
    }

    /// <summary>
    /// Rewrites each row number to its position plus one. For example, removing row 2 of rows 1, 2,
    /// 3 leaves rows 1 and 3, which become 1 and 2.
    /// </summary>
    private void UpdateRows()
    {
        var items = Articles.ToList();
        for (int i = 0; i < Articles.Count; i++)
        {
            items[i].BuyFactorArticle.Row = i + 1;
        }
        // Clearing and re-adding the renumbered items raises collection change notifications. This
        // refreshes the bound list and triggers a recalculation of the totals.
        Articles.Clear();
        Articles.AddRange(items);
    }

    /// <summary>
    /// Reopens the shared article dialog on the selected row with that row's unit, warehouse, row
    /// number and data. On Yes, it wraps the returned edited article in a new BuyArticleDto and
    /// hands the old and new rows to NotifyItemUpdated.
    /// </summary>
    private void EditArticle()
    {
        if (Article == null)
            return;
        if (!AllowNewArticle)
            return;
        var parameters = new DialogParameters();
        parameters.Add("eventSource", BuyArticleDto.EventSources.OutForm);
        parameters.Add("units", Units.ToList());
        parameters.Add("defaultUnit", Article.BuyFactorArticle.Unit);
        parameters.Add("defaultPriceType", PriceType);
        parameters.Add("warehouses", Warehouses.ToList());
        parameters.Add("defaultWarehouse", Article.BuyFactorArticle.Warehouse);
        parameters.Add("row", Article.BuyFactorArticle.Row);
        parameters.Add("article", Article.BuyFactorArticle);
        parameters.Add("side", PriceSides.Buy);
        parameters.Add("hasTax", IsFormal);
        dialogService.ShowDialog("AddFactorArticleDView", parameters, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                var editArticle = r.Parameters.GetValue<TrBuyFactorArticles>("editedArticle");
                var updatedArticle = new BuyArticleDto() { BuyFactorArticle = editArticle, IsInternal = true };
                Articles.NotifyItemUpdated(Article, updatedArticle);
            }
        });
    }

    /// <summary>
    /// Recomputes totals first and then the percentage from the existing DiscountAmount. A fixed
    /// discount amount therefore keeps its value while the percentage follows the new row sum.
    /// </summary>
    private void Articles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        SetAmounts();
        SetDiscounts(true);
    }

    /// <summary>
    /// Builds every total from the current rows. For example, rows whose final prices sum to
    /// 1,000,000, with DiscountAmount 50,000, Extra 20,000 and Cost 10,000, give Extras 30,000 and
    /// FinalPrice 980,000.
    /// </summary>
    private void SetAmounts()
    {
        TotalTax = $"{Articles.Sum(a => a.BuyFactorArticle.Tax):n0}" + " ریال";
        TotalAvarez = $"{Articles.Sum(a => a.BuyFactorArticle.Avarez):n0}" + " ریال";
        TotalPrice = Articles.Sum(a => a.BuyFactorArticle.TotalPrice);
        // The shown total discount adds the per-row discounts to the form-level discount.
        // FinalPrice subtracts only the form-level discount, because row final prices already
        // include their own discounts.
        TotalDiscount = Articles.Sum(a => a.BuyFactorArticle.Discount) + DiscountAmount;
        Taxes = Articles.Sum(a => a.BuyFactorArticle.Tax) + Articles.Sum(a => a.BuyFactorArticle.Avarez);
        Extras = Extra + Cost;
        FinalPrice = Articles.Sum(a => a.BuyFactorArticle.FinalPrice) - DiscountAmount + Extras;

    }

    /// <summary>
    /// Converts between amount and percent using the sum of row final prices, with a zero sum
    /// giving zero. For example, with a sum of 1,000,000, an amount of 50,000 gives 5 percent, and
    /// 10 percent gives 100,000. The nested setter call sees locker set and only recalculates
    /// amounts.
    /// </summary>
    private void SetDiscounts(bool fromAmount)
    {
        if (!locker)
        {
            locker = true;
            var sum = Articles.Sum(a => a.BuyFactorArticle.FinalPrice);
            if (fromAmount)
            {
                DiscountPercent = sum == decimal.Zero ? decimal.Zero : (DiscountAmount / sum) * 100;
            }
            else
            {
                DiscountAmount = sum == decimal.Zero ? decimal.Zero : sum * (DiscountPercent / 100);
            }
            locker = false;
        }
        SetAmounts();
    }

    /// <summary>
    /// Accepts a row only while this form's add dialog is open and the row was raised with the
    /// InForm source. Rows are marked internal before they are appended, and appending triggers the
    /// recalculation.
    /// </summary>
    private void HandleArticleAdded(BuyArticleDto obj)
    {
        if (awaitingArticle && obj.EventSource == BuyArticleDto.EventSources.InForm)
        {
            obj.IsInternal = true;
            Articles.Add(obj);
        }
    }

    /// <summary>
    /// Opens the shared article dialog with the form's default unit, price type and warehouse, the
    /// next row number and the tax flag. The callback only ends the waiting state, because the rows
    /// themselves arrive through HandleArticleAdded.
    /// </summary>
    private void AddArticle()
    {
        if (!AllowNewArticle)
            return;
        if (!isLoaded)
            return;
        var parameters = new DialogParameters();
        parameters.Add("eventSource", BuyArticleDto.EventSources.InForm);
        parameters.Add("units", Units.ToList());
        parameters.Add("defaultUnit", Unit);
        parameters.Add("defaultPriceType", PriceType);
        parameters.Add("warehouses", Warehouses.ToList());
        parameters.Add("defaultWarehouse", Warehouse);
        parameters.Add("row", Articles.Count + 1);
        parameters.Add("side", PriceSides.Price);
        parameters.Add("hasTax", IsFormal);
        // Existing row articles are passed only when there are rows, so the dialog can see what is
        // already on the factor.
        if (Articles.Any())
            parameters.Add("preArticles", Articles.Select(a => a.BuyFactorArticle).Cast<object>().ToList());
        awaitingArticle = true;
        dialogService.ShowDialog("AddFactorArticleDView", parameters, r =>
        {
            awaitingArticle = false;
        });
    }

    /// <summary>
    /// isBusy blocks a second submit while one is running. Every validation exit resets it, so a
    /// rejected attempt does not lock the form.
    /// </summary>
    private void Submit()
    {
        if (isBusy)
        {
            dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا کمی صبر کنید");
            return;
        }
        isBusy = true;
        if (Articles.Count == 0)
        {
            dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود");
            isBusy = false;
            return;
        }
        if (Person == null)
        {
            dialogService.ShowMessageDialog("هشدار", "فاکتور بدون شخص نمی تواند ثبت شود");
            isBusy = false;
            return;
        }
        DateTime? date;
        try
        {
            // The text is read as a Persian date first, and one that does not parse as one as an
            // ordinary date. If neither parse works, the user is warned and nothing is saved.
            date = PersianDateTime.Parse(Date).ToDateTime();
        }
        catch
        {
            if (!DateTime.TryParse(Date, out var plainDate))
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ وارد شده معتبر نیست");
                isBusy = false;
                return;
            }
            date = plainDate;
        }
        // Both bounds are inclusive, so a date equal to the fiscal year's From or Until value is
        // accepted.
        if (date > ConstValues.SaleMali.Until || date < ConstValues.SaleMali.From)
        {
            dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
            isBusy = false;
            return;
        }
        // A row without a user unit (id zero or less) gets its base UnitId as the user unit before
        // saving.
        Articles.ToList().ForEach(a =>
        {
            if (a.BuyFactorArticle.UserUnitId <= 0)
                a.BuyFactorArticle.UserUnitId = a.BuyFactorArticle.UnitId;
        });
        // In edit mode the loaded factor is overwritten with the form values and sent to
        // UpdateBuyFactor. Its UId, status and fiscal year id are left as loaded.
        if (isEdit)
        {
            editedFactor.BuyFactorArticles = Articles.Select(a => a.BuyFactorArticle).ToList();
            editedFactor.CustomerId = Person.FloatItem.Id;
            editedFactor.Date = date.Value;
            editedFactor.FactorType = IsFormal ? FactorTypes.Rasmi : FactorTypes.Qabz;
            editedFactor.UserId = ConstValues.User.Id;
            editedFactor.IsFormal = IsFormal;
            editedFactor.Serial = Serial;
            editedFactor.Cost = Cost;
            editedFactor.Extra = Extra;
            editedFactor.Discount = DiscountAmount;
            editedFactor.Desc = Desc;
            editedFactor = buyService.UpdateBuyFactor(editedFactor);
            dialogService.ShowMessageDialog("پیغام", "ویرایش حواله با موفقیت انجام شد");
            // Publishing the close event with this view's name ends the edit session, so the edit
            // branch does not reset the form.
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("BuyHavaleView");
        }
        else
        {
            // A new factor takes the form's current UId, the logged-in user and the current fiscal
            // year, and starts with the Pending status.
            var factor = new TrBuyFactors()
            {
                BuyFactorArticles = Articles.Select(a => a.BuyFactorArticle).ToList(),
                CustomerId = Person.FloatItem.Id,
                Date = date.Value,
                FactorType = IsFormal ? FactorTypes.Rasmi : FactorTypes.Qabz,
                UId = UId,
                UserId = ConstValues.User.Id,
                IsFormal = IsFormal,
                Serial = Serial,
                Cost = Cost,
                Extra = Extra,
                Discount = DiscountAmount,
                Desc = Desc,
                Status = SellFactorStatuses.Pending,
                SaleMaliId = ConstValues.SaleMali.Id,
            };
            factor = buyService.InsertBuyFactor(factor);
            var isPrint = false;
            // The Yes button is labelled as print-and-next and the No button as next. Only Yes
            // sets isPrint.
            dialogService.ShowMessageDialog("پشغام", "حواله خرید با موفقیت ثبت شد", MessageButtons.YesNo,
                r =>
                {
                    if (r.Result == ButtonResult.Yes)
                        isPrint = true;
                }, "چاپ و بعدی", "بعدی");
            // Prints the warehouse report with header variables from the form. The rows are
            // registered as the "Items" business object, using the user unit name when present and
            // the base unit name otherwise.
            if (isPrint)
            {
                var reportPath = @"Reports/WarehouseFactor.mrt";
                var report = new StiReport();
                report.Load(reportPath);
                report.Dictionary.Variables["Date"].Value = Date;
                report.Dictionary.Variables["UId"].Value = UId.ToString();
                report.Dictionary.Variables["Person"].Value = Person?.FloatItem?.Name ?? "";
                report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
                report.Dictionary.Variables["Title"].Value = "حواله خرید" ;
                report.RegBusinessObject("Items", Articles.Select(a => new
                {
                    o = a.BuyFactorArticle.Product.Name,
                    p = a.BuyFactorArticle.Quantity,
                    q = a.BuyFactorArticle.Product.UId,
                    r = a.BuyFactorArticle.UserUnit?.Name ?? a.BuyFactorArticle?.Unit?.Name,
                    s = a.BuyFactorArticle.Product.Cat.Name,
                    t = a.BuyFactorArticle.Desc,
                }));
                report.RenderWithWpf(true);
                report.ShowWithWpf();
            }
            // After an insert, the next number is the current UId plus one, and the rows, amounts,
            // discounts and person are cleared. Clearing Articles also reruns the totals.
            UId++;
            Articles.Clear();
            DiscountAmount = decimal.Zero;
            Extra = decimal.Zero;
            Cost = decimal.Zero;
            TotalDiscount = decimal.Zero;
            TotalPrice = decimal.Zero;
            Taxes = decimal.Zero;
            Extras = decimal.Zero;
            FinalPrice = decimal.Zero;
            DiscountAmount = decimal.Zero;
            DiscountPercent = decimal.Zero;
            Person = null;
        }
        isBusy = false;
    }

    public override bool IsRepeat => false;

    /// <summary>
    /// Returning false makes Prism create a new view for each navigation instead of reusing this
    /// one.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return false;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Loads lookups only on the first navigation, awaiting each service call in turn. isLoaded is
    /// set last, so AddArticle stays disabled until everything below has been applied.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!isLoaded)
        {
            UId = buyService.GetLatestBuyFactorUId();
            var units = await productService.GetUnits();
            var priceTypes = await productService.GetPriceTypes();
            var warehouses = await warehouseService.GetWarehouses();
            var accounts = await accountService.GetRawAccountsWithParent(true);
            var account = accountService.GetSelectedAccount(SelectedAccountTypes.Buy);
            floatItemGroupDtos = (await accountService.GetFloatItemGroupDtos()).Result;
            floatGroupAccounts = (await accountService.GetFloatGroupAccounts()).Result;
            persons = floatService.GetFloatItems(FloatTypes.Person);
            Units.AddRange(units.Payload);
            PriceTypes.AddRange(priceTypes.Payload);
            Warehouses.AddRange(warehouses.Payload);
            // Only leaf accounts (no children) are offered, ordered by account code.
            Accounts.AddRange(accounts.Result.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
            // The default buy account is wrapped with its display name taken from the leaf list.
            // The name is null when that account is not a leaf.
            Account = new AccountDto()
            {
                Account = account.Payload,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == account.Payload.Id)?.NameWithParent,
            };

            Title = "حواله خرید";

            // A "factor" parameter puts the form into edit mode and copies its header fields and
            // rows.
            if (navigationContext.Parameters.ContainsKey("factor"))
            {
                editedFactor = navigationContext.Parameters.GetValue<TrBuyFactors>("factor");
                UId = editedFactor.UId;
                Serial = editedFactor.Serial;
                Date = editedFactor.Date.ToShortDateString();
                IsFormal = editedFactor.IsFormal;
                // Rows are added in their stored Row order, so the grid shows them as they were
                // numbered.
                Articles.AddRange(editedFactor.BuyFactorArticles.OrderBy(a => a.Row).Select(a => new BuyArticleDto()
                {
                    BuyFactorArticle = a
                }));
                isEdit = true;
                Title = $"ویرایش حواله خرید {editedFactor.UId}";
                // The customer is resolved to a person float item, then to its group entry. Person
                // stays null if no match exists, and Submit will then refuse to save.
                var person = persons.FirstOrDefault(a => a.Id == editedFactor.CustomerId);
                Person = floatItemGroupDtos.FirstOrDefault(a => a.FloatItem.Id == person?.Id);
                Cost = editedFactor.Cost;
                Extra = editedFactor.Extra;
                Desc = editedFactor.Desc;
                // DiscountAmount is set after the rows, so its setter computes the percentage from
                // the loaded rows' final price sum.
                DiscountAmount = editedFactor.Discount;
            }

            isLoaded = true;
        }
    }
}
