/*
 * Drives a sales-slip entry screen: it loads lookup lists once on navigation, gathers header
 * fields and a list of article rows, keeps the totals up to date, and saves the slip. Rows are
 * added through a dialog that sends each new article back as an AddSellArticleEvent. Any change to
 * the rows, discount, cost or extra reruns SetAmounts, and SetDiscounts keeps the discount percent
 * and amount in step. Submit checks the input and then either updates the factor passed in through
 * navigation or inserts a new one. After an insert it can print a report and then clears the form
 * for the next slip.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Velviria.Core.Events;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;

#endregion

namespace Velviria.Modules.Trade.Main.ViewModels
{
    #region

    #endregion

    internal class SellHavaleViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Every float item with its group, loaded in OnNavigatedTo. The Account setter filters it,
        /// and edit mode uses it to look up the person.
        /// </summary>
        private IEnumerable<FloatItemGroupDto> floatItemGroupDtos;
        /// <summary>
        /// Links between accounts and float groups. The Account setter reads it, so it must be
        /// loaded before Account is first set.
        /// </summary>
        private IEnumerable<FloatGroupAccounts> floatGroupAccounts;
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
        private readonly ISellService sellService;
        private readonly IProductService productService;
        private readonly IWarehouseService warehouseService;
        private readonly ISharedAccountService accountService;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly ISharedFloatService floatService;
        private readonly IAvgPriceService avgPriceService;
        private readonly IBuyService buyService;
        private bool havePersonFloat;
        private bool haveProjectFloat;
        private bool haveCostCenterFloat;
        /// <summary>
        /// Re-entry guard for SetDiscounts. Setting DiscountPercent or DiscountAmount calls back
        /// into SetDiscounts, and without this flag the two setters would keep calling each other.
        /// </summary>
        private bool locker;
        private string totalAvarez;
        private string totalTax;
        /// <summary>
        /// Person float items from floatService, used only to match an edited factor's CustomerId
        /// to a person.
        /// </summary>
        private IEnumerable<FloatItems> persons;
        private bool isFormal;
        /// <summary>
        /// Set only when a "factor" navigation parameter was supplied; Submit then updates
        /// editedFactor instead of inserting.
        /// </summary>
        private bool isEdit;
        /// <summary>
        /// Becomes true only after OnNavigatedTo has filled every lookup list; AddArticle does
        /// nothing until then.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// True only while the add-article dialog opened by AddArticle is showing, so
        /// HandleArticleAdded ignores articles published at any other time.
        /// </summary>
        private bool awaitingArticle;
        private SellArticleDto article;
        private string totalPriceValue;
        private string taxesValue;
        private string extrasValue;
        private string finalPriceValue;
        private string totalDiscountValue;
        private bool allowNewArticle = true;
        private TrSellFactors editedFactor;
        /// <summary>
        /// Blocks a second Submit while one is running; Submit is async void, so another click
        /// could start it again during the insert await.
        /// </summary>
        private bool isBusy;

        public SellArticleDto Article
        {
            get => article;
            set => SetProperty(ref article, value);
        }

        public string Serial
        {
            get => serial;
            set => SetProperty(ref serial, value);
        }

        public bool IsFormal
        {
            get => isFormal;
            set => SetProperty(ref isFormal, value);
        }

        public bool AllowNewArticle
        {
            get => allowNewArticle;
            set => SetProperty(ref allowNewArticle, value);
        }

        public string TotalPriceValue
        {
            get => totalPriceValue;
            set => SetProperty(ref totalPriceValue, value);
        }

        public string TaxesValue
        {
            get => taxesValue;
            set => SetProperty(ref taxesValue, value);
        }

        public string ExtrasValue
        {
            get => extrasValue;
            set => SetProperty(ref extrasValue, value);
        }

        public string FinalPriceValue
        {
            get => finalPriceValue;
            set => SetProperty(ref finalPriceValue, value);
        }

        public string TotalDiscountValue
        {
            get => totalDiscountValue;
            set => SetProperty(ref totalDiscountValue, value);
        }


        /// <summary>
        /// Sum of the per-row discounts plus the header DiscountAmount, as set by SetAmounts. The
        /// setter also refreshes the display text.
        /// </summary>
        public decimal TotalDiscount
        {
            get => totalDiscount;
            set
            {
                SetProperty(ref totalDiscount, value);

                // Positive amounts are formatted with group separators and a currency suffix, so
                // 1234567 shows as "1,234,567" in the current culture's separator. Zero or
                // negative amounts show as empty text.
                if (value > 0)
                {
                    TotalDiscountValue = string.Format("{0:n0}", value) + " ریال";
                }
                else
                {
                    TotalDiscountValue = string.Empty;
                }
            }
        }

        public bool HavePersonFloat
        {
            get => havePersonFloat;
            set => SetProperty(ref havePersonFloat, value);
        }

        public bool HaveProjectFloat
        {
            get => haveProjectFloat;
            set => SetProperty(ref haveProjectFloat, value);
        }

        public bool HaveCostCenterFloat
        {
            get => haveCostCenterFloat;
            set => SetProperty(ref haveCostCenterFloat, value);
        }

        public decimal TotalPrice
        {
            get => totalPrice;
            set
            {
                SetProperty(ref totalPrice, value);

                if (value > 0)
                {
                    TotalPriceValue = string.Format("{0:n0}", value) + " ریال";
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
                    TaxesValue = string.Format("{0:n0}", value) + " ریال";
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
                    ExtrasValue = string.Format("{0:n0}", value) + " ریال";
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
                    FinalPriceValue = string.Format("{0:n0}", value) + " ریال";
                }
                else
                {
                    FinalPriceValue = string.Empty;
                }
            }
        }

        /// <summary>
        /// The header discount as a percentage of the rows' summed FinalPrice. Setting it
        /// recomputes DiscountAmount and then the totals.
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
        /// The header discount as an absolute amount. Setting it recomputes DiscountPercent from
        /// the rows' FinalPrice and then the totals.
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
            set => SetProperty(ref totalTax, value);
        }

        public string TotalAvarez
        {
            get => totalAvarez;
            set => SetProperty(ref totalAvarez, value);
        }

        /// <summary>
        /// Added to Extra to form Extras, which is added to FinalPrice; every change reruns
        /// SetAmounts.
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

        public TrUnits Unit
        {
            get => unit;
            set => SetProperty(ref unit, value);
        }

        public TrWarehouses Warehouse
        {
            get => warehouse;
            set => SetProperty(ref warehouse, value);
        }

        public TrPriceTypes PriceType
        {
            get => priceType;
            set => SetProperty(ref priceType, value);
        }

        /// <summary>
        /// Besides storing the account, the setter works out which float types (person, project,
        /// cost center) are linked to the account. It then fills the matching choice lists.
        /// </summary>
        public AccountDto Account
        {
            get => account;
            set
            {
                SetProperty(ref account, value);

                // A null account leaves the three Have flags at their previous values.
                if (value != null)
                {
                    HavePersonFloat = floatGroupAccounts.Any(a =>
                        a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Person);
                    HaveProjectFloat = floatGroupAccounts.Any(a =>
                        a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Project);
                    HaveCostCenterFloat = floatGroupAccounts.Any(a =>
                        a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.CostCenter);
                }


                if (value != null && HavePersonFloat)
                {
                    // Persons is cleared first, so it holds only the persons whose float group is
                    // linked to this account.
                    Persons.Clear();
                    Persons.AddRange(floatItemGroupDtos.Where(a =>
                        a.FloatItem.FloatType == FloatTypes.Person &&
                        a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                }

                if (value != null && HaveProjectFloat)
                {
                    // Appends the project items whose float group is linked to this account.
                    Projects.AddRange(floatItemGroupDtos.Where(a =>
                        a.FloatItem.FloatType == FloatTypes.Project &&
                        a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                }

                if (value != null && HaveCostCenterFloat)
                {
                    // Appends the cost-center items whose float group is linked to this account.
                    CostCenters.AddRange(floatItemGroupDtos.Where(a =>
                        a.FloatItem.FloatType == FloatTypes.CostCenter &&
                        a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                }
            }
        }

        public FloatItemGroupDto Project
        {
            get => project;
            set => SetProperty(ref project, value);
        }

        public FloatItemGroupDto Person
        {
            get => person;
            set => SetProperty(ref person, value);
        }

        public FloatItemGroupDto CostCenter
        {
            get => costCenter;
            set => SetProperty(ref costCenter, value);
        }

        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand AddArticleCommand { get; set; }
        public DelegateCommand EditArticleCommand { get; set; }
        public DelegateCommand<SellArticleDto> RemoveArticleCommand { get; set; }
        public ObservableCollection<TrUnits> Units { get; set; } = new();
        public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new();
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
        public ObservableCollection<AccountDto> Accounts { get; set; } = new();
        public ObservableCollection<FloatItemGroupDto> Projects { get; set; } = new();
        public ObservableCollection<FloatItemGroupDto> CostCenters { get; set; } = new();
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();
        /// <summary>
        /// The slip's rows. Each change raises Articles_CollectionChanged, which recomputes the
        /// totals and the discount percent.
        /// </summary>
        public ObservableCollection<SellArticleDto> Articles { get; set; } = new();

        /// <summary>
        /// All services come from dependency injection. Lookup data is not loaded here;
        /// OnNavigatedTo loads it.
        /// </summary>
        public SellHavaleViewModel(ISellService sellService, IProductService productService,
            IWarehouseService warehouseService, ISharedAccountService accountService, IDialogService dialogService,
            IEventAggregator eventAggregator, ISharedFloatService floatService, IAvgPriceService avgPriceService,
            IBuyService buyService)
        {
            SubmitCommand = new DelegateCommand(Submit);
            AddArticleCommand = new DelegateCommand(AddArticle);
            EditArticleCommand = new DelegateCommand(EditArticle);
            RemoveArticleCommand = new DelegateCommand<SellArticleDto>(RemoveArticle);

            this.productService = productService;
            this.warehouseService = warehouseService;
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            this.floatService = floatService;
            this.avgPriceService = avgPriceService;
            this.buyService = buyService;
            this.sellService = sellService;


            // Articles picked in the AddFactorArticleDView dialog arrive through this event rather
            // than as a dialog result.
            eventAggregator.GetEvent<AddSellArticleEvent>().Subscribe(HandleArticleAdded);

            Articles.CollectionChanged += Articles_CollectionChanged;


            // The default date is the current date as a short date string in the current culture.
            // Submit tries to parse it as a Persian date first and falls back to
            // DateTime.TryParse.
            Date = DateTime.Now.ToShortDateString();
        }
        /// <summary>
        /// Removes a row after a Yes/No confirmation and then renumbers the remaining rows. A null
        /// argument does nothing.
        /// </summary>
        private void RemoveArticle(SellArticleDto obj)
        {
            if (obj == null)
            {
                return;
            }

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
        /// Renumbers SellFactorArticle.Row from 1 in list order, so removing row 2 of 3 turns the
        /// old row 3 into row 2. Clearing and refilling the collection raises CollectionChanged,
        /// which also updates the totals.
        /// </summary>
        private void UpdateRows()
        {
            var l = Articles.ToList();

            for (int i = 0; i < Articles.Count; i += 1)
            {
                l[i].SellFactorArticle.Row = i + 1;
            }

            Articles.Clear();
            Articles.AddRange(l);
        }
        /// <summary>
        /// Opens the article dialog for the selected row, passing that row's article, unit,
        /// warehouse and row number. Nothing happens when no row is selected or new articles are
        /// not allowed.
        /// </summary>
        private void EditArticle()
        {
            if (Article == null)
            {
                return;
            }

            if (AllowNewArticle == false)
            {
                return;
            }

            var parameters = new DialogParameters
            {
                { "eventSource", BuyArticleDto.EventSources.SellFactorView },
                { "units", Units.ToList() },
                { "defaultUnit", Article.SellFactorArticle.Unit },
                { "defaultPriceType", PriceType },
                { "warehouses", Warehouses.ToList() },
                { "defaultWarehouse", Article.SellFactorArticle.Warehouse },
                { "row", Article.SellFactorArticle.Row },
                { "article", Article.SellFactorArticle },
                { "side", PriceSides.Sell },
                { "hasTax", IsFormal }
            };
            dialogService.ShowDialog("AddFactorArticleDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The dialog returns the changed article as "editedArticle". It is wrapped in
                    // a new dto and given to NotifyItemUpdated together with the selected item.
                    SellArticleDto article = new SellArticleDto
                    {
                        SellFactorArticle = r.Parameters.GetValue<TrSellFactorArticles>("editedArticle"),
                        IsInternal = true
                    };
                    Articles.NotifyItemUpdated(Article, article);
                }
            });
        }
        /// <summary>
        /// Any row change first refreshes the totals. Then the percent is recalculated from the
        /// unchanged DiscountAmount, so the amount stays fixed and the percent follows the new row
        /// total.
        /// </summary>
        private void Articles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetAmounts();
            SetDiscounts(true);
        }

        /// <summary>
        /// Recomputes every total from the rows and the header values. Example: row FinalPrices of
        /// 1,000,000 and 500,000 with DiscountAmount 100,000, Extra 20,000 and Cost 30,000 give
        /// Extras 50,000 and FinalPrice 1,450,000.
        /// </summary>
        private void SetAmounts()
        {
            TotalTax = string.Format("{0:n0}", Articles.Sum(a => a.SellFactorArticle.Tax)) + " ریال";
            TotalAvarez = string.Format("{0:n0}", Articles.Sum(a => a.SellFactorArticle.Avarez)) + " ریال";
            TotalPrice = Articles.Sum(a => a.SellFactorArticle.TotalPrice);
            // The header discount is counted in addition to the per-row discounts.
            TotalDiscount = Articles.Sum(a => a.SellFactorArticle.Discount) + DiscountAmount;
            // Taxes combines the two per-row levies, Tax and Avarez, which are also shown
            // separately in TotalTax and TotalAvarez.
            Taxes = Articles.Sum(a => a.SellFactorArticle.Tax) + Articles.Sum(a => a.SellFactorArticle.Avarez);
            Extras = Extra + Cost;
            FinalPrice = (Articles.Sum(a => a.SellFactorArticle.FinalPrice) - DiscountAmount + Extras);
        }

        /// <summary>
        /// Derives one discount field from the other, using the summed row FinalPrice as the base.
        /// Example with a base of 2,000,000: an amount of 100,000 gives 5 percent, and 10 percent
        /// gives an amount of 200,000. A base of zero sets the derived value to 0.
        /// </summary>
        private void SetDiscounts(bool fromAmount)
        {
            if (!locker)
            {
                // The nested setter call comes back here while locker is true. It then skips the
                // derivation and only reruns SetAmounts.
                locker = true;
                var finalPrice = Articles.Sum(a => a.SellFactorArticle.FinalPrice);


                if (fromAmount)
                {
                    DiscountPercent = finalPrice != 0 ? DiscountAmount / finalPrice * 100 : 0;
                }
                else
                {
                    DiscountAmount = finalPrice != 0 ? finalPrice * (DiscountPercent / 100) : 0;
                }

                locker = false;
            }

            // Runs even when the lock is held, so the totals are always refreshed.
            SetAmounts();
        }

        /// <summary>
        /// Only events from the sell-factor view that arrive while the add dialog is open are
        /// accepted. Adding the row raises CollectionChanged, which updates the totals.
        /// </summary>
        private void HandleArticleAdded(SellArticleDto obj)
        {
            if (awaitingArticle && obj.EventSource == BuyArticleDto.EventSources.SellFactorView)
            {
                obj.IsInternal = true;
                Articles.Add(obj);
            }
        }

        /// <summary>
        /// Opens the article dialog for a new row with the header defaults and the next row number,
        /// Articles.Count + 1.
        /// </summary>
        private void AddArticle()
        {
            if (AllowNewArticle == false)
            {
                return;
            }

            if (isLoaded == false)
            {
                return;
            }

            DialogParameters parameters = new()
            {
                { "eventSource", BuyArticleDto.EventSources.SellFactorView },
                { "units", Units.ToList() },
                { "defaultUnit", Unit },
                { "defaultPriceType", PriceType },
                { "warehouses", Warehouses.ToList() },
                { "defaultWarehouse", Warehouse },
                { "row", Articles.Count + 1 },
                { "side", PriceSides.Sell },
                { "hasTax", IsFormal }
            };

            // The existing row articles are passed as "preArticles" only when there are any;
            // otherwise the key is left out.
            if (Articles.Any())
            {
                parameters.Add("preArticles",
                    Articles.Select(a => a.SellFactorArticle).Cast<object>().ToList());
            }

            // Set before the dialog opens and cleared in its close callback. This limits the
            // window in which HandleArticleAdded accepts articles.
            awaitingArticle = true;
            dialogService.ShowDialog("AddFactorArticleDView", parameters, r =>
            {
                awaitingArticle = false;
            });
        }


        /// <summary>
        /// Checks the input in order: busy flag, at least one row, a person, a parseable date, and
        /// a date inside the fiscal year. Each failure shows a message and releases isBusy. It then
        /// updates or inserts the factor.
        /// </summary>
        private async void Submit()
        {
            if (isBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا کمی صبر کنید", MessageButtons.OK);
                return;
            }

            isBusy = true;
            if (Articles.Count == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود", MessageButtons.OK);
                isBusy = false;
                return;
            }

            if (Person == null)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون شخص نمی تواند ثبت شود", MessageButtons.OK);
                isBusy = false;
                return;
            }

            DateTime dateTime;

            try
            {
                // PersianDateTime.Parse throwing is treated as "not a Persian date", and
                // DateTime.TryParse is tried next.
                dateTime = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                if (!DateTime.TryParse(Date, out dateTime))
                {
                    dialogService.ShowMessageDialog("هشدار", "تاریخ وارد شده معتبر نیست", MessageButtons.OK);
                    isBusy = false;
                    return;
                }
            }

            // The date must lie within ConstValues.SaleMali.From through Until, both ends
            // included.
            if (dateTime > ConstValues.SaleMali.Until || dateTime < ConstValues.SaleMali.From)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست",
                    MessageButtons.OK);
                isBusy = false;
                return;
            }

            List<FloatDocArticles> floats = new()
            {
                new FloatDocArticles
                {
                    FloatGroupId = Person.FloatGroup.Id,
                    FloatItemId = Person.FloatItem.Id
                }
            };

            Articles.ToList().ForEach(a =>
            {
                // A row with no user unit (id zero or less) takes its base UnitId as the user unit
                // before saving.
                if (a.SellFactorArticle.UserUnitId <= 0)
                {
                    a.SellFactorArticle.UserUnitId = a.SellFactorArticle.UnitId;
                }
            });

            // Edit mode changes the factor received through navigation in place and saves it with
            // a synchronous update call. It then closes the tab instead of clearing the form.
            if (isEdit)
            {
                editedFactor.Articles = Articles.Select(a => a.SellFactorArticle).ToList();
                editedFactor.CustomerId = Person.FloatItem.Id;
                editedFactor.Date = dateTime;
                // IsFormal selects the factor type: Taxable when true, Receipt when false.
                editedFactor.FactorType = IsFormal ? FactorTypes.Taxable : FactorTypes.Receipt;
                editedFactor.UserId = ConstValues.User.Id;
                editedFactor.IsFormal = IsFormal;
                editedFactor.Serial = Serial;
                editedFactor.Cost = Cost;
                editedFactor.Extra = Extra;
                editedFactor.Discount = DiscountAmount;
                editedFactor.FloatGroupId = Person.FloatGroup.Id;

                editedFactor.Desc = Desc;

                editedFactor = sellService.UpdateSellFactor(editedFactor);

                dialogService.ShowMessageDialog("پیغام", "ویرایش حواله با موفقیت انجام شد", MessageButtons.OK);
                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("SellHavaleView");
            }

            else
            {
                bool isPrint = false;

                // A new factor starts in the Opened status and is tied to the current fiscal year
                // and user.
                TrSellFactors sellFactor = new()
                {
                    Articles = Articles.Select(a => a.SellFactorArticle).ToList(),
                    CustomerId = Person.FloatItem.Id,
                    Date = dateTime,
                    FactorType = IsFormal ? FactorTypes.Taxable : FactorTypes.Receipt,
                    UId = UId,
                    UserId = ConstValues.User.Id,
                    IsFormal = IsFormal,
                    Serial = Serial,
                    Cost = Cost,
                    Extra = Extra,
                    Discount = DiscountAmount,
                    FloatGroupId = Person.FloatGroup.Id,
                    Desc = Desc,
                    Status = SellFactorStatuses.Opened,
                    SaleMaliId = ConstValues.SaleMali.Id
                };

                try
                {
                    // A failed insert shows the exception message and returns with the form
                    // unchanged, so the user can try again.
                    sellFactor = await sellService.InsertSellFactor(sellFactor);
                }
                catch (Exception ex)
                {
                    dialogService.ShowMessageDialog("هشدار", ex.Message, MessageButtons.OK);
                    isBusy = false;
                    return;
                }


                // The Yes button is labelled as print-and-next. isPrint is read right after this
                // call, so it is true only if the callback has run by then.
                dialogService.ShowMessageDialog("پشغام", "حواله فروش با موفقیت ثبت شد", MessageButtons.YesNo, r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        isPrint = true;
                    }
                }, "چاپ و بعدی","بعدی");

                if (isPrint)
                {
                    // The report layout is loaded from a relative path, so it depends on the
                    // process working directory.
                    var path = @"Reports/WarehouseFactor.mrt";
                    var report = new StiReport();
                    report.Load(path);
                    report.Dictionary.Variables["Date"].Value = Date;
                    report.Dictionary.Variables["UId"].Value = UId.ToString();
                    report.Dictionary.Variables["Person"].Value = Person?.FloatItem?.Name ?? "";
                    report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
                    report.Dictionary.Variables["Title"].Value = "حواله فروش";
                    // Each row becomes one report item with product name, quantity, product code,
                    // category, description and unit. The unit is the user unit when set,
                    // otherwise the base unit.
                    report.RegBusinessObject("Items",
                        Articles.Select(a => new
                        {
                            Name = a.SellFactorArticle.Product.Name,
                            Quantity = a.UnitQuantityNuumber,
                            Code = a.SellFactorArticle.Product.UId,
                            Unit = a.SellFactorArticle.UserUnit?.Name ?? a.SellFactorArticle?.Unit?.Name,
                            Category = a.SellFactorArticle.Product.Cat.Name,
                            Desc = a.SellFactorArticle.Desc
                        }));
                    report.RenderWithWpf(true);
                    report.ShowWithWpf();
                }

                // Runs after printing, so the report shows the saved UId and the form moves on to
                // the next number.
                UId += 1;

                // Clearing the rows raises CollectionChanged and recomputes the totals. The
                // setters below then zero the header values and their display text.
                Articles.Clear();
                DiscountAmount = 0;
                Extra = 0;
                Cost = 0;
                TotalDiscount = 0;
                TotalPrice = 0;
                Taxes = 0;
                Extras = 0;
                FinalPrice = 0;
                DiscountAmount = 0;
                DiscountPercent = 0;
                Person = null;
            }

            isBusy = false;
        }



        /// <summary>
        /// Returns false for IsRepeat.
        /// </summary>
        public override bool IsRepeat => false;

        /// <summary>
        /// Returning false tells Prism navigation not to reuse this instance, so each navigation to
        /// the view gets a new view model.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Loads the lookup data only on the first navigation. When a "factor" parameter is
        /// present, it also fills the form from that factor for editing.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (isLoaded == false)
            {
                // The starting UId comes from the sell service's latest factor UId.
                UId = sellService.GetLatestSellFactorUId();

                var uns = await productService.GetUnits();
                var pts = await productService.GetPriceTypes();
                var wrs = await warehouseService.GetWarehouses();
                var accs = await accountService.GetRawAccountsWithParent(true);
                var acc = accountService.GetSelectedAccount(SelectedAccountTypes.Sell);
                floatItemGroupDtos = (await accountService.GetFloatItemGroupDtos()).Result;
                floatGroupAccounts = (await accountService.GetFloatGroupAccounts()).Result;
                persons = floatService.GetFloatItems(FloatTypes.Person);
                Units.AddRange(uns.Payload);
                PriceTypes.AddRange(pts.Payload);
                Warehouses.AddRange(wrs.Payload);
                // Only leaf accounts, those with no children, are listed, in order of account
                // code.
                Accounts.AddRange(accs.Result.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
                // Assigned after floatGroupAccounts and floatItemGroupDtos are loaded, because the
                // Account setter reads them. The display name is taken from the matching entry in
                // Accounts, or is null when none matches.
                Account = new AccountDto
                {
                    Account = acc.Payload,
                    NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == acc.Payload.Id)?.NameWithParent
                };
                Title = "حواله فروش";

                if (navigationContext.Parameters.ContainsKey("factor"))
                {
                    editedFactor = navigationContext.Parameters.GetValue<TrSellFactors>("factor");
                    UId = editedFactor.UId;
                    Serial = editedFactor.Serial;
                    Date = editedFactor.Date.ToShortDateString();
                    IsFormal = editedFactor.IsFormal;
                    // Rows are added in their saved Row order. Each addition triggers a totals
                    // refresh.
                    Articles.AddRange(editedFactor.Articles.OrderBy(a => a.Row)
                        .Select(a => new SellArticleDto { SellFactorArticle = a }));
                    isEdit = true;
                    Title = $"ویرایش حواله فروش {editedFactor.UId}";
                    var person = persons.FirstOrDefault(a => a.Id == editedFactor.CustomerId);
                    // The customer is matched through the person float items and then to its float
                    // group entry. Person stays null when either lookup fails, and Submit would
                    // then reject the slip.
                    Person = floatItemGroupDtos.FirstOrDefault(a => a.FloatItem.Id == person?.Id);
                    Cost = editedFactor.Cost;
                    Extra = editedFactor.Extra;
                    Desc = editedFactor.Desc;
                    // Set after the rows are loaded, so DiscountPercent is derived from the loaded
                    // row totals.
                    DiscountAmount = editedFactor.Discount;
                }

                // Set last, so AddArticle stays disabled until every list and the edited factor
                // are in place.
                isLoaded = true;
            }
        }
    }
}
