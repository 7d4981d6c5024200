/*
 * Drives a screen for entering or editing one return-of-purchase slip (TrBackOfBuys) and its
 * accounting document. On the first navigation it loads lookup lists once. If a "factor" parameter
 * is passed, it fills the screen from that slip and switches to edit mode. Article rows come back
 * from a shared dialog through an event or a dialog callback, and every change to Articles
 * recomputes the totals. Submit checks the input, then updates or inserts the slip together with
 * its accounting document, can print a report, and resets the screen for the next slip.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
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

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class BackOfBuysViewModel : ViewModelBase, INavigationAware
{
    /// <summary>
    /// Filled once in OnNavigatedTo; the Account setter and the edit-mode person lookup query these
    /// lists, so both depend on loading having run first.
    /// </summary>
    private IEnumerable<FloatItemGroupDto> floatItemGroupDtos;
    private IEnumerable<FloatGroupAccounts> floatGroupAccounts;
    private int uId;
    private string date;
    private string desc;
    private AccountDto account;
    /// <summary>
    /// Selected person float item; Submit refuses to save without one and uses it as the slip's
    /// CustomerId.
    /// </summary>
    private FloatItemGroupDto person;
    private decimal finalPrice;
    private decimal discountPercent;
    private decimal discountAmount;
    private decimal totalPrice;
    private decimal taxes;
    private decimal totalDiscount;
    private string finalPriceValue;

    #region Public Properties

    /// <summary>
    /// Recomputes HavePersonFloat from the float groups linked to the chosen account with the
    /// Person float type. When there is a match, the setter adds every person item from those
    /// groups to Persons. It reads floatGroupAccounts, which is only assigned in OnNavigatedTo
    /// before Account is first set there.
    /// </summary>
    public AccountDto Account
    {
        get => account;
        set
        {
            SetProperty(ref account, value);

            if (value != null)
                HavePersonFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Person);

            if (HavePersonFloat && value != null)
                Persons.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Person && a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
        }
    }
    public decimal TotalPrice
    {
        get => totalPrice;
        set => SetProperty(ref totalPrice, value);
    }
    public decimal Taxes
    {
        get => taxes;
        set => SetProperty(ref taxes, value);
    }
    public decimal TotalDiscount
    {
        get => totalDiscount;
        set => SetProperty(ref totalDiscount, value);
    }
    public BuyArticleDto Article
    {
        get => article;
        set => SetProperty(ref article, value);
    }
    public string FinalPriceValue
    {
        get => finalPriceValue;
        set => SetProperty(ref finalPriceValue, value);
    }
    public bool HavePersonFloat
    {
        get => havePersonFloat;
        set => SetProperty(ref havePersonFloat, value);
    }
    public ObservableCollection<TrUnits> Units { get; set; } = new();
    public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new();
    public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();
    public ObservableCollection<FloatItemGroupDto> Projects { get; set; } = new();
    public ObservableCollection<FloatItemGroupDto> CostCenters { get; set; } = new();
    public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();
    public ObservableCollection<BuyArticleDto> Articles { get; set; } = new();

    public string Desc
    {
        get => desc;
        set => SetProperty(ref desc, value);
    }
    public int UId
    {
        get => uId;
        set => SetProperty(ref uId, value);
    }
    public string Date
    {
        get => date;
        set => SetProperty(ref date, value);
    }
    public FloatItemGroupDto Person
    {
        get => person;
        set => SetProperty(ref person, value);
    }
    public decimal FinalPrice
    {
        get => finalPrice;
        set
        {
            SetProperty(ref finalPrice, value);
        }
    }
    /// <summary>
    /// Setting the percent derives the amount in SetDiscounts(false). For example, with row final
    /// prices totalling 2,000, setting 10 gives an amount of 200. Assigning that amount re-enters
    /// the DiscountAmount setter, but locker stops the reverse recalculation, so the two setters
    /// cannot loop.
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
    /// Mirror of DiscountPercent: the amount is primary here and the percent is derived from it,
    /// with the same locker guard.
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

    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand AddArticleCommand { get; set; }
    public DelegateCommand EditArticleCommand { get; set; }
    public DelegateCommand<BuyArticleDto> RemoveArticleCommand { get; set; }

    #endregion

    #region Private Properties

    private readonly IBuyService buyService;
    private readonly IProductService productService;
    private readonly IWarehouseService warehouseService;
    private readonly ISharedAccountService accountService;
    private readonly IDialogService dialogService;
    private readonly IEventAggregator eventAggregator;
    private readonly ISharedFloatService floatService;
    /// <summary>
    /// True when the chosen account is linked to a person-type float group; only the Account setter
    /// assigns it.
    /// </summary>
    private bool havePersonFloat;
    private IEnumerable<FloatItems> persons;
    /// <summary>
    /// Set only after an existing slip has been loaded from the "factor" navigation parameter;
    /// Submit uses it to pick update or insert.
    /// </summary>
    private bool isEdit;
    private BuyArticleDto article;
    /// <summary>
    /// The slip being edited; Submit overwrites its fields and articles in place before sending it
    /// to the services.
    /// </summary>
    private TrBackOfBuys editedFactor;
    /// <summary>
    /// Makes OnNavigatedTo load only once and blocks AddArticle until the lookup lists exist.
    /// </summary>
    private bool isLoaded;
    /// <summary>
    /// True only while this screen's add-article dialog is open, so HandleArticleAdded ignores
    /// events published at other times.
    /// </summary>
    private bool awaitingArticle;
    /// <summary>
    /// Re-entrancy guard shared by the two discount setters through SetDiscounts.
    /// </summary>
    private bool locker;
    #endregion

    /// <summary>
    /// Subscribing Articles.CollectionChanged to SetAmounts makes every add, remove or clear of
    /// rows refresh the totals without an explicit call.
    /// </summary>
    public BackOfBuysViewModel(IBuyService buyService, IProductService productService, IWarehouseService warehouseService, ISharedAccountService accountService, IDialogService dialogService, IEventAggregator eventAggregator, ISharedFloatService floatService)
    {
        Title = "برگشت از خرید";

        SubmitCommand = new DelegateCommand(Submit);
        AddArticleCommand = new DelegateCommand(AddArticle);
        EditArticleCommand = new DelegateCommand(EditArticle);
        RemoveArticleCommand = new DelegateCommand<BuyArticleDto>(RemoveArticle);

        this.buyService = buyService;
        this.productService = productService;
        this.warehouseService = warehouseService;
        this.accountService = accountService;
        this.dialogService = dialogService;
        this.eventAggregator = eventAggregator;
        this.floatService = floatService;

        eventAggregator.GetEvent<AddBuyArticleEvent>().Subscribe(HandleArticleAdded);
        Articles.CollectionChanged += Articles_CollectionChanged;
    }

    /// <summary>
    /// A null argument is ignored; after removal the remaining rows are renumbered.
    /// </summary>
    private void RemoveArticle(BuyArticleDto obj)
    {
        if (obj == null) return;
        Articles.Remove(obj);
        UpdateRows();
    }

    /// <summary>
    /// Renumbers rows 1..n in their current order, so removing row 2 of 1,2,3 leaves 1,2. Clearing
    /// and re-adding the same objects raises collection notifications, which also reruns
    /// SetAmounts.
    /// </summary>
    private void UpdateRows()
    {
        var articles = Articles.ToList();
        for (int i = 0; i < Articles.Count; i++)
        {
            articles[i].BuyFactorArticle.Row = i + 1;
        }
        Articles.Clear();
        Articles.AddRange(articles);
    }

    /// <summary>
    /// Opens the same dialog with the selected row's unit, warehouse, row number and article
    /// preset. When the user answers Yes, the edited article is wrapped in a new dto and handed
    /// with the old one to NotifyItemUpdated. Nothing happens when no row is selected.
    /// </summary>
    private void EditArticle()
    {
        if (Article == null) return;
        var p = new DialogParameters();
        p.Add("eventSource", BuyArticleDto.EventSources.BackOfBuys);
        p.Add("units", Units.ToList());
        p.Add("defaultUnit", Article.BuyFactorArticle.Unit);
        p.Add("warehouses", Warehouses.ToList());
        p.Add("defaultWarehouse", Article.BuyFactorArticle.Warehouse);
        p.Add("row", Article.BuyFactorArticle.Row);
        p.Add("side", PriceSides.Sell);
        p.Add("article", Article.BuyFactorArticle);

        dialogService.ShowDialog("AddFactorArticleDView", p, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                var dto = new BuyArticleDto
                {
                    BuyFactorArticle = r.Parameters.GetValue<TrBuyFactorArticles>("editedArticle"),
                    IsInternal = true
                };

                Articles.NotifyItemUpdated(Article, dto);
            }
        });
    }

    private void Articles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        SetAmounts();
    }

    /// <summary>
    /// Slip-level DiscountAmount is added to the row discounts in TotalDiscount and subtracted from
    /// FinalPrice. For example, rows with final prices 1,000 and 500 and a discount of 150 give a
    /// FinalPrice of 1,350. Taxes adds both Tax and Avarez across all rows.
    /// </summary>
    private void SetAmounts()
    {
        TotalPrice = Articles.Sum(a => a.BuyFactorArticle.TotalPrice);
        TotalDiscount = Articles.Sum(a => a.BuyFactorArticle.Discount) + DiscountAmount;
        Taxes = Articles.Sum(a => a.BuyFactorArticle.Tax) + Articles.Sum(a => a.BuyFactorArticle.Avarez);
        FinalPrice = Articles.Sum(a => a.BuyFactorArticle.FinalPrice) - DiscountAmount;
    }

    /// <summary>
    /// The base is the sum of row FinalPrice values before the slip discount. An amount of 300 over
    /// a total of 1,500 yields 20 percent, and 20 percent of 1,500 yields 300. A zero total forces
    /// the derived value to 0 instead of dividing by zero.
    /// </summary>
    private void SetDiscounts(bool fromAmount)
    {
        if (!locker)
        {
            locker = true;
            var total = Articles.Sum(a => a.BuyFactorArticle.FinalPrice);
            if (fromAmount)
            {
                DiscountPercent = total == 0 ? 0 : DiscountAmount / total * 100;
            }
            else
            {
                DiscountAmount = total == 0 ? 0 : total * (DiscountPercent / 100);
            }
            locker = false;
        }

        // Runs even when locker is set, so the inner setter call still refreshes the totals.
        SetAmounts();
    }

    /// <summary>
    /// The add-article dialog is shared with other screens; only events tagged with the BackOfBuys
    /// source, sent while this slip's own dialog is open, belong to this slip.
    /// </summary>
    private void HandleArticleAdded(BuyArticleDto obj)
    {
        if (awaitingArticle && obj.EventSource == BuyArticleDto.EventSources.BackOfBuys)
        {
            obj.IsInternal = true;
            Articles.Add(obj);
        }
    }

    /// <summary>
    /// The new row number is Count + 1. awaitingArticle is raised before the dialog opens and
    /// cleared in its close callback, which opens the window in which HandleArticleAdded accepts
    /// articles.
    /// </summary>
    private void AddArticle()
    {
        if (!isLoaded) return;
        var p = new DialogParameters();
        p.Add("eventSource", BuyArticleDto.EventSources.BackOfBuys);
        p.Add("units", Units.ToList());
        p.Add("warehouses", Warehouses.ToList());
        p.Add("row", Articles.Count + 1);
        p.Add("side", PriceSides.Sell);
        awaitingArticle = true;
        dialogService.ShowDialog("AddFactorArticleDView", p, r => { awaitingArticle = false; });
    }

    private bool isBusy;
    /// <summary>
    /// Because this is async void, isBusy is what stops a second submit while the service calls are
    /// awaited; every early return clears it again.
    /// </summary>
    private async void Submit()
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

        // Only warehouses not open to all users are checked. The current user must appear in each
        // such warehouse's access list, and the first warehouse that fails is named in the
        // warning.
        if (Articles.Any(a => !a.BuyFactorArticle.Warehouse.HasAccessForAllUsers))
        {
            foreach (var warehouse in Articles.Select(a => a.BuyFactorArticle.Warehouse).Where(a => !a.HasAccessForAllUsers))
            {
                if (!warehouse.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                {
                    dialogService.ShowMessageDialog("هشدار", $"شما دسترسی کار با انبار {warehouse.Name} را ندارید");
                    isBusy = false;
                    return;
                }
            }
        }

        if (Person == null)
        {
            dialogService.ShowMessageDialog("هشدار", "فاکتور بدون شخص نمی تواند ثبت شود");
            isBusy = false;
            return;
        }

        // The Date text is parsed as a Persian calendar date; any parse exception becomes a format
        // warning and submission stops.
        DateTime? factorDate = null;
        try
        {
            factorDate = PersianDateTime.Parse(Date).ToDateTime();
        }
        catch (Exception ex)
        { 
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
            isBusy = false;
            return;
        }

        // The date must lie within the active fiscal year, with both bounds inclusive.
        if (factorDate > ConstValues.SaleMali.Until || factorDate < ConstValues.SaleMali.From)
        {
            dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
            isBusy = false;
            return;
        }

        // The selected person is passed as the single float line for the accounting document.
        var floatDtos = new List<FloatDocArticles>
        {
            new FloatDocArticles
            {
                FloatGroupId = Person.FloatGroup.Id,
                FloatItemId = Person.FloatItem.Id
            }
        };

        // In edit mode the accounting document is updated first, and the slip is saved only when
        // that returns Success, so a failed document update leaves the stored slip untouched. On
        // success the active tab is closed.
        if (isEdit)
        {
            // Rows are copied into slip articles with UserUnitId taken from UnitId. This edit
            // mapping also carries Product, which the insert mapping below does not.
            editedFactor.Articles = Articles.Select(a => a.BuyFactorArticle).Select(a => new TrBackOfBuysArticles
            {
                Desc = a.Desc,
                FinalPrice = a.FinalPrice,
                Price = a.Price,
                ProductId = a.ProductId,
                Quantity = a.Quantity,
                Row = a.Row,
                TotalPrice = a.TotalPrice,
                UnitId = a.UnitId,
                UserUnitId = a.UnitId,
                WarehouseId = a.WarehouseId,

                Discount = a.Discount,            
                Tax = a.Tax,
                Avarez = a.Avarez,
                Product = a.Product
            }).ToList();

            editedFactor.CustomerId = Person.FloatItem.Id;
            editedFactor.Discount = DiscountAmount;
            editedFactor.Date = factorDate.Value;
            editedFactor.UserId = ConstValues.User.Id;
            editedFactor.Desc = Desc;

            var accRes = await accountService.UpdateBackOfBuyDoc(editedFactor, Account.Account, floatDtos);
            if (accRes.Status != ResponseStatus.Success)
            {
                dialogService.ShowMessageDialog("هشدار", accRes.Message);
                isBusy = false;
                return;
            }

            editedFactor = buyService.UpdateBackOfBuyFactor(editedFactor);
            dialogService.ShowMessageDialog("پیغام", "ویرایش برگشت از خرید با موفقیت انجام شد");
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(Velviria.Modules.Trade.Main.Views.BackOfBuysView));
        }
        else
        {
            // In insert mode the slip is saved first, and the accounting document is then built
            // from the slip returned by InsertBackOfBuy. UId comes from the screen value.
            var factor = new TrBackOfBuys
            {
                Articles = Articles.Select(a => a.BuyFactorArticle).Select(a => new TrBackOfBuysArticles
                {
                    Desc = a.Desc,
                    FinalPrice = a.FinalPrice,
                    Price = a.Price,
                    ProductId = a.ProductId,
                    Quantity = a.Quantity,
                    Row = a.Row,
                    TotalPrice = a.TotalPrice,
                    UnitId = a.UnitId,
                    UserUnitId = a.UnitId,
                    WarehouseId = a.WarehouseId,

                    Discount = a.Discount,               
                    Tax = a.Tax,
                    Avarez = a.Avarez
                }).ToList(),
                CustomerId = Person.FloatItem.Id,
                Date = factorDate.Value,
                UId = UId,
                UserId = ConstValues.User.Id,
                Discount = DiscountAmount,
                SaleMaliId = ConstValues.SaleMali.Id,

      
                Desc = Desc
            };


            factor = buyService.InsertBackOfBuy(factor);

            var accRes = await accountService.AddBackOfBuyDoc(factor, Account.Account, floatDtos);

            var isPrint = false;

            // The message offers two buttons, and Yes sets isPrint. The flag is read right after
            // this call, so printing only happens if the callback has already run when
            // ShowMessageDialog returns.
            dialogService.ShowMessageDialog("پیغام", "برگشت از خرید با موفقیت ثبت شد", 1, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    isPrint = true;
                }
            }, "چاپ و بعدی", "بعدی");

            if (isPrint)
            {
                // The report reads Articles and the screen totals before the reset below clears
                // them. DocUId comes from the accounting result, and UId is the slip number.
                var path = "Reports/BuyFactor.mrt";

                var report = new StiReport();
                report.Load(path);

                report.Dictionary.Variables["DocUId"].Value = accRes.UId.ToString();
                report.Dictionary.Variables["Date"].Value = Date;
                report.Dictionary.Variables["UId"].Value = UId.ToString();
                report.Dictionary.Variables["Person"].Value = Person.FloatItem.Name;
                report.Dictionary.Variables["Discount"].Value = DiscountAmount.ToString();
                report.Dictionary.Variables["FinalPrice"].Value = FinalPrice.ToString();
                report.Dictionary.Variables["Title"].Value = "قبض برگشت از خرید";
                report.RegBusinessObject("Items", Articles.Select(a => new
                {
                    ProductName = a.BuyFactorArticle.Product.Name,
                    UnitName = a.BuyFactorArticle.Unit.Name,
                    Price = a.BuyFactorArticle.Price,
                    Quantity = a.BuyFactorArticle.Quantity,
                    TotalPrice = a.BuyFactorArticle.TotalPrice,
                    Discount = a.BuyFactorArticle.Discount,
                    Tax = a.BuyFactorArticle.Tax,
                    FinalPrice = a.BuyFactorArticle.FinalPrice,
                    ProductUId = a.BuyFactorArticle.Product.UId
                }));

                report.RenderWithWpf(true);
                report.ShowWithWpf();
            }

            // Prepares for the next slip: the number is advanced locally, and clearing Articles
            // reruns SetAmounts. Setting DiscountAmount to 0 also drives DiscountPercent to 0
            // through SetDiscounts.
            UId++;
            Articles.Clear();
            DiscountAmount = 0;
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
    /// Runs its body only on the first navigation, guarded by isLoaded. Accounts keeps only
    /// accounts without children, ordered by code. The default account is the one selected for Buy,
    /// and its display name is looked up among those leaf accounts, so it is null if that account
    /// is not a leaf. Date defaults to today's short date string.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!isLoaded)
        {
            UId = buyService.GetLatestBackOfBuyUId();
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
            Accounts.AddRange(accounts.Result.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
            Account = new AccountDto
            {
                Account = account.Payload,
                NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == account.Payload.Id)?.NameWithParent
            };

            Date = DateTime.Now.ToShortDateString();

            // In edit mode the slip's number, date (converted to yyyy/MM/dd), rows, description
            // and discount replace the defaults. Setting DiscountAmount also derives the percent
            // from the loaded rows.
            if (navigationContext.Parameters.ContainsKey("factor"))
            {
                editedFactor = navigationContext.Parameters.GetValue<TrBackOfBuys>("factor");
                UId = editedFactor.UId;
                Date = editedFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd");
                Articles.AddRange(editedFactor.Articles.Select(a => new BuyArticleDto
                {
                    BuyFactorArticle = new TrBuyFactorArticles
                    {
                       
                        Avarez = a.Avarez,
                        Tax = a.Tax,
                        CreatedAt = a.CreatedAt,
                        Desc = a.Desc,
                        Discount = a.Discount,
                        FinalPrice = a.FinalPrice,
                        Price = a.Price,
                        Product = a.Product,
                        ProductId = a.ProductId,
                        Quantity = a.Quantity,
                        Row = a.Row,
                        TotalPrice = a.TotalPrice,
                        WarehouseId = a.WarehouseId,
                        Warehouse = a.Warehouse,
                        UserUnitId = a.UserUnitId,
                        UserUnit = a.UserUnit,
                        UnitId = a.UnitId,
                        Unit = a.Unit
                    }
                }));
                isEdit = true;
                Desc = editedFactor.Desc;
                DiscountAmount = editedFactor.Discount;
                Title = $"ویرایش قبض {editedFactor.UId}";
                // Person is matched by CustomerId among the loaded float item groups and stays
                // null if no item matches, which Submit would then reject.
                Person = floatItemGroupDtos.FirstOrDefault(a => a.FloatItem.Id == editedFactor.CustomerId);
            }

            isLoaded = true;
        }
    }

}
