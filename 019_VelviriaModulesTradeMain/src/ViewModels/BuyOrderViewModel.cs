/*
 * View model for a purchase-receipt form that builds a new buy factor or edits an existing one
 * from a list of article rows, keeps running totals, and saves through the buy and account
 * services. OnNavigatedTo loads lookup lists once, then may seed rows from a buy request or from
 * an existing factor passed as navigation parameters. Rows come from the article dialog: new ones
 * through AddBuyArticleEvent into HandleArticleAdded, edited ones through the dialog callback.
 * Every change to Articles reruns SetAmounts and SetDiscounts, so the totals and the
 * percent/amount discount pair stay in step. Submit inserts a new factor and its accounting
 * document, may update the source request, offers SMS and printing, then resets the form; Edit
 * updates the accounting document first and saves the factor only if that succeeds. The isBusy
 * flag stops the async void commands from running twice, and locker stops the two discount setters
 * from recomputing each other.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.Sms.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Inputs;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Modules.Trade.Main.Views;
using NumberToWordsLib;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// Implements INavigationAware, so Prism calls OnNavigatedTo with the request or factor
    /// parameters when the form is opened.
    /// </summary>
    class BuyOrderViewModel : ViewModelBase, INavigationAware
    {
        #region Props
        /// <summary>
        /// Official factor number; it is stored on the factor only when IsFormal is true, and
        /// otherwise 0 is saved.
        /// </summary>
        private int formalUId;
        public int FormalUId
        {
            get { return formalUId; }
            set { SetProperty(ref formalUId, value); }
        }

        /// <summary>
        /// Set only when a factor parameter is loaded; it is passed to the article dialog as
        /// isEditFactor.
        /// </summary>
        private bool isEdit;
        public bool IsEdit
        {
            get { return isEdit; }
            set { SetProperty(ref isEdit, value); }
        }

        /// <summary>
        /// When false, Submit and Edit skip parsing ExpireDate and save a null expiry.
        /// </summary>
        private bool expirable;
        public bool Expirable
        {
            get { return expirable; }
            set { SetProperty(ref expirable, value); }
        }

        /// <summary>
        /// Held as text and parsed as a Persian calendar date on save; a parse failure aborts the
        /// save with a date-format warning.
        /// </summary>
        private string expireDate = DateTime.Now.ToShortDateString();
        public string ExpireDate
        {
            get { return expireDate; }
            set { SetProperty(ref expireDate, value); }
        }

        /// <summary>
        /// Currently selected row; EditArticle works on it and does nothing while it is null.
        /// </summary>
        private BuyArticleDto article;
        public BuyArticleDto Article
        {
            get { return article; }
            set { SetProperty(ref article, value); }
        }

        /// <summary>
        /// Copied onto the factor as is on both Submit and Edit, and not cleared by the reset after
        /// Submit.
        /// </summary>
        private string serial;
        public string Serial
        {
            get { return serial; }
            set { SetProperty(ref serial, value); }
        }

        /// <summary>
        /// Turned on whenever an added or edited row has a positive Tax; apart from loading an
        /// edited factor, nothing here turns it off again, and the reset after Submit leaves it as
        /// it is.
        /// </summary>
        private bool isFormal;
        public bool IsFormal
        {
            get { return isFormal; }
            set { SetProperty(ref isFormal, value); }
        }

        /// <summary>
        /// Buy request the rows were seeded from; Submit reads its BuyRequestArticles to record
        /// results and reduce remaining quantities.
        /// </summary>
        private TrBuyRequests request;
        public TrBuyRequests Request
        {
            get { return request; }
            set { SetProperty(ref request, value); }
        }

        private bool allowNewArticle = true;
        /// <summary>
        /// True only while the add-article dialog opened by AddArticle is showing;
        /// HandleArticleAdded ignores events that arrive at other times.
        /// </summary>
        private bool awaitingArticle;
        public bool AllowNewArticle
        {
            get { return allowNewArticle; }
            set { SetProperty(ref allowNewArticle, value); }
        }

        /// <summary>
        /// Rows from a request are fixed, so turning this on blocks AddArticle and EditArticle
        /// through AllowNewArticle, and turning it off allows them again.
        /// </summary>
        private bool isFromRequest;
        public bool IsFromRequest
        {
            get { return isFromRequest; }
            set 
            {
                SetProperty(ref isFromRequest, value);
                AllowNewArticle = !value;
            }
        }

        private string totalPriceValue;
        public string TotalPriceValue
        {
            get { return totalPriceValue; }
            set { SetProperty(ref totalPriceValue, value); }
        }

        private string taxesValue;
        public string TaxesValue
        {
            get { return taxesValue; }
            set { SetProperty(ref taxesValue, value); }
        }

        private string extrasValue;
        public string ExtrasValue
        {
            get { return extrasValue; }
            set { SetProperty(ref extrasValue, value); }
        }

        private string finalPriceValue;
        public string FinalPriceValue
        {
            get { return finalPriceValue; }
            set { SetProperty(ref finalPriceValue, value); }
        }

        private string totalDiscountValue;
        public string TotalDiscountValue
        {
            get { return totalDiscountValue; }
            set { SetProperty(ref totalDiscountValue, value); }
        }

        /// <summary>
        /// Each amount property below keeps a display string in step. A positive value is formatted
        /// with digit grouping, no decimals and the currency suffix, so 1234567 becomes 1,234,567
        /// with the current culture's separators. Zero or a negative value clears the text.
        /// </summary>
        private decimal totalDiscount;
        public decimal TotalDiscount
        {
            get { return totalDiscount; }
            set
            {
                SetProperty(ref totalDiscount, value);
                if (value > decimal.Zero)
                {
                    TotalDiscountValue = string.Format("{0:n0}", value) + " ریال";
                    return;
                }
                TotalDiscountValue = string.Empty;
            }
        }

        private bool havePersonFloat;
        public bool HavePersonFloat
        {
            get { return havePersonFloat; }
            set { SetProperty(ref havePersonFloat, value); }
        }

        private bool haveProjectFloat;
        public bool HaveProjectFloat
        {
            get { return haveProjectFloat; }
            set { SetProperty(ref haveProjectFloat, value); }
        }

        private bool haveCostCenterFloat;
        public bool HaveCostCenterFloat
        {
            get { return haveCostCenterFloat; }
            set { SetProperty(ref haveCostCenterFloat, value); }
        }

        /// <summary>
        /// Sum of the row TotalPrice values, set by SetAmounts.
        /// </summary>
        private decimal totalPrice;
        public decimal TotalPrice
        {
            get { return totalPrice; }
            set
            {
                SetProperty(ref totalPrice, value);
                if(value > decimal.Zero)
                {
                    TotalPriceValue = string.Format("{0:n0}", value) + " ریال";
                    return;
                }
                TotalPriceValue = string.Empty;
            }
        }

        /// <summary>
        /// Tax plus Avarez over all rows, set by SetAmounts.
        /// </summary>
        private decimal taxes;
        public decimal Taxes
        {
            get { return taxes; }
            set
            {
                SetProperty(ref taxes, value);
                if (value > decimal.Zero)
                {
                    TaxesValue = string.Format("{0:n0}", value) + " ریال";
                    return;
                }
                TaxesValue = string.Empty;
            }
        }

        /// <summary>
        /// Extra plus Cost; SetAmounts adds it on top of the row final prices in FinalPrice.
        /// </summary>
        private decimal extras;
        public decimal Extras
        {
            get { return extras; }
            set 
            { 
                SetProperty(ref extras, value);
                if (value > decimal.Zero)
                {
                    ExtrasValue = string.Format("{0:n0}", value) + " ریال";
                    return;
                }
                ExtrasValue = string.Empty;
            }
        }

        /// <summary>
        /// Net payable amount from SetAmounts; PrintFactor reads it, so it must still hold the
        /// current factor's value when printing runs.
        /// </summary>
        private decimal finalPrice;
        public decimal FinalPrice
        {
            get { return finalPrice; }
            set 
            {
                SetProperty(ref finalPrice, value);
                if (value > decimal.Zero)
                {
                    FinalPriceValue = string.Format("{0:n0}", value) + " ریال";
                    return;
                }
                FinalPriceValue = string.Empty;
            }
        }

        /// <summary>
        /// Setting the percent derives DiscountAmount through SetDiscounts(false). The nested
        /// DiscountAmount setter finds locker held, so it only refreshes the totals and does not
        /// compute the percent back.
        /// </summary>
        private decimal discountPercent;
        public decimal DiscountPercent
        {
            get { return discountPercent; }
            set 
            { 
                SetProperty(ref discountPercent, value);
                SetDiscounts(false);
                SetAmounts();
            }
        }

        /// <summary>
        /// Factor-level discount in currency, subtracted once in FinalPrice; setting it derives
        /// DiscountPercent through SetDiscounts(true).
        /// </summary>
        private decimal discountAmount;
        public decimal DiscountAmount
        {
            get { return discountAmount; }
            set 
            { 
                SetProperty(ref discountAmount, value);
                SetDiscounts(true);
                SetAmounts();
            }
        }

        /// <summary>
        /// Formatted text only; calculations use the numeric Taxes instead.
        /// </summary>
        private string totalTax;
        public string TotalTax
        {
            get { return totalTax; }
            set { SetProperty(ref totalTax, value); }
        }

        private string totalAvarez;
        public string TotalAvarez
        {
            get { return totalAvarez; }
            set { SetProperty(ref totalAvarez, value); }
        }

        /// <summary>
        /// Cost and Extra both feed Extras, so each change recalculates the totals at once.
        /// </summary>
        private decimal cost;
        public decimal Cost
        {
            get { return cost; }
            set
            {
                SetProperty(ref cost, value);
                SetAmounts();
            }
        }

        private decimal extra;
        public decimal Extra
        {
            get { return extra; }
            set
            {
                SetProperty(ref extra, value);
                SetAmounts();
            }
        }

        private string desc;
        public string Desc
        {
            get { return desc; }
            set { SetProperty(ref desc, value); }
        }

        /// <summary>
        /// Factor number shown on the form. It starts from the service's latest buy factor UId, is
        /// replaced by the edited factor's UId in edit mode, and goes up by one after each Submit.
        /// </summary>
        private int uId;
        public int UId
        {
            get { return uId; }
            set { SetProperty(ref uId, value); }
        }

        /// <summary>
        /// Factor date as text, parsed as a Persian calendar date on save and checked against
        /// SaleMali.From and Until.
        /// </summary>
        private string date = DateTime.Now.ToShortDateString();
        public string Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        /// <summary>
        /// Unit, Warehouse and PriceType are the defaults offered to the add-article dialog for new
        /// rows.
        /// </summary>
        private TrUnits unit;
        public TrUnits Unit
        {
            get { return unit; }
            set { SetProperty(ref unit, value); }
        }

        private TrWarehouses warehouse;
        public TrWarehouses Warehouse
        {
            get { return warehouse; }
            set { SetProperty(ref warehouse, value); }
        }

        private TrPriceTypes priceType;
        public TrPriceTypes PriceType
        {
            get { return priceType; }
            set { SetProperty(ref priceType, value); }
        }

        /// <summary>
        /// Works out which float types the account's groups use and appends the matching float
        /// items to Persons, Projects and CostCenters. It needs floatGroupAccounts and
        /// floatItemGroupDtos to be loaded already, which OnNavigatedTo does before its first
        /// assignment. Items are appended and nothing here clears the lists; a null value leaves
        /// the three flags unchanged.
        /// </summary>
        private AccountDto account;
        public AccountDto Account
        {
            get { return account; }
            set
            {
                SetProperty(ref account, value);
                if (value != null)
                {
                    // A flag is true when any group link ties this account's Id to a group of that
                    // float type.
                    HavePersonFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id &&
                                                                  a.FloatGroup.FloatType == FloatTypes.Person);
                    HaveProjectFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id &&
                                                                  a.FloatGroup.FloatType == FloatTypes.Project);
                    HaveCostCenterFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id &&
                                                                  a.FloatGroup.FloatType == FloatTypes.CostCenter);
                }

                if (value != null && HavePersonFloat)
                {
                    // Only items whose group is linked to this account are offered, so a person in
                    // an unlinked group is not listed.
                    Persons.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Person && 
                    a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                }

                if (value != null && HaveProjectFloat)
                {
                    Projects.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Project && 
                    a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                }

                if (value != null && HaveCostCenterFloat)
                {
                    CostCenters.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.CostCenter &&
                    a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                }


            }
        }

        private FloatItemGroupDto project;
        public FloatItemGroupDto Project
        {
            get { return project; }
            set { SetProperty(ref project, value); }
        }

        /// <summary>
        /// Required for saving. Its group and item ids form the single float row sent with the
        /// accounting document, and its item id becomes the factor's CustomerId.
        /// </summary>
        private FloatItemGroupDto person;
        public FloatItemGroupDto Person
        {
            get { return person; }
            set { SetProperty(ref person, value); }
        }

        private FloatItemGroupDto costCenter;
        public FloatItemGroupDto CostCenter
        {
            get { return costCenter; }
            set { SetProperty(ref costCenter, value); }
        }

        public DelegateCommand EditCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand AddArticleCommand { get; set; }
        public DelegateCommand EditArticleCommand { get; set; }
        public DelegateCommand<BuyArticleDto> RemoveArticleCommand { get; set; }
        public ObservableCollection<TrUnits> Units { get; set; } = new ObservableCollection<TrUnits>();
        public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new ObservableCollection<TrPriceTypes>();
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new ObservableCollection<TrWarehouses>();
        public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
        public ObservableCollection<FloatItemGroupDto> Projects { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        public ObservableCollection<FloatItemGroupDto> CostCenters { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        /// <summary>
        /// Row list; the CollectionChanged handler hooked in the constructor recalculates totals on
        /// every add, remove, replace or clear.
        /// </summary>
        public ObservableCollection<BuyArticleDto> Articles { get; set; } = new ObservableCollection<BuyArticleDto>();

        private readonly IBuyService buyService;
        private readonly IProductService productService;
        private readonly IWarehouseService warehouseService;
        private readonly ISharedAccountService accountService;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly ISharedFloatService floatService;
        private readonly ISharedSmsService smsService;
        /// <summary>
        /// Float items paired with their groups; loaded once in OnNavigatedTo and filtered per
        /// account in the Account setter.
        /// </summary>
        private IEnumerable<FloatItemGroupDto> floatItemGroupDtos;
        /// <summary>
        /// Links between float groups and accounts, used to set HavePersonFloat, HaveProjectFloat
        /// and HaveCostCenterFloat.
        /// </summary>
        private IEnumerable<FloatGroupAccounts> floatGroupAccounts;
        /// <summary>
        /// Held while SetDiscounts updates one side of the percent/amount pair, so the other side's
        /// setter does not recalculate the first.
        /// </summary>
        private bool locker;
        private IEnumerable<FloatItems> persons;
        /// <summary>
        /// Factor being edited. It is set only when navigation passes a factor parameter, and Edit
        /// dereferences it, so Edit depends on that path having run.
        /// </summary>
        private TrBuyFactors editedFactor;

        #endregion
        #region Commands
        /// <summary>
        /// Becomes true at the end of the first OnNavigatedTo; AddArticle waits for it so the
        /// dialog receives filled unit and warehouse lists.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Stops the async void Submit and Edit from starting again while one is awaiting; every
        /// early return clears it.
        /// </summary>
        private bool isBusy;

        private void RemoveArticle(BuyArticleDto obj)
        {
            if (obj is null)
                return;
            Articles.Remove(obj);

            // The remaining rows are renumbered, so deleting row 2 of 3 leaves rows 1 and 2.
            UpdateRows();
        }

        /// <summary>
        /// Sets each row's Row to its 1-based position, then clears and re-adds the list so bound
        /// views and the totals handler see the new numbering.
        /// </summary>
        private void UpdateRows()
        {
            var tempList = Articles.ToList();

            for (int i = 0; i < Articles.Count; i++)
                tempList[i].BuyFactorArticle.Row = i + 1;

            Articles.Clear();
            Articles.AddRange(tempList);
        }

        /// <summary>
        /// Opens the article dialog filled from the selected row; forms seeded from a request block
        /// this through AllowNewArticle.
        /// </summary>
        private void EditArticle()
        {
            if (Article is null)
                return;

            if (!AllowNewArticle)
                return;

            var parameters = new DialogParameters
            {
                { "eventSource", BuyArticleDto.EventSources.Internal },
                { "units", Units.ToList() },
                { "defaultUnit", Article.BuyFactorArticle.Unit },
                { "defaultPriceType", PriceType },
                { "warehouses", Warehouses.ToList() },
                {  "defaultWarehouse", Article.BuyFactorArticle.Warehouse },
                { "row", Article.BuyFactorArticle.Row },
                { "side", PriceSides.Buy },
                { "article", Article.BuyFactorArticle },
                { "isEditFactor", IsEdit },
                { "expireDate", Article.BuyFactorArticle.ExpireDate }
            };
            // The edited row comes back in this callback, not through AddBuyArticleEvent, so it is
            // rebuilt here from the editedArticle and expireDate result parameters.
            dialogService.ShowDialog(nameof(AddFactorArticleDView), parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var newArticle = new BuyArticleDto
                    {
                        BuyFactorArticle = r.Parameters.GetValue<TrBuyFactorArticles>("editedArticle"),
                        IsInternal = true,
                        ExpireDate = r.Parameters.GetValue<DateTime?>("expireDate")
                    };

                    // Hands the selected row and its replacement to NotifyItemUpdated so Articles
                    // holds the edited version.
                    Articles.NotifyItemUpdated(Article, newArticle);
                    // A positive Tax marks the whole factor as formal; a zero tax never clears the
                    // flag.
                    if (newArticle.BuyFactorArticle.Tax > decimal.Zero)
                        IsFormal = true;
                }
            });

        }

        /// <summary>
        /// Totals are refreshed first, then the percent is recomputed from the unchanged
        /// DiscountAmount against the new row total. For example, a 50,000 discount on rows
        /// totalling 1,000,000 is 5%, and after the rows drop to 500,000 it becomes 10%.
        /// </summary>
        private void Articles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetAmounts();
            SetDiscounts(true);
        }

        /// <summary>
        /// Recomputes every total from the rows and the factor-level fields. Example: row final
        /// prices of 1,000,000, DiscountAmount 100,000, Extra 20,000 and Cost 30,000 give Extras
        /// 50,000 and FinalPrice 950,000, while TotalDiscount adds the row discounts to the
        /// 100,000.
        /// </summary>
        private void SetAmounts()
        {
            TotalTax = string.Format("{0:n0}", Articles.Sum(a => a.BuyFactorArticle.Tax)) + " ریال";
            TotalAvarez = string.Format("{0:n0}", Articles.Sum(a => a.BuyFactorArticle.Avarez)) + " ریال";
            TotalPrice = Articles.Sum(a => a.BuyFactorArticle.TotalPrice);
            TotalDiscount = Articles.Sum(a => a.BuyFactorArticle.Discount) + DiscountAmount;
            Taxes = Articles.Sum(a => a.BuyFactorArticle.Tax) + Articles.Sum(a => a.BuyFactorArticle.Avarez);
            Extras = Extra + Cost;
            // Only the factor-level discount and Extras are applied on top of the row FinalPrice
            // sum; row discounts and taxes are not applied again here.
            FinalPrice = Articles.Sum(a => a.BuyFactorArticle.FinalPrice) - DiscountAmount + Extras;
        }

        /// <summary>
        /// Keeps DiscountPercent and DiscountAmount consistent against the sum of row FinalPrice
        /// values; fromAmount picks which one is the source. When the row total is zero, the
        /// derived value becomes 0 instead of dividing by zero.
        /// </summary>
        private void SetDiscounts(bool fromAmount)
        {
            if (!locker)
            {
                locker = true;
                decimal total = Articles.Sum(a => a.BuyFactorArticle.FinalPrice);
                if (fromAmount)
                {
                    // Example: DiscountAmount 50,000 over a total of 1,000,000 gives 5.
                    DiscountPercent = total == decimal.Zero ? decimal.Zero : (DiscountAmount / total) * 100;
                }
                else
                {
                    // Example: DiscountPercent 10 over a total of 1,000,000 gives an amount of
                    // 100,000.
                    DiscountAmount = total == decimal.Zero ? decimal.Zero : total * (DiscountPercent / 100);
                }
                
                locker = false;
            }
            
            // Runs even when locker is held, so a nested setter call still refreshes the totals.
            SetAmounts();
        }

        

        /// <summary>
        /// Accepts an article only while this form's add dialog is waiting and the event carries
        /// the Internal source; events at other times are ignored.
        /// </summary>
        private void HandleArticleAdded(BuyArticleDto obj)
        {
            if(awaitingArticle && obj.EventSource == BuyArticleDto.EventSources.Internal)
            {
                obj.IsInternal = true;
                Articles.Add(obj);
                if (obj.BuyFactorArticle.Tax > decimal.Zero)
                    IsFormal = true;
            }
            
        }

        /// <summary>
        /// The dialog gets the form's current Unit, Warehouse and PriceType as defaults and numbers
        /// the new row after the existing ones, for example row 4 when three rows exist.
        /// </summary>
        private void AddArticle()
        {
            if (!AllowNewArticle)
                return;

            if (!isLoaded)
                return;

            var dialogParameters = new DialogParameters
            {
                { "eventSource", BuyArticleDto.EventSources.Internal },
                { "units", Units.ToList() },
                { "defaultUnit", Unit },
                { "defaultPriceType", PriceType },
                { "warehouses", Warehouses.ToList() },
                { "defaultWarehouse", Warehouse },
                { "row", Articles.Count + 1 },
                { "side", PriceSides.Buy },
                { "isEditFactor", IsEdit }
            };

            // The new article comes back through AddBuyArticleEvent, which is handled in
            // HandleArticleAdded, so the callback only ends the wait for rows.
            awaitingArticle = true;
            dialogService.ShowDialog(nameof(AddFactorArticleDView), dialogParameters, r => { awaitingArticle = false; });
        }

        /// <summary>
        /// Saves changes to the factor loaded in OnNavigatedTo. Its checks match Submit's except
        /// for the formal number checks. The accounting document is updated first, and the factor
        /// is saved only when that call returns Success.
        /// </summary>
        private async void Edit()
        {
            // Without the DeletePackage permission the command returns silently, with no message.
            if (!ConstValues.Permissions.Contains(PermissionEnums.DeletePackage))
                return;

            // A factor already marked as transferred also needs the DeleteDoc permission; without
            // it a warning is shown.
            if(editedFactor.IsTransfered == true && !ConstValues.Permissions.Contains(PermissionEnums.DeleteDoc))
            {
                dialogService.ShowMessageDialog("هشدار", "شما دسترسی لازم برای ویرایش فاکتورهای منتقل شده را ندارید");
                return;
            }

            // A second click while a save is still awaiting only shows a wait message.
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

            // For each row warehouse that is not open to all users, the current user must appear
            // in its WarehouseAccesses; the first warehouse that fails is named in the warning.
            if (Articles.Any(a => !a.BuyFactorArticle.Warehouse.HasAccessForAllUsers))
            {
                foreach (var warehouse in Articles.Select(a => a.BuyFactorArticle.Warehouse).Where(a => !a.HasAccessForAllUsers))
                {
                    if (!warehouse.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", "شما دسترسی کار با انبار " + warehouse.Name + " را ندارید");
                        isBusy = false;
                        return;
                    }
                }
            }


            if (Person is null)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون شخص نمی تواند ثبت شود");
                isBusy = false;
                return;
            }
            DateTime date;
            DateTime? expireDate = null;
            try
            {
                // Dates are typed as Persian calendar text and converted to DateTime here; any
                // parse error goes to the catch below.
                date = PersianToolkit.PersianDateTime.Parse(Date).ToDateTime();
                if (Expirable)
                {
                    expireDate = PersianToolkit.PersianDateTime.Parse(ExpireDate).ToDateTime();
                }
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ بدرستی انتخاب نشده است");
                isBusy = false;
                return;
            }

            // Both bounds are inclusive, so a date equal to SaleMali.From or SaleMali.Until is
            // accepted.
            if (date > ConstValues.SaleMali.Until || date < ConstValues.SaleMali.From)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                isBusy = false;
                return;
            }

            // The accounting document gets one float row: the chosen person's group and item.
            var floatArticles = new List<FloatDocArticles>
            {
                new FloatDocArticles{ FloatGroupId = Person.FloatGroup.Id, FloatItemId = Person.FloatItem.Id }
            };

            // Rows without a positive UserUnitId drop their UserUnit object and fall back to their
            // own UnitId before saving.
            foreach (var article in Articles.Where(a => a.BuyFactorArticle.UserUnitId <= 0))
            {
                article.BuyFactorArticle.UserUnit = null;
                article.BuyFactorArticle.UserUnitId = article.BuyFactorArticle.UnitId;
            }

            var isPrint = false;
            var printType = SellPrintTypeDViewModel.PrintTypes.Default;
            // The loaded factor object is overwritten in place from the form, including its whole
            // row list.
            editedFactor.BuyFactorArticles = Articles.Select(a => a.BuyFactorArticle).ToList();
            editedFactor.CustomerId = Person.FloatItem.Id;
            editedFactor.Date = date;
            editedFactor.FactorType = FactorTypes.Buy;
            editedFactor.UserId = ConstValues.User.Id;
            editedFactor.IsFormal = IsFormal;
            editedFactor.Serial = Serial;
            editedFactor.Cost = Cost;
            editedFactor.Extra = Extra;
            editedFactor.FormalUId = IsFormal ? FormalUId : 0;
            editedFactor.Discount = DiscountAmount;
            editedFactor.Desc = Desc;
            editedFactor.ExpireDate = Expirable ? expireDate : null;
            editedFactor.Status = SellFactorStatuses.Submited;

            // If the accounting update fails, its message is shown and the factor itself is not
            // saved.
            var response = await accountService.UpdateBuyDoc(editedFactor, Account.Account, floatArticles);
            if(response.Status != ResponseStatus.Success)
            {
                dialogService.ShowMessageDialog("هشدار", response.Message);
                isBusy = false;
                return;
            }
            // The returned factor replaces editedFactor, and that instance is the one printed.
            editedFactor = buyService.UpdateBuyFactor(editedFactor);

            dialogService.ShowMessageDialog("پیغام", "ویرایش فاکتور با موفقیت انجام شد");

            var parameters = new DialogParameters
            {
                { "isFactor", true },
                { "subject", "فاکتور با موفقیت ویرایش شد" }
            };

            // isPrint and printType are read right after ShowDialog returns, so this relies on the
            // dialog being modal and its callback having run by then.
            dialogService.ShowDialog(nameof(SellPrintTypeDView), parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    isPrint = true;
                    printType = r.Parameters.GetValue<SellPrintTypeDViewModel.PrintTypes>("printType");
                }
            });

            if (isPrint)
            {
                await PrintFactor(editedFactor, printType);
            }

            isBusy = false;
            // After an edit the tab is closed; the form is not reset as it is after Submit.
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(BuyOrderView));

        }

        /// <summary>
        /// Checks the form, inserts a new factor and its accounting document, then handles SMS,
        /// request bookkeeping and printing before resetting the form for the next entry.
        /// </summary>
        private async void Submit()
        {
            if (!ConstValues.Permissions.Contains(PermissionEnums.InsertUpdatePackage))
                return;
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

            if (Articles.Any(a => !a.BuyFactorArticle.Warehouse.HasAccessForAllUsers))
            {
                foreach (var warehouse in Articles.Select(a => a.BuyFactorArticle.Warehouse).Where(a => !a.HasAccessForAllUsers))
                {
                    if (!warehouse.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", "شما دسترسی کار با انبار " + warehouse.Name + " را ندارید");
                        isBusy = false;
                        return;
                    }
                }
            }


            if (Person is null)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون شخص نمی تواند ثبت شود");
                isBusy = false;
                return;
            }
            DateTime? expireDate = null;
            DateTime date;
            try
            {
                date = PersianToolkit.PersianDateTime.Parse(Date).ToDateTime();
                if (Expirable)
                {
                    expireDate = PersianToolkit.PersianDateTime.Parse(ExpireDate).ToDateTime();
                }
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ بدرستی انتخاب نشده است");
                isBusy = false;
                return;
            }

            if (date > ConstValues.SaleMali.Until || date < ConstValues.SaleMali.From)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                isBusy = false;
                return;
            }

            // A formal factor needs a positive FormalUId that no other factor already uses.
            if (IsFormal)
            {
                if(FormalUId <= 0)
                {
                    dialogService.ShowMessageDialog("هشدار", "شماره فاکتور رسمی معتبر نمی باشد");
                    isBusy = false;
                    return;
                }

                if(await buyService.HasFormalUIdBefore(FormalUId))
                {
                    dialogService.ShowMessageDialog("هشدار", "کد فاکتور رسمی از قبل برای فاکتور دیگری استفاده شده است");
                    isBusy = false;
                    return;
                }
            }

            var floatArticles = new List<FloatDocArticles>
            {
                new FloatDocArticles{ FloatGroupId = Person.FloatGroup.Id, FloatItemId = Person.FloatItem.Id }
            };

            foreach (var article in Articles.Where(a => a.BuyFactorArticle.UserUnitId <= 0))
            {
                article.BuyFactorArticle.UserUnit = null;
                article.BuyFactorArticle.UserUnitId = article.BuyFactorArticle.UnitId;
            }

            var isPrint = false;
            var printType = SellPrintTypeDViewModel.PrintTypes.Default;

            // UId and SaleMaliId are set only here; Edit keeps the values already on the loaded
            // factor.
            var factor = new TrBuyFactors
            {
                BuyFactorArticles = Articles.Select(a => a.BuyFactorArticle).ToList(),
                CustomerId = Person.FloatItem.Id,
                Date = date,
                FactorType = FactorTypes.Buy,
                UId = UId,
                UserId = ConstValues.User.Id,
                IsFormal = IsFormal,
                Serial = Serial,
                Cost = Cost,
                Extra = Extra,
                Discount = DiscountAmount,
                ExpireDate = Expirable ? expireDate : null,
                Status = SellFactorStatuses.Submited,
                SaleMaliId = ConstValues.SaleMali.Id,
                Desc = Desc,
                FormalUId = IsFormal ? FormalUId : 0
            };

            // The factor is inserted before the accounting document, and the returned instance is
            // used for the document, the SMS, the request results and printing.
            factor = buyService.InsertBuyFactor(factor);

            await accountService.AddBuyDoc(factor, Account.Account, floatArticles);

            // The user is asked about sending an SMS only when the matching pattern is active.
            if (await smsService.HasActivePatter(PatternTypes.RegisterSellDoc))
            {
                dialogService.ShowMessageDialog("پیغام", "آیا مایل به ارسال پیام به شخص هستید؟", ButtonMode.YesNo, async r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        await SendSms(new BuyFactorDto { BuyFactor = factor });
                    }
                });
            }

            // Request bookkeeping: one result for each saved row, and each matching request
            // article has its Remain reduced by the bought quantity.
            if (IsFromRequest)
            {
                var results = new List<TrBuyRequestResults>();
                foreach (var item in factor.BuyFactorArticles)
                {
                    // Single needs exactly one request article per product; none, or more than
                    // one, makes it throw.
                    results.Add(new TrBuyRequestResults
                    {
                        ConfirmerId = ConstValues.User.Id,
                        BuyFactorUId = factor.UId,
                        RequestArticleId = Request.BuyRequestArticles.Single(a => a.ProductId == item.ProductId).Id,
                        Quantity = item.Quantity,
                        IsBuyFactorExist = true
                    });
                }

                var requestArticles = new List<TrBuyRequestArticles>();
                foreach (var item in Request.BuyRequestArticles)
                {
                    if (factor.BuyFactorArticles.Any(a => a.ProductId == item.ProductId))
                    {
                        // Single again requires each product to appear only once among the saved
                        // rows.
                        item.Remain -= factor.BuyFactorArticles.Single(a => a.ProductId == item.ProductId).Quantity;
                        // Remain stops at zero, so 5 remaining with 8 bought leaves 0.
                        if(item.Remain < decimal.Zero)
                            item.Remain = decimal.Zero;
                        requestArticles.Add(item);
                    }
                }

                buyService.SetRequestResults(results, requestArticles);
                eventAggregator.GetEvent<UpdateBuyRequestEvent>().Publish(0);
            }

            var parameters = new DialogParameters
            {
                { "isFactor", true },
                { "subject", "فاکتور خرید با موفقیت ثبت شد" }
            };

            dialogService.ShowDialog(nameof(SellPrintTypeDView), parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    isPrint = true;
                    printType = r.Parameters.GetValue<SellPrintTypeDViewModel.PrintTypes>("printType");
                }
            });

            // Printing runs before the reset below because PrintFactor reads Date, Person, Cost,
            // Extra, DiscountAmount, Taxes, FinalPrice and Articles from the form.
            if (isPrint)
            {
                await PrintFactor(factor, printType);
            }


            // Prepares the next factor: FormalUId is fetched again from the service and UId goes
            // up by one locally. IsFormal, Serial, Account, Date and the expiry fields keep their
            // values.
            FormalUId = buyService.GetLatestFormalFactorUId();
            IsFromRequest = false;
            UId++;
            // Clearing Articles already fires the totals handler; the zero assignments after it
            // make sure the fields and their display strings are cleared.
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
            Desc = string.Empty;
            isBusy = false;
        }

        /// <summary>
        /// Looks up the customer's float person for the name and mobile number, fills the message
        /// variables and sends through the active pattern. The result is shown either way, with the
        /// payload message added on failure when there is one.
        /// </summary>
        private async Task SendSms(BuyFactorDto factor)
        {
            var person = await floatService.GetPerson(factor.BuyFactor.CustomerId);
            var mobile = person.Mobile;

            var variables = new List<VariableInput>
            {
                new VariableInput(VariableInputs.FirstName, person.FloatItem.Name),
                new VariableInput(VariableInputs.Date, factor.Date),
                new VariableInput(VariableInputs.Seller, ConstValues.CompanyName),
                new VariableInput(VariableInputs.TotalPrice, string.Format("{0:N0}", factor.FinalPrice))
            };

            var payamakInput = new PayamakInput(ConstValues.CompanyName, PatternTypes.RegisterSellDoc,
                variables, mobile, person.FloatItemId);

            var smsResponse = await smsService.SendSms(payamakInput);
            if (smsResponse.Status != ResponseStatus.Success)
            {
                dialogService.ShowMessageDialog("هشدار", smsResponse.Message + " : " + smsResponse.Payload?.Message);
            }
            else
            {
                dialogService.ShowMessageDialog("پیغام", "پیام با موفقیت ارسال شد");
            }
        }

        /// <summary>
        /// Renders one of two report templates; any other print type does nothing. The Default
        /// layout reads mostly from the form's current state, while Box reads more from the saved
        /// factor and the customer record.
        /// </summary>
        private async Task PrintFactor(TrBuyFactors factor, SellPrintTypeDViewModel.PrintTypes printType)
        {
            if (printType == SellPrintTypeDViewModel.PrintTypes.Default)
            {
                var file = "Reports/BuyFactor.mrt";
                var r = new StiReport();
                r.Load(file);
                r.Dictionary.Variables["Date"].Value = Date;
                // The printed number is FormalUId for formal factors and the form's UId otherwise.
                r.Dictionary.Variables["UId"].Value = (IsFormal ? factor.FormalUId : UId).ToString();
                r.Dictionary.Variables["Person"].Value = Person.FloatItem.Name;
                r.Dictionary.Variables["Cost"].Value = Cost.ToString();
                r.Dictionary.Variables["Extra"].Value = Extra.ToString();
                r.Dictionary.Variables["Discount"].Value = DiscountAmount.ToString();
                r.Dictionary.Variables["Tax"].Value = Taxes.ToString();
                r.Dictionary.Variables["FinalPrice"].Value = FinalPrice.ToString();
                r.Dictionary.Variables["Title"].Value = "قبض انبار";

                // Row data comes from Articles, not from factor, so the form must not have been
                // cleared yet.
                r.RegBusinessObject("Items", Articles.Select(a => new
                {
                    ProductName = a.BuyFactorArticle.Product.Name,
                    Unit = a.BuyFactorArticle.Unit.Name,
                    Price = a.BuyFactorArticle.Price,
                    Quantity = a.BuyFactorArticle.Quantity,
                    TotalPrice = a.BuyFactorArticle.TotalPrice,
                    Discount = a.BuyFactorArticle.Discount,
                    Tax = a.BuyFactorArticle.Tax + a.BuyFactorArticle.Avarez,
                    FinalPrice = a.BuyFactorArticle.FinalPrice,
                    Id = a.BuyFactorArticle.Product.UId
                }));

                r.RenderWithWpf(true);
                r.ShowWithWpf();
            }
            else if (printType == SellPrintTypeDViewModel.PrintTypes.Box)
            {
                var reportFile = "Reports/BuyFactorBox.mrt";
                var person = await floatService.GetPerson(factor.CustomerId);
                var r = new StiReport();
                r.Load(reportFile);

                // The main discount applies each row's customer percent to its TotalPrice; for
                // example, 10% of 200,000 adds 20,000.
                decimal totalMainDiscount = 0;
                foreach (var article in factor.BuyFactorArticles.Where(a => a.CustomerDiscountPercent > decimal.Zero))
                {
                    var mainDiscount = article.TotalPrice * (article.CustomerDiscountPercent / 100);
                    totalMainDiscount += mainDiscount;
                }

                r.Dictionary.Variables["Date"].Value = Date;
                r.Dictionary.Variables["UId"].Value = UId.ToString();
                r.Dictionary.Variables["Person"].Value = factor.Customer.Name;
                r.Dictionary.Variables["FinalPrice"].Value = FinalPrice.ToString();
                r.Dictionary.Variables["Address"].Value = person.Address;
                r.Dictionary.Variables["Phone"].Value = person.Phone;
                r.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                r.Dictionary.Variables["FactorType"].Value = "فاکتور خرید";
                // The final price is also written out in words through NumberToText, followed by
                // the currency suffix.
                r.Dictionary.Variables["FinalPriceValue"].Value = NumberToWordsLib.HumanReadableInteger.NumberToText(FinalPrice, (NumberToWordsLib.Language)1) + " ریال";
                r.Dictionary.Variables["Mobile"].Value = person.Mobile;
                r.Dictionary.Variables["PostalCode"].Value = person.PostalCode;
                r.Dictionary.Variables["FactorDesc"].Value = factor.Desc;
                r.Dictionary.Variables["ExpireDate"].Value = factor.ExpireDate?.ConvertMiladiToShamsi();

                r.Dictionary.Variables["TotalPrice"].Value = factor.BuyFactorArticles.Sum(a => a.TotalPrice).ToString();
                r.Dictionary.Variables["DiscountMain"].Value = totalMainDiscount.ToString();
                // The extra discount is the rest of the discount: row discounts plus the factor
                // discount, minus the main discount.
                r.Dictionary.Variables["DiscountExtra"].Value =
                    (factor.BuyFactorArticles.Sum(a => a.Discount) + factor.Discount - totalMainDiscount).ToString();
                r.Dictionary.Variables["PersonUId"].Value = person.UId.ToString();
                // User is set only when the template defines that variable.
                if (r.Dictionary.Variables.Contains("User"))
                    r.Dictionary.Variables["User"].Value = ConstValues.User.Name;

                // For each row, ExtraDiscount is the row's total discount percent minus the
                // customer percent, and FinalPrice also subtracts the row's share of the factor
                // discount from GetDiscountExtra.
                r.RegBusinessObject("Items", this.Articles.Select(a => new
                {
                    ProductName = a.BuyFactorArticle.Product.Name,
                    Quantity = a.BuyFactorArticle.Quantity,
                    Code = a.BuyFactorArticle.Product.UId,
                    Box = GetBox(a.BuyFactorArticle.Product, a.BuyFactorArticle.Quantity),
                    InBox = a.BuyFactorArticle.Product.InBoxCount,
                    MainDiscount = a.BuyFactorArticle.CustomerDiscountPercent.StupidFormat() + " % ",
                    ExtraDiscount = (GetDiscountPercent(a.BuyFactorArticle.TotalPrice, a.BuyFactorArticle.Discount) - a.BuyFactorArticle.CustomerDiscountPercent).StupidFormat() + " % ",
                    FinalPrice = a.BuyFactorArticle.FinalPrice - GetDiscountExtra(factor.Discount, a.BuyFactorArticle.TotalPrice, factor.BuyFactorArticles.Sum(c => c.TotalPrice)),
                    UnitPrice = a.BuyFactorArticle.Price,
                    Barcode = a.BuyFactorArticle.Product.Identifier
                }));

                r.RenderWithWpf(true);
                r.ShowWithWpf();

            }
        }

        /// <summary>
        /// Share of a factor-level discount for one row, in proportion to its TotalPrice. A 100,000
        /// discount over a 2,000,000 total gives 25,000 for a 500,000 row, and a zero total gives
        /// 0.
        /// </summary>
        private decimal GetDiscountExtra(decimal discount, decimal totalPrice, decimal total)
        {
            if (total == decimal.Zero)
                return decimal.Zero;
            var discP = discount / total;
            return totalPrice * discP;
        }

        /// <summary>
        /// Discount as a percentage of totalPrice, so 50,000 on 1,000,000 gives 5; a zero
        /// totalPrice gives 0.
        /// </summary>
        private decimal GetDiscountPercent(decimal totalPrice, decimal discount)
        {
            if (totalPrice == decimal.Zero)
                return decimal.Zero;
            return (discount / totalPrice) * 100;
        }

        /// <summary>
        /// Number of boxes, for example 25 units at 10 per box gives 2.5. An InBoxCount of zero
        /// gives an empty string.
        /// </summary>
        private string GetBox(TrProducts product, decimal quantity)
        {
            if (product.InBoxCount == 0)
                return string.Empty;
            return (quantity / (decimal)product.InBoxCount).StupidFormat();
        }

        #endregion

        public override bool IsRepeat => false;

        /// <summary>
        /// Connects the commands to their handlers, subscribes to AddBuyArticleEvent for rows from
        /// the add dialog, and hooks Articles so every collection change recalculates the totals.
        /// </summary>
        public BuyOrderViewModel(IBuyService buyService, IProductService productService,
            IWarehouseService warehouseService, ISharedAccountService accountService, IDialogService dialogService,
            IEventAggregator eventAggregator, ISharedFloatService floatService,
            ISharedSmsService smsService)
        {
            Title = "قبض خرید";
            SubmitCommand = new DelegateCommand(Submit);
            AddArticleCommand = new DelegateCommand(AddArticle);
            EditArticleCommand = new DelegateCommand(EditArticle);
            RemoveArticleCommand = new DelegateCommand<BuyArticleDto>(RemoveArticle);
            EditCommand = new DelegateCommand(Edit);
            this.buyService = buyService;
            this.productService = productService;
            this.warehouseService = warehouseService;
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            this.floatService = floatService;
            this.smsService = smsService;

            eventAggregator.GetEvent<AddBuyArticleEvent>().Subscribe(HandleArticleAdded);
            Articles.CollectionChanged += Articles_CollectionChanged;
        }

        #region Navigation
        /// <summary>
        /// Returning false makes Prism create a new instance for each navigation instead of reusing
        /// this one, so each opened tab has its own form state.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Loads only once per instance, guarded by isLoaded. Lookup lists and float data load
        /// first, then the Account assignment fills the float item lists, and only after that are
        /// the request or factor parameters applied, since matching Person needs Persons to be
        /// filled.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (!isLoaded)
            {
                FormalUId = buyService.GetLatestFormalFactorUId();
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
                // Only leaf accounts, with no children, are offered, ordered by Code.
                Accounts.AddRange(accounts.Result.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
                // Assigning Account runs its setter, which fills Persons, Projects and CostCenters
                // for the default buy account.
                Account = new AccountDto() { Account = account.Payload, NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == account.Payload.Id)?.NameWithParent };

                Date = DateTime.Now.ToShortDateString();

                if (navigationContext.Parameters.ContainsKey("request"))
                {
                    // Rows seeded from a request take their warehouse from the request and cannot
                    // be added or edited afterwards.
                    IsFromRequest = true;
                    AllowNewArticle = false;
                    Request = navigationContext.Parameters.GetValue<TrBuyRequests>("request");
                    var requestArticles = navigationContext.Parameters.GetValue<IEnumerable<TrBuyRequestArticles>>("requestArticles");
                    Articles.AddRange(requestArticles.Select(a => new BuyArticleDto
                    {
                        BuyFactorArticle = new TrBuyFactorArticles
                        {
                            Avarez = a.Avarez,
                            Desc = a.Desc,
                            Discount = a.Discount,
                            FinalPrice = a.FinalPrice,
                            Price = a.Price,
                            ProductId = a.ProductId,
                            Product = a.Product,
                            Quantity = a.Quantity,
                            Row = a.Row,
                            Tax = a.Tax,
                            TotalPrice = a.TotalPrice,
                            Unit = a.Unit,
                            UnitId = a.UnitId,
                            Warehouse = Request.Warehouse,
                            WarehouseId = Request.WarehouseId,
                            UserUnit = a.UserUnit
                        }
                    }));
                }

                if (Request != null)
                {
                    if (Request.PersonFloatId > 0)
                    {
                        // The request's person is preselected only if it is among the items linked
                        // to the default account; when it is found, HavePersonFloat is set to
                        // false.
                        Person = Persons?.FirstOrDefault(a => a?.FloatItem?.Id == Request?.PersonFloatId);
                        if (Person != null)
                            HavePersonFloat = false;
                    }
                }

                if (navigationContext.Parameters.ContainsKey("factor"))
                {
                    // Edit mode copies the factor's fields and rows into the form. Adding the rows
                    // and setting Cost, Extra and DiscountAmount recalculate the totals and the
                    // discount percent as they are assigned.
                    editedFactor = navigationContext.Parameters.GetValue<TrBuyFactors>("factor");
                    FormalUId = editedFactor.FormalUId;
                    UId = editedFactor.UId;
                    Serial = editedFactor.Serial;
                    Date = editedFactor.Date.ConvertMiladiToShamsi();
                    IsFormal = editedFactor.IsFormal;
                    Articles.AddRange(editedFactor.BuyFactorArticles.Select(a => new BuyArticleDto
                    {
                        BuyFactorArticle = a,
                        ExpireDate = a.ExpireDate
                    }));
                    IsEdit = true;
                    Title = $"ویرایش قبض {editedFactor.UId}";
                    Cost = editedFactor.Cost;
                    Extra = editedFactor.Extra;
                    Desc = editedFactor.Desc;
                    // Expirable follows whether the factor has an expiry date, and the ExpireDate
                    // text is replaced only when it does.
                    Expirable = editedFactor.ExpireDate.HasValue;
                    if (Expirable)
                        ExpireDate = editedFactor.ExpireDate.Value.ConvertMiladiToShamsi();
                    DiscountAmount = editedFactor.Discount;
                    var floatGroupId = await buyService.GetBuyFactorFloatGroupId(editedFactor.Id);
                    // When the factor has a stored float group id, the person must match both the
                    // customer and that group; otherwise the customer alone decides.
                    Person = Persons?.FirstOrDefault(a => a.FloatItem.Id == editedFactor.CustomerId && (floatGroupId.HasValue ? a.FloatGroup.Id == floatGroupId : true));
                    var factorDoc = accountService.GetDocFromReference(DocReferenceTypes.Buy, editedFactor.Id);
                    if (factorDoc != null)
                    {
                        // The account is taken from the first child row of the factor's document
                        // whose float rows mention the customer, and it is used only if it is
                        // among the leaf accounts.
                        var accAccount = Accounts.FirstOrDefault(a => a.Account.Id == factorDoc.Children.FirstOrDefault(x => x.FloatDocArticles != null && x.FloatDocArticles.Any(z => z.FloatItemId == editedFactor.CustomerId))?.AccountId);
                        if (accAccount != null)
                        {
                            // Assigning the found account appends its float items, so Person is
                            // looked up again in the wider list.
                            Account = accAccount;
                            Person = Persons?.FirstOrDefault(a => a.FloatItem.Id == editedFactor.CustomerId && (floatGroupId.HasValue ? a.FloatGroup.Id == floatGroupId : true));
                        }
                    }
                }
                // Setting this last keeps AddArticle blocked until every awaited load above has
                // finished.
                isLoaded = true;
            }
        }
        #endregion
    }
}
