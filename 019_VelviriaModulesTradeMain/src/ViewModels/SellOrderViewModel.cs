/*
 * Backs a sales invoice screen that creates new invoices, converts pre-orders into invoices and
 * edits saved ones. OnNavigatedTo loads lookup lists, float data and marketer groups once, then
 * fills the form from whichever navigation parameters are present; until it finishes, rows cannot
 * be added. Rows live in Articles, and any change to the rows, the invoice discount, Extra or Cost
 * reruns SetAmounts and SetDiscounts so the totals stay in step. Submit and Edit run the same
 * validation chain, write the invoice and its accounting document through the services, and then
 * call PrintFactor, which reads both the saved factor and the current form state. Submit also
 * records pre-order results, can mirror the sale as a purchase for internal sales, offers an SMS
 * and resets the form for the next invoice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Threading.Tasks;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service;
using System.IO;
using PersianToolkit.Extensions;
using ListExtensions = Velviria.Libs.Core.Extensions.ListExtensions;
using Velviria.Models.Helpers;
using Stimulsoft.Report.Dictionary;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Inputs;
using NumberToWordsLib;
using Velviria.Libs.Data.Shared.Services.Sms.Contracts;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// Implements INavigationAware so that Prism calls OnNavigatedTo with the parameters that
    /// choose between a new invoice, a pre-order conversion and an edit.
    /// </summary>
    class SellOrderViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Every float item paired with its group, loaded once in OnNavigatedTo. The Account setter
        /// filters it into Persons, Projects and CostCenters, and the edit path picks the invoice's
        /// person from it.
        /// </summary>
        private IEnumerable<FloatItemGroupDto> floatItemGroupDtos;
        /// <summary>
        /// Links between accounts and float groups, each carrying the group's float type. The
        /// Account setter reads it to decide which float pickers apply, so it must be loaded before
        /// Account is first set.
        /// </summary>
        private IEnumerable<FloatGroupAccounts> floatGroupAccounts;
        /// <summary>
        /// Person float items. They are used only in the edit path, to find the invoice customer by
        /// id before that customer is matched in floatItemGroupDtos.
        /// </summary>
        private IEnumerable<FloatItems> persons;
        /// <summary>
        /// Set by the Person setter to true when the selected person resolves to at least one
        /// marketer group id. When it is true, Submit and Edit require MarketerGroup and write a
        /// marketer record. It is independent of IsMarketerEnabled.
        /// </summary>
        private bool hasMarketer;
        /// <summary>
        /// Flat list of marketer-and-group pairs from GetAllMarketerGroups. The Person setter
        /// filters it by group id to build MarketerGroups.
        /// </summary>
        private List<MarketerGroupDto> marketerGroups = new List<MarketerGroupDto>();
        /// <summary>
        /// Marketer groups with their person-group links and items, from GetMarketerGroups. It is
        /// used when the person has no marketers of their own, to find groups through the person's
        /// float group.
        /// </summary>
        private List<TrMarketerGroups> allMarketerGroups = new List<TrMarketerGroups>();
        #region IsEditable
        /// <summary>
        /// Starts true. OnNavigatedTo sets it to false only when the edited formal invoice has a
        /// record that was accepted by the tax system.
        /// </summary>
        private bool isEditable = true;
        public bool IsEditable
        {
            get => isEditable;
            set => SetProperty(ref isEditable, value);
        }
        #endregion

        #region IsEdit
        /// <summary>
        /// Set to true only in the edit path of OnNavigatedTo. EditArticle passes it to the row
        /// dialog, and Submit and Edit use it to choose the time of day for the average-price
        /// cut-off.
        /// </summary>
        private bool isEdit;
        public bool IsEdit
        {
            get => isEdit;
            set => SetProperty(ref isEdit, value);
        }
        #endregion

        #region IsCash
        /// <summary>
        /// Saved on the invoice only when IsFormal is set; informal invoices save null. When an
        /// informal invoice is edited, this loads as false.
        /// </summary>
        private bool isCash = true;
        public bool IsCash
        {
            get => isCash;
            set => SetProperty(ref isCash, value);
        }
        #endregion

        #region IsDateEnabled
        /// <summary>
        /// Turned off in OnNavigatedTo when the DisableSellFactorDate setting is true.
        /// </summary>
        private bool isDateEnabled = true;
        public bool IsDateEnabled
        {
            get => isDateEnabled;
            set => SetProperty(ref isDateEnabled, value);
        }
        #endregion

        /// <summary>
        /// Units, price types and warehouses are filled once in OnNavigatedTo. AddArticle and
        /// EditArticle pass Units and Warehouses to the row dialog as new lists built with ToList.
        /// </summary>
        public ObservableCollection<TrUnits> Units { get; set; } = new ObservableCollection<TrUnits>();

        public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } =
            new ObservableCollection<TrPriceTypes>();

        public ObservableCollection<TrWarehouses> Warehouses { get; set; } =
            new ObservableCollection<TrWarehouses>();

        /// <summary>
        /// Holds only leaf accounts (those with no children), ordered by code. The edit path looks
        /// up the invoice's posting account in this list.
        /// </summary>
        public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();

        /// <summary>
        /// Projects, CostCenters and Persons are refilled by the Account setter with the float
        /// items whose group is linked to the selected account.
        /// </summary>
        public ObservableCollection<FloatItemGroupDto> Projects { get; set; } =
            new ObservableCollection<FloatItemGroupDto>();

        public ObservableCollection<FloatItemGroupDto> CostCenters { get; set; } =
            new ObservableCollection<FloatItemGroupDto>();

        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } =
            new ObservableCollection<FloatItemGroupDto>();

        /// <summary>
        /// The invoice rows. Its CollectionChanged handler recomputes every total, so adding,
        /// removing or replacing a row updates the sums. A change to a property inside a row does
        /// not raise that event.
        /// </summary>
        public ObservableCollection<SellArticleDto> Articles { get; set; } =
            new ObservableCollection<SellArticleDto>();

        /// <summary>
        /// Marketer and group pairs available for the current Person, each listed once. The Person
        /// setter rebuilds this list.
        /// </summary>
        public ObservableCollection<MarketerGroupDto> MarketerGroups { get; set; } =
            new ObservableCollection<MarketerGroupDto>();

        #region FormalUId
        /// <summary>
        /// Formal invoice number. When IsFormal is set, Submit requires it to be above zero and not
        /// used before; informal invoices save it as 0. It is reloaded from the service after each
        /// Submit.
        /// </summary>
        private int formalUId;
        public int FormalUId
        {
            get => formalUId;
            set => SetProperty(ref formalUId, value);
        }
        #endregion

        #region Expirable
        /// <summary>
        /// When true, Submit and Edit parse ExpireDate and save it on the invoice. When false, a
        /// new invoice is saved with no expiry.
        /// </summary>
        private bool expirable;
        public bool Expirable
        {
            get => expirable;
            set => SetProperty(ref expirable, value);
        }
        #endregion

        #region ExpireDate

        /// <summary>
        /// Holds a Shamsi date string, starting at today in yyyy/MM/dd form. It is parsed with
        /// PersianDateTime.Parse only when Expirable is set, and a parse failure stops Submit or
        /// Edit with a format warning.
        /// </summary>
        private string expireDate = DateTimeExtensions.ConvertMiladiToShamsi(DateTime.Now, "yyyy/MM/dd");

        public string ExpireDate
        {
            get => expireDate;
            set => SetProperty(ref expireDate, value);
        }

        #endregion

        #region IsInternalSell
        /// <summary>
        /// When true, Submit requires DesWarehouse, and after saving the sale it also records a
        /// purchase invoice into DesWarehouse at average cost.
        /// </summary>
        private bool isInternalSell = false;
        public bool IsInternalSell
        {
            get => isInternalSell;
            set => SetProperty(ref isInternalSell, value);
        }
        #endregion


        #region DesWarehouse

        private TrWarehouses desWarehouse;
        public TrWarehouses DesWarehouse
        {
            get => desWarehouse;
            set => SetProperty(ref desWarehouse, value);
        }

        #endregion

        #region MarketerGroup

        /// <summary>
        /// The chosen marketer and group pair. The Person setter resets it to null, and picks it
        /// automatically when only one pair exists.
        /// </summary>
        private MarketerGroupDto marketerGroup;

        public MarketerGroupDto MarketerGroup
        {
            get => marketerGroup;
            set => SetProperty(ref marketerGroup, value);
        }

        #endregion

        #region IsMarketerEnabled

        /// <summary>
        /// False when there is no person, no marketer group, or exactly one pair, which is then
        /// already chosen. True when the user has a choice to make.
        /// </summary>
        private bool isMarketerEnabled;

        public bool IsMarketerEnabled
        {
            get => isMarketerEnabled;
            set => SetProperty(ref isMarketerEnabled, value);
        }

        #endregion

        #region IsReceived

        /// <summary>
        /// When true, Submit opens the receive dialog with the saved factor after the sale is
        /// stored.
        /// </summary>
        private bool isReceived;

        public bool IsReceived
        {
            get => isReceived;
            set => SetProperty(ref isReceived, value);
        }

        #endregion

        #region PreOrder

        /// <summary>
        /// The pre-order being converted, taken from the preOrder navigation parameter. Submit
        /// reads its articles to record results and to reduce Remain.
        /// </summary>
        private TrPreOrders preOrder;

        public TrPreOrders PreOrder
        {
            get => preOrder;
            set => SetProperty(ref preOrder, value);
        }

        #endregion

        #region IsFromPreOrder

        private bool isFromPreOrder;

        public bool IsFromPreOrder
        {
            get => isFromPreOrder;
            set
            {
                // This setter also drives AllowNewArticle, so rows cannot be added or edited while
                // a pre-order is being converted. Submit clears the flag after storing the
                // pre-order results, which allows adding rows again.
                SetProperty(ref isFromPreOrder, value);
                AllowNewArticle = !value;
            }
        }

        #endregion

        #region Article
        /// <summary>
        /// The selected row. EditArticle works on it and replaces it in Articles.
        /// </summary>
        private SellArticleDto article;
        public SellArticleDto Article
        {
            get => article;
            set => SetProperty(ref article, value);
        }
        #endregion

        #region Serial
        private string serial;
        public string Serial
        {
            get => serial;
            set => SetProperty(ref serial, value);
        }
        #endregion

        /// <summary>
        /// The invoice being edited, set only in the edit path of OnNavigatedTo. Edit writes the
        /// form back into this same object, and EditArticle reads its saved quantities and date
        /// through null-conditional access, so both are null for a new invoice.
        /// </summary>
        private TrSellFactors editedFactor;

        #region IsFormal
        /// <summary>
        /// Chooses NormalFactor or PreFactor, decides whether FormalUId and IsCash are saved, and
        /// sets the hasTax flag for the row dialog. A row with tax above zero switches it on, and
        /// none of the row handlers switch it off.
        /// </summary>
        private bool isFormal;
        public bool IsFormal
        {
            get => isFormal;
            set => SetProperty(ref isFormal, value);
        }
        #endregion

        #region AllowNewArticle
        /// <summary>
        /// AddArticle and EditArticle do nothing while this is false.
        /// </summary>
        private bool allowNewArticle = true;
        public bool AllowNewArticle
        {
            get => allowNewArticle;
            set => SetProperty(ref allowNewArticle, value);
        }
        #endregion

        #region TotalPriceValue
        /// <summary>
        /// TotalPriceValue, TaxesValue, ExtrasValue, FinalPriceValue and TotalDiscountValue are
        /// display strings. Each is written only by the setter of the matching decimal property.
        /// </summary>
        private string totalPriceValue;

        public string TotalPriceValue
        {
            get => totalPriceValue;
            set => SetProperty(ref totalPriceValue, value);
        }
        #endregion

        #region TaxesValue

        private string taxesValue;

        public string TaxesValue
        {
            get => taxesValue;
            set => SetProperty(ref taxesValue, value);
        }

        #endregion

        #region ExtrasValue

        private string extrasValue;

        public string ExtrasValue
        {
            get => extrasValue;
            set => SetProperty(ref extrasValue, value);
        }

        #endregion

        #region FinalPriceValue

        private string finalPriceValue;

        public string FinalPriceValue
        {
            get => finalPriceValue;
            set => SetProperty(ref finalPriceValue, value);
        }

        #endregion

        #region TotalDiscountValue
        private string totalDiscountValue;
        public string TotalDiscountValue
        {
            get => totalDiscountValue;
            set => SetProperty(ref totalDiscountValue, value);
        }

        #endregion

        #region TotalDiscount

        private decimal totalDiscount;
        public decimal TotalDiscount
        {
            get => totalDiscount;
            set
            {
                SetProperty(ref totalDiscount, value);
                // A positive amount is shown with group separators and no decimals (the n0 format
                // in the current culture), followed by a rial suffix; zero or a negative amount
                // clears the text. For example, 1234567.4 is shown as 1,234,567 with the suffix.
                if (value > decimal.Zero)
                {
                    TotalDiscountValue = $"{value:n0}" + " ریال";
                }
                else
                {
                    TotalDiscountValue = string.Empty;
                }
            }
        }

        #endregion

        #region HavePersonFloat

        /// <summary>
        /// HavePersonFloat, HaveProjectFloat and HaveCostCenterFloat are computed by the Account
        /// setter from floatGroupAccounts. OnNavigatedTo also forces HavePersonFloat to false for
        /// an invoice already accepted by the tax system.
        /// </summary>
        private bool havePersonFloat;
        public bool HavePersonFloat
        {
            get => havePersonFloat;
            set => SetProperty(ref havePersonFloat, value);
        }
        #endregion

        #region HaveProjectFloat

        private bool haveProjectFloat;
        public bool HaveProjectFloat
        {
            get => haveProjectFloat;
            set => SetProperty(ref haveProjectFloat, value);
        }
        #endregion

        #region HaveCostCenterFloat

        private bool haveCostCenterFloat;
        public bool HaveCostCenterFloat
        {
            get => haveCostCenterFloat;
            set => SetProperty(ref haveCostCenterFloat, value);
        }
        #endregion

        #region TotalPrice
        private decimal totalPrice;
        public decimal TotalPrice
        {
            get => totalPrice;
            set
            {
                SetProperty(ref totalPrice, value);
                // Same display rule as TotalDiscount: only a positive total gets a formatted
                // string.
                if (value > decimal.Zero)
                {
                    TotalPriceValue = $"{value:n0}" + " ریال";
                }
                else
                {
                    TotalPriceValue = string.Empty;
                }
            }
        }
        #endregion

        #region Taxes

        /// <summary>
        /// Tax plus avarez summed over all rows, as set by SetAmounts.
        /// </summary>
        private decimal taxes;
        public decimal Taxes
        {
            get => taxes;
            set
            {

                SetProperty(ref taxes, value);
                if (value > decimal.Zero)
                {
                    TaxesValue = $"{value:n0}" + " ریال";
                }
                else
                {
                    TaxesValue = string.Empty;
                }
            }
        }
        #endregion

        #region Extras

        /// <summary>
        /// Extra plus Cost, as set by SetAmounts. This is different from Extra, which is only the
        /// extra charge the user enters.
        /// </summary>
        private decimal extras;
        public decimal Extras
        {
            get => extras;
            set
            {
                SetProperty(ref extras, value);
                if (value > decimal.Zero)
                {
                    ExtrasValue = $"{value:n0}" + " ریال";
                }
                else
                {
                    ExtrasValue = string.Empty;
                }
            }
        }
        #endregion

        #region FinalPrice
        /// <summary>
        /// The sum of the rows' FinalPrice, minus DiscountAmount, plus Extras, as set by
        /// SetAmounts. PrintFactor prints this value and also spells it out in words.
        /// </summary>
        private decimal finalPrice;
        public decimal FinalPrice
        {
            get => finalPrice;
            set
            {
                SetProperty(ref finalPrice, value);
                if (value > decimal.Zero)
                {
                    FinalPriceValue = $"{value:n0}" + " ریال";
                }
                else
                {
                    FinalPriceValue = string.Empty;
                }
            }
        }
        #endregion

        #region DiscountPercent

        private decimal discountPercent;
        public decimal DiscountPercent
        {
            get => discountPercent;
            set
            {
                SetProperty(ref discountPercent, value);
                // Recomputes DiscountAmount from the percentage. When this setter runs inside
                // SetDiscounts (with locker set), that recomputation is skipped and only the
                // totals refresh, so this setter and the DiscountAmount setter do not call each
                // other without end.
                SetDiscounts(false);
                SetAmounts();
            }
        }
        #endregion

        #region DiscountAmount

        private decimal discountAmount;

        public decimal DiscountAmount
        {
            get => discountAmount;
            set
            {
                SetProperty(ref discountAmount, value);
                // The reverse direction: an amount the user types recomputes DiscountPercent
                // against the sum of the rows' FinalPrice.
                SetDiscounts(true);
                SetAmounts();
            }
        }
        #endregion

        #region TotalTax

        /// <summary>
        /// Formatted tax sum over the rows, set by SetAmounts. Reports print this string as Tax,
        /// whereas the decimal Taxes combines tax and avarez.
        /// </summary>
        private string totalTax;
        public string TotalTax
        {
            get => totalTax;
            set => SetProperty(ref totalTax, value);
        }
        #endregion

        #region TotalAvarez

        /// <summary>
        /// Formatted avarez sum over the rows, set by SetAmounts.
        /// </summary>
        private string totalAvarez;
        public string TotalAvarez
        {
            get => totalAvarez;
            set => SetProperty(ref totalAvarez, value);
        }
        #endregion



        #region Cost
        /// <summary>
        /// Cost and Extra are saved on the invoice and both feed into Extras, so changing either
        /// one reruns SetAmounts.
        /// </summary>
        private decimal cost;

        public decimal Cost
        {
            get => cost;
            set
            {
                SetProperty(ref cost, value);
                SetAmounts();
            }
        }
        #endregion

        #region Extra

        private decimal extra;

        public decimal Extra
        {
            get => extra;
            set
            {
                SetProperty(ref extra, value);
                SetAmounts();
            }
        }
        #endregion

        #region Desc

        private string desc;
        public string Desc
        {
            get => desc;
            set => SetProperty(ref desc, value);

        }
        #endregion

        #region UId

        /// <summary>
        /// Invoice number. It starts at GetLatestSellFactorUId, is taken from the invoice when
        /// editing, may be replaced in Submit after a prompt, and goes up by one after each Submit.
        /// </summary>
        private int uId;
        public int UId
        {
            get => uId;
            set => SetProperty(ref uId, value);
        }

        #endregion

        #region Date
        /// <summary>
        /// Starts at today's date with no time part. Submit and Edit add a time of day to it for
        /// the average-price cut-off, and reject it when it falls outside the fiscal year.
        /// </summary>
        private DateTime date = DateTime.Now.Date;
        public DateTime Date
        {
            get => date;
            set => SetProperty(ref date, value);
        }

        #endregion

        #region Unit

        private TrUnits unit;

        /// <summary>
        /// The default unit and the default warehouse below are passed to the row dialog when a new
        /// row is added.
        /// </summary>
        public TrUnits Unit
        {
            get => unit;
            set => SetProperty(ref unit, value);
        }

        #endregion

        #region Warehouse

        private TrWarehouses warehouse;

        public TrWarehouses Warehouse
        {
            get => warehouse;
            set => SetProperty(ref warehouse, value);
        }

        #endregion

        #region PriceType

        private TrPriceTypes priceType;

        /// <summary>
        /// Passed to the row dialog as defaultPriceType, for both new and edited rows.
        /// </summary>
        public TrPriceTypes PriceType
        {
            get => priceType;
            set => SetProperty(ref priceType, value);
        }

        #endregion

        #region Account

        private AccountDto account;

        public AccountDto Account
        {
            get => account;
            set
            {
                // Precondition: floatGroupAccounts and floatItemGroupDtos must already be loaded,
                // which OnNavigatedTo does before it first sets Account. A null value leaves the
                // flags and the lists untouched.
                SetProperty(ref account, value);
                if (value != null)
                {
                    // Each flag is true when the account is linked to at least one float group of
                    // that type.
                    HavePersonFloat = floatGroupAccounts.Any(a =>
                        a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Person);
                    HaveProjectFloat = floatGroupAccounts.Any(a =>
                        a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.Project);
                    HaveCostCenterFloat = floatGroupAccounts.Any(a =>
                        a.AccountId == value.Account.Id && a.FloatGroup.FloatType == FloatTypes.CostCenter);
                }
                // A list is cleared and refilled only when its flag is true; when the new account
                // has no float of a type, that list is left as it was. An item qualifies when its
                // float type matches and its group is linked to the account.
                if (value != null && HavePersonFloat)
                {
                    Persons.Clear();
                    Persons.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Person && a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                }
                if (value != null && HaveProjectFloat)
                {
                    Projects.Clear();
                    Projects.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.Project && a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));
                }
                if (value != null && HaveCostCenterFloat)
                {
                    CostCenters.Clear();
                    CostCenters.AddRange(floatItemGroupDtos.Where(a => a.FloatItem.FloatType == FloatTypes.CostCenter && a.FloatGroup.GroupAccounts.Any(c => c.AccountId == value.Account.Id)));

                }
            }
        }

        #endregion

        #region Project

        private FloatItemGroupDto project;

        public FloatItemGroupDto Project
        {
            get => project;
            set => SetProperty(ref project, value);
        }

        #endregion

        #region Person

        private FloatItemGroupDto person;

        public FloatItemGroupDto Person
        {
            get => person;
            set
            {
                // Rebuilds the marketer choice for the new person. The list and the selection are
                // cleared first, so a marketer chosen for an earlier person is never carried over.
                SetProperty(ref person, value);
                MarketerGroups.Clear();
                MarketerGroup = null;
                if (value != null)
                {

                    hasMarketer = false;
                    var enableEdit = false;
                    var marketerGroupIds = new List<int>();

                    // Marketers attached directly to the person take priority. Otherwise groups
                    // are found through the person's float group: each group whose person-group
                    // links include that group id contributes the MarketerGroupId of every one of
                    // its items.
                    if (value.FloatItem.FloatMarketers != null && value.FloatItem.FloatMarketers.Any())
                    {
                        hasMarketer = true;
                        enableEdit = true;

                        marketerGroupIds.AddRange(value.FloatItem.FloatMarketers.Select(a => a.MarketerGroupId));
                    }
                    else
                    {
                        marketerGroupIds.AddRange(allMarketerGroups.Where(a => a.MarketerGroupPersonGroups.Any(x => x.PersonGroupId == value.FloatGroup.Id))
                            .SelectMany(a => a.MarketerGroupItems)
                            .Select(a => a.MarketerGroupId)
                            .Distinct());
                    }

                    // From here on, hasMarketer and enableEdit depend only on whether any ids were
                    // found, which overrides the values set above. Duplicate ids are removed
                    // before filtering.
                    if (marketerGroupIds != null && marketerGroupIds.Count() > 0)
                    {
                        marketerGroupIds = marketerGroupIds.Distinct().ToList();

                        // Keeps the pairs whose group id was found, then groups them by the
                        // MarketerGroup and Marketer pair so that each pair appears once in
                        // MarketerGroups, using those objects' own equality.
                        var tmp = marketerGroups.Where(a => marketerGroupIds.Contains(a.MarketerGroup.Id)).Distinct();

                        tmp = tmp.Distinct();

                        MarketerGroups.AddRange(tmp.GroupBy(a => new { a.MarketerGroup, a.Marketer })
                            .Select(a => new MarketerGroupDto() { Marketer = a.Key.Marketer, MarketerGroup = a.Key.MarketerGroup }));

                        hasMarketer = true;
                        enableEdit = true;
                    }
                    else
                    {
                        hasMarketer = false;
                        enableEdit = false;
                    }

                    // With exactly one pair, it is selected automatically and the picker is
                    // disabled. For example, a person whose group has two marketers yields two
                    // pairs, so the picker stays enabled and nothing is selected.
                    if (MarketerGroups.Count == 1)
                    {
                        MarketerGroup = MarketerGroups.First();
                        enableEdit = false;
                    }
                    IsMarketerEnabled = enableEdit;
                }
                else
                {
                    // With no person, marketer picking is disabled.
                    IsMarketerEnabled = false;
                }
            }
        }
        #endregion
        #region CostCenter

        private FloatItemGroupDto costCenter;

        public FloatItemGroupDto CostCenter
        {
            get => costCenter;
            set => SetProperty(ref costCenter, value);
        }

        #endregion

        /// <summary>
        /// Commands are wired in the constructor. RemoveArticleCommand takes the row to remove as
        /// its parameter.
        /// </summary>
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand EditCommand { get; set; }
        public DelegateCommand AddArticleCommand { get; set; }
        public DelegateCommand EditArticleCommand { get; set; }
        public DelegateCommand<SellArticleDto> RemoveArticleCommand { get; set; }
        /// <summary>
        /// Injected services: sellService and accountService do the saving, floatService supplies
        /// persons and balances, and avgPriceService supplies the cost prices used in accounting
        /// and in internal sales.
        /// </summary>
        private readonly ISellService sellService;
        private readonly IProductService productService;
        private readonly IWarehouseService warehouseService;
        private readonly ISharedAccountService accountService;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly ISharedFloatService floatService;
        private readonly IAvgPriceService avgPriceService;
        private readonly IBuyService buyService;
        private readonly ISharedSmsService smsService;

        /// <summary>
        /// Subscribing to AddSellArticleEvent here means that rows from the row dialog arrive
        /// through HandleArticleAdded. The CollectionChanged hook keeps the totals current for
        /// every add, remove and replace.
        /// </summary>
        public SellOrderViewModel(ISellService sellService,
            IProductService productService, IWarehouseService warehouseService,
            ISharedAccountService accountService, IDialogService dialogService, IEventAggregator eventAggregator,
            ISharedFloatService floatService, IAvgPriceService avgPriceService,
            IBuyService buyService, ISharedSmsService smsService)
        {
            SubmitCommand = new DelegateCommand(Submit);
            AddArticleCommand = new DelegateCommand(AddArticle);
            EditArticleCommand = new DelegateCommand(EditArticle);
            RemoveArticleCommand = new DelegateCommand<SellArticleDto>(RemoveArticle);
            EditCommand = new DelegateCommand(Edit);
            this.productService = productService;
            this.warehouseService = warehouseService;
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            this.floatService = floatService;
            this.avgPriceService = avgPriceService;
            this.buyService = buyService;
            this.smsService = smsService;
            this.sellService = sellService;
            eventAggregator.GetEvent<AddSellArticleEvent>().Subscribe(HandleArticleAdded);
            Articles.CollectionChanged += Articles_CollectionChanged;
        }


        /// <summary>
        /// Asks for confirmation, and on Yes removes the row and renumbers the remaining rows from
        /// 1. A null row is ignored.
        /// </summary>
        private void RemoveArticle(SellArticleDto obj)
        {
            if (obj == null) return;
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این ردیف اطمینان دارید؟",
                MessageButtons.YesNo, r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        Articles.Remove(obj);
                        UpdateRows();
                    }
                });
        }

        /// <summary>
        /// Renumbers each row to its position: with rows 1, 2 and 3, removing row 2 turns the
        /// remaining two into 1 and 2. The collection is then cleared and refilled, which raises
        /// CollectionChanged and reruns the totals.
        /// </summary>
        private void UpdateRows()
        {
            var tmp = Articles.ToList();
            for (var i = 0; i < Articles.Count; i++)
            {
                tmp[i].SellFactorArticle.Row = i + 1;
            }

            Articles.Clear();
            Articles.AddRange(tmp);
        }

        /// <summary>
        /// Edits the selected row in the shared row dialog. It does nothing when no row is selected
        /// or while a pre-order is being converted, and it warns when no person is chosen, because
        /// the dialog needs the person's float item and group.
        /// </summary>
        private void EditArticle()
        {
            if (Article is null) return;
            if (AllowNewArticle is false) return;
            if (Person == null)
            {
                dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است");
                return;
            }
            // The row's own unit and warehouse are the defaults. preQuantity is the saved quantity
            // of the same row, matched by Id in the invoice being edited; it is null for a new
            // invoice or a new row. The date is the edited invoice's date, which is also null for
            // a new invoice.
            var dialogParams = new DialogParameters
            {
                {"eventSource", BuyArticleDto.EventSources.SellDoc},
                {"units", Units.ToList()},
                {"defaultUnit", Article.SellFactorArticle.Unit},
                {"defaultPriceType", PriceType},
                {"warehouses", Warehouses.ToList()},
                {"defaultWarehouse", Article.SellFactorArticle.Warehouse},
                {"row", Article.SellFactorArticle.Row},
                {"article", Article.SellFactorArticle},
                {"side", PriceSides.Sell},
                {"hasTax", IsFormal},
                {"isEditFactor",IsEdit},
                {"preQuantity",editedFactor?.Articles?.FirstOrDefault(x=>x.Id == Article.SellFactorArticle?.Id)?.Quantity},
                {"date",editedFactor?.Date},
                {"floatItem",Person.FloatItem},
                {"floatGroup",Person.FloatGroup},
                {"isFormalFactor",IsFormal}
            };

            // Unlike AddArticle, this dialog returns the edited row in its result under
            // editedArticle. The row is wrapped in a new SellArticleDto and put in place of the
            // selected one.
            dialogService.ShowDialog("AddFactorArticleDView", dialogParams, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var article = new SellArticleDto
                    {
                        SellFactorArticle = r.Parameters.GetValue<TrSellFactorArticles>("editedArticle"),
                        IsInternal = true
                    };
                    ListExtensions.NotifyItemUpdated(Articles, Article, article);
                    // A taxed row makes the invoice formal; nothing here turns it back.
                    if (article.SellFactorArticle.Tax > 0m)
                    {
                        IsFormal = true;
                    }
                }
            });
        }

        /// <summary>
        /// Every collection change reruns the totals, then SetDiscounts(true) keeps DiscountAmount
        /// fixed and recalculates DiscountPercent against the new row totals.
        /// </summary>
        private void Articles_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetAmounts();
            SetDiscounts(true);
        }

        /// <summary>
        /// Derives every total from the rows and the invoice-level fields. For example, rows with
        /// FinalPrice 600,000 and 400,000, DiscountAmount 50,000, Extra 20,000 and Cost 30,000 give
        /// Extras of 50,000 and a FinalPrice of 1,000,000 − 50,000 + 50,000 = 1,000,000.
        /// TotalDiscount adds the row discounts to DiscountAmount.
        /// </summary>
        private void SetAmounts()
        {
            TotalTax = $"{Articles.Sum(a => a.SellFactorArticle.Tax):n0}" + " ریال";
            TotalAvarez = $"{Articles.Sum(a => a.SellFactorArticle.Avarez):n0}" + " ریال";
            TotalPrice = Articles.Sum(a => a.SellFactorArticle.TotalPrice);
            TotalDiscount = Articles.Sum(a => a.SellFactorArticle.Discount) + DiscountAmount;
            Taxes = Articles.Sum(a => a.SellFactorArticle.Tax) + Articles.Sum(a => a.SellFactorArticle.Avarez);
            Extras = Extra + Cost;
            FinalPrice = Articles.Sum(a => a.SellFactorArticle.FinalPrice) - DiscountAmount + Extras;
        }

        /// <summary>
        /// Guards SetDiscounts against re-entry. The DiscountPercent and DiscountAmount setters
        /// call back into SetDiscounts, and while locker is true that nested call only refreshes
        /// the totals.
        /// </summary>
        private bool locker;
        /// <summary>
        /// fromAmount chooses the direction. Both directions use the sum of the rows' FinalPrice
        /// before the invoice discount: with a sum of 2,000,000, an amount of 100,000 gives 5
        /// percent, and 10 percent gives 200,000. An empty invoice, or one with a zero total, gives
        /// 0 either way.
        /// </summary>
        private void SetDiscounts(bool fromAmount)
        {
            if (locker == false)
            {
                locker = true;
                var finalPrice = Articles.Sum(a => a.SellFactorArticle.FinalPrice);
                if (fromAmount)
                {
                    DiscountPercent = finalPrice == decimal.Zero ? 0m : DiscountAmount / finalPrice * 100m;
                }
                else
                {
                    DiscountAmount = finalPrice == decimal.Zero ? 0m : finalPrice * (DiscountPercent / 100m);
                }

                locker = false;
            }

            // Runs even while locked, so the nested setter call still refreshes the totals.
            SetAmounts();
        }
        /// <summary>
        /// Set at the end of the first OnNavigatedTo run; AddArticle does nothing before then.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// True only while this instance's row dialog is open, so rows published on
        /// AddSellArticleEvent when this instance did not open the dialog are ignored.
        /// </summary>
        private bool awaitingArticle;
        /// <summary>
        /// Accepts a row only while awaitingArticle is set and only when the row was published for
        /// a sales document. A taxed row makes the invoice formal.
        /// </summary>
        private void HandleArticleAdded(SellArticleDto obj)
        {
            if (awaitingArticle && obj.EventSource == BuyArticleDto.EventSources.SellDoc)
            {
                obj.IsInternal = true;
                Articles.Add(obj);
                if (obj.SellFactorArticle.Tax > 0m)
                {
                    IsFormal = true;
                }
            }
        }

        public override bool IsRepeat => false;

        /// <summary>
        /// New rows arrive through AddSellArticleEvent, not through this dialog's result, and are
        /// taken only while this instance's dialog is open. Adding is blocked until OnNavigatedTo has finished loading and while
        /// the invoice comes from a pre-order.
        /// </summary>
        private void AddArticle()
        {
            if (AllowNewArticle is false)
                return;
            if (isLoaded == false)
                return;
            if (Person == null)
            {
                dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است");
                return;
            }

            // The new row is numbered Articles.Count + 1, and the invoice date and the person's
            // float item and group are passed to the dialog.
            var dialogParams = new DialogParameters()
            {
                {"eventSource", BuyArticleDto.EventSources.SellDoc},
                {"units", Units.ToList()},
                {"defaultUnit", Unit},
                {"defaultPriceType", PriceType},
                {"warehouses", Warehouses.ToList()},
                {"defaultWarehouse", Warehouse},
                {"row", Articles.Count + 1},
                {"side", PriceSides.Sell},
                {"hasTax", IsFormal},
                {"date",date},
                {"floatItem",Person.FloatItem},
                {"floatGroup",Person.FloatGroup},
                 {"isFormalFactor",IsFormal},
            };

            // Existing rows are sent as preArticles only when there are some; for an empty invoice
            // the key is absent.
            if (Articles.Any())
            {
                dialogParams.Add("preArticles", Articles.Select(a => a.SellFactorArticle).Cast<object>().ToList());
            }

            // Set before the dialog opens and cleared in its close callback; HandleArticleAdded
            // accepts rows only within this window.
            awaitingArticle = true;
            dialogService.ShowDialog("AddFactorArticleDView", dialogParams, r =>
            {
                awaitingArticle = false;
            });
        }

        /// <summary>
        /// Saves changes to editedFactor, so it relies on the edit path of OnNavigatedTo having set
        /// it. Without the ChangeSellFactor permission it returns with no message, and a
        /// transferred invoice also needs ChangeTransferedSellFactor.
        /// </summary>
        private async void Edit()
        {
            if (ConstValues.Permissions.Contains(PermissionEnums.ChangeSellFactor) == false) return;
            if (editedFactor.IsTransfered == true)
            {
                if (ConstValues.Permissions.Contains(PermissionEnums.ChangeTransferedSellFactor) == false)
                {
                    dialogService.ShowMessageDialog("هشدار", "شما دسترسی لازم برای ویرایش فاکتورهای منتقل شده را ندارید");
                    return;
                }
            }
            // Rows drawn from warehouses not open to all users need an access entry for the
            // current user. The first warehouse without one stops the save and is named in the
            // warning.
            if (Articles.Select(a => a.SellFactorArticle.Warehouse).Any(a => a.HasAccessForAllUsers == false))
            {

                foreach (var warehouse in Articles.Select(a => a.SellFactorArticle.Warehouse).Where(a => a.HasAccessForAllUsers == false))
                {
                    if (warehouse.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id) == false)
                    {
                        dialogService.ShowMessageDialog("هشدار", $"شما دسترسی کار با انبار {warehouse.Name} را ندارید");
                        return;
                    }
                }
            }

            // The remaining checks stop at the first failure: an internal sale needs a destination
            // warehouse, the invoice needs rows and a person, and a marketer must be chosen when
            // the person has marketer groups.
            if (IsInternalSell && DesWarehouse == null)
            {
                dialogService.ShowMessageDialog("هشدار", "در فروش داخلی، انتخاب انبار مقصد الزامی می باشد");
                return;
            }

            if (Articles.Count == 0)
            {

                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود");
                return;
            }

            if (Person == null)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون شخص نمی تواند ثبت شود");
                return;
            }

            if (hasMarketer && MarketerGroup == null)
            {
                dialogService.ShowMessageDialog("هشدار", "بازاریاب انتخاب نشده است");
                return;
            }

            // The credit check runs only when the person has a positive limit. The current balance
            // from GetFloatRemains (0 when the person has no entry) plus the sum of the rows'
            // FinalPrice is compared with the limit. For example, a limit of 10,000,000, a balance
            // of 8,000,000 and rows of 3,000,000 give 11,000,000, which triggers a Yes/No prompt.
            var person = await floatService.GetPerson(Person.FloatItem.Id);
            if (person.CreditLimit is not null and > 0m)
            {
                var remains = await floatService.GetFloatRemains(new FloatRequest()
                {
                    FloatItemIds = new List<int> { person.FloatItemId }
                });
                var rem = 0m;
                if (remains.ContainsKey(person.FloatItemId))
                {
                    rem = remains[person.FloatItemId];
                }
                // The user's answer is carried out of the dialog callback through pass; any answer
                // other than Yes stops the save.
                var pass = true;
                // The row sum leaves out the invoice-level discount, Extra and Cost.
                var fac = rem + Articles.Sum(a => a.FinalPrice);
                if (fac > person.CreditLimit.GetValueOrDefault())
                {
                    dialogService.ShowMessageDialog("هشدار",
                        "اعتبار شخص برای این فاکتور کافی نمی باشد. آیا تمایل به ادامه انجام عملیات دارید؟",
                        MessageButtons.YesNo, r =>
                        {
                            if (r.Result != ButtonResult.Yes)
                            {
                                pass = false;
                            }
                        });
                }

                if (pass == false)
                {
                    return;
                }
            }

            // The expiry string is read only when Expirable is set, so an unparsable value matters
            // only then.
            DateTime? expireDate = null;
            try
            {
                if (Expirable)
                {
                    expireDate = PersianDateTime.Parse(ExpireDate).ToDateTime();
                }
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }
            // Both bounds are inclusive, so a date equal to SaleMali.From or SaleMali.Until is
            // accepted.
            if (Date > ConstValues.SaleMali.Until || Date < ConstValues.SaleMali.From)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                return;
            }

            // A single float line for the customer, passed with the invoice to the accounting
            // document.
            var floats = new List<FloatDocArticles>
            {
                new()
                {
                    FloatGroupId = Person.FloatGroup.Id,
                    FloatItemId = Person.FloatItem.Id
                }
            };
            // Rows with no user unit (an id of zero or less) fall back to their base unit before
            // saving.
            Articles.ToList().ForEach(a =>
            {
                if (a.SellFactorArticle.UserUnitId <= 0)
                    a.SellFactorArticle.UserUnitId = a.SellFactorArticle.UnitId;
            });
            // The average-cost cut-off is the invoice date plus a time of day: the original
            // invoice time when editing, otherwise the current time. For example, a date at
            // midnight plus the ticks for 14:30 gives that day at 14:30.
            var time = IsEdit ? editedFactor.Time.Ticks : DateTime.Now.TimeOfDay.Ticks;
            // Average costs per product up to that moment, passed to the accounting service
            // together with the invoice.
            var avgPrices = await avgPriceService.GetAvgPrices(new AvgPriceRequest()
            {
                EndDate = date.AddTicks(time),
                ProductIds = Articles.Select(a => a.SellFactorArticle.ProductId)
            });



            // Both are filled by the print-type dialog's callback and read after the dialog
            // closes.
            bool isPrint = false;
            SellPrintTypeDViewModel.PrintTypes printType = SellPrintTypeDViewModel.PrintTypes.Default;
            // The expiry is written back only when Expirable is set.
            if (Expirable)
            {
                editedFactor.ExpireDate = expireDate;
            }

            // The form is copied onto the same editedFactor object. Its status goes back to
            // WaitForRegister, and the formal-only fields are set to 0 or null for an informal
            // invoice.
            editedFactor.Articles = Articles.Select(a => a.SellFactorArticle).ToList();
            editedFactor.CustomerId = Person.FloatItem.Id;
            editedFactor.Date = Date;
            editedFactor.FactorType = IsFormal ? FactorTypes.NormalFactor : FactorTypes.PreFactor;
            editedFactor.UserId = ConstValues.User.Id;
            editedFactor.IsFormal = IsFormal;
            editedFactor.Serial = Serial;
            editedFactor.Cost = Cost;
            editedFactor.Extra = Extra;
            editedFactor.Discount = DiscountAmount;
            editedFactor.FloatGroupId = Person.FloatGroup.Id;
            editedFactor.Desc = Desc;
            editedFactor.Status = SellFactorStatuses.WaitForRegister;
            editedFactor.FormalUId = IsFormal ? FormalUId : 0;
            editedFactor.IsCash = IsFormal ? IsCash : null;
            // A marketer record is written only when hasMarketer is true; otherwise the
            // SellFactorMarketer the invoice was loaded with is left as it is.
            if (hasMarketer)
            {
                editedFactor.SellFactorMarketer = new TrSellFactorMarketers()
                {
                    MarketerId = MarketerGroup.Marketer.Id,
                    MarketerGroupId = MarketerGroup.MarketerGroup.Id,
                };
            }
            // The accounting document is updated first. A failure shows the service message and
            // stops before UpdateSellFactor is called; on success the invoice is updated and the
            // returned object replaces editedFactor.
            var updateResult = await accountService.UpdateSellDoc(editedFactor, Account.Account, floats, avgPrices);
            if (updateResult.Status != ResponseStatus.Success)
            {
                dialogService.ShowMessageDialog("هشدار", updateResult.Message);
                return;
            }
            else
            {
                editedFactor = sellService.UpdateSellFactor(editedFactor);
            }

            // After the save, the print-type dialog decides whether and how to print. Printing
            // uses the updated invoice, and then the tab is closed through CloseActiveTabEvent.
            var parameters = new DialogParameters
            {
                {"isFactor", true},
                {"subject", "فاکتور با موفقیت ویرایش شد"},
                {"isFormalFactor",editedFactor.IsFormal}
            };
            dialogService.ShowDialog("SellPrintTypeDView", parameters, r =>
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
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("SellOrderView");
        }

        /// <summary>
        /// Creates a new invoice; without the RegisterSellFactor permission it returns silently.
        /// The validation matches Edit plus the formal-number checks, and is followed by the number
        /// check, the saves, the optional SMS, pre-order bookkeeping, printing, the internal
        /// purchase and a reset for the next invoice.
        /// </summary>
        private async void Submit()
        {
            if (ConstValues.Permissions.Contains(PermissionEnums.RegisterSellFactor) == false) return;

            // Same warehouse access rule as in Edit: each restricted warehouse used by a row needs
            // an entry for the current user.
            if (Articles.Select(a => a.SellFactorArticle.Warehouse).Any(a => a.HasAccessForAllUsers == false))
            {

                foreach (var warehouse in Articles.Select(a => a.SellFactorArticle.Warehouse).Where(a => a.HasAccessForAllUsers == false))
                {
                    if (warehouse.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id) == false)
                    {
                        dialogService.ShowMessageDialog("هشدار", $"شما دسترسی کار با انبار {warehouse.Name} را ندارید");
                        return;
                    }
                }
            }

            if (IsInternalSell && DesWarehouse == null)
            {
                dialogService.ShowMessageDialog("هشدار", "در فروش داخلی، انتخاب انبار مقصد الزامی می باشد");
                return;
            }

            if (Articles.Count == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود");
                return;
            }

            if (Person == null)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون شخص نمی تواند ثبت شود");
                return;
            }

            if (hasMarketer && MarketerGroup == null)
            {
                dialogService.ShowMessageDialog("هشدار", "بازاریاب انتخاب نشده است");
                return;
            }

            // A formal invoice needs a positive FormalUId that storage reports as not yet used by
            // another invoice.
            if (IsFormal)
            {
                if (FormalUId <= 0)
                {
                    dialogService.ShowMessageDialog("هشدار", "شماره فاکتور رسمی معتبر نمی باشد");
                    return;
                }
                if (await sellService.HasFormalUIdBefore(FormalUId))
                {
                    dialogService.ShowMessageDialog("هشدار",
                        "کد فاکتور رسمی از قبل برای فاکتور دیگری استفاده شده است");
                    return;
                }
            }

            // Same credit check as in Edit: the balance plus the row FinalPrice sum is compared
            // with a positive credit limit, and the user may continue past it.
            var person = await floatService.GetPerson(Person.FloatItem.Id);
            if (person.CreditLimit is not null and > 0m)
            {
                var remains = await floatService.GetFloatRemains(new FloatRequest()
                {
                    FloatItemIds = new List<int> { person.FloatItemId }
                });
                var rem = 0m;
                if (remains.ContainsKey(person.FloatItemId))
                {
                    rem = remains[person.FloatItemId];
                }
                var pass = true;
                var fac = rem + Articles.Sum(a => a.FinalPrice);
                if (fac > person.CreditLimit.GetValueOrDefault())
                {
                    dialogService.ShowMessageDialog("هشدار",
                        "اعتبار شخص برای این فاکتور کافی نمی باشد. آیا تمایل به ادامه انجام عملیات دارید؟",
                        MessageButtons.YesNo, r =>
                        {
                            if (r.Result != ButtonResult.Yes)
                            {
                                pass = false;
                            }
                        });
                }

                if (pass == false)
                {
                    return;
                }
            }

            // Expiry parsing and the fiscal-year check below follow the same rules as in Edit.
            DateTime? expireDate = null;
            try
            {
                if (Expirable)
                {
                    expireDate = PersianDateTime.Parse(ExpireDate).ToDateTime();
                }
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }
            // Same inclusive bounds as in Edit. A date exactly on either end of the fiscal year is
            // accepted.
            if (Date > ConstValues.SaleMali.Until || Date < ConstValues.SaleMali.From)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                return;
            }

            // A single customer float line goes to the accounting document, and rows without a
            // user unit fall back to their base unit, exactly as in Edit.
            var floats = new List<FloatDocArticles>
            {
                new()
                {
                    FloatGroupId = Person.FloatGroup.Id,
                    FloatItemId = Person.FloatItem.Id
                }
            };
            Articles.ToList().ForEach(a =>
            {
                if (a.SellFactorArticle.UserUnitId <= 0)
                    a.SellFactorArticle.UserUnitId = a.SellFactorArticle.UnitId;
            });
            // For a new invoice, IsEdit is false and the current time of day is used.
            var time = IsEdit ? editedFactor.Time.Ticks : DateTime.Now.TimeOfDay.Ticks;
            var avgPrices = await avgPriceService.GetAvgPrices(new AvgPriceRequest()
            {
                EndDate = date.AddTicks(time),
                ProductIds = Articles.Select(a => a.SellFactorArticle.ProductId)
            });

            bool isPrint = false;
            SellPrintTypeDViewModel.PrintTypes printType = SellPrintTypeDViewModel.PrintTypes.Default;
            // The value from GetLatestSellFactorUId is the number a new invoice should take;
            // OnNavigatedTo starts UId with it. If UId differs, the user can accept that number or
            // cancel the save, and the choice leaves the callback through isValidUId.
            var latestUId = sellService.GetLatestSellFactorUId();
            var isValidUId = false;
            if (latestUId != UId)
            {
                dialogService.ShowMessageDialog("هشدار", $"فاکتور با شماره {UId} از قبل موجود است. آیا می خواهید این فاکتور با شماره {latestUId} ثبت شود؟", MessageButtons.YesNo, r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        UId = latestUId;
                        isValidUId = true;
                    }
                    else
                    {
                        isValidUId = false;
                    }
                });
            }
            else
            {
                isValidUId = true;
            }

            if (isValidUId == false)
            {
                return;
            }

            // SaleMaliId ties the invoice to the current fiscal year. FormalUId and IsCash follow
            // the same formal-only rule as in Edit.
            var factor = new TrSellFactors
            {
                Articles = Articles.Select(a => a.SellFactorArticle).ToList(),
                CustomerId = Person.FloatItem.Id,
                Date = Date,
                FactorType = IsFormal ? FactorTypes.NormalFactor : FactorTypes.PreFactor,
                UId = UId,
                UserId = ConstValues.User.Id,
                IsFormal = IsFormal,
                Serial = Serial,
                Cost = Cost,
                Extra = Extra,
                Discount = DiscountAmount,
                FloatGroupId = Person.FloatGroup.Id,
                Desc = Desc,
                ExpireDate = expireDate,
                SaleMaliId = ConstValues.SaleMali.Id,
                FormalUId = IsFormal ? FormalUId : 0,
                IsCash = IsFormal ? IsCash : null
            };

            // Submit and Edit both decide with hasMarketer, which stays true when exactly one
            // marketer group exists even though the Person setter then sets IsMarketerEnabled to
            // false.
            if (hasMarketer)
            {
                factor.SellFactorMarketer = new TrSellFactorMarketers()
                {
                    MarketerGroupId = MarketerGroup.MarketerGroup.Id,
                    MarketerId = MarketerGroup.Marketer.Id,
                };
            }
            // The invoice is inserted first, and the factor returned by the service replaces the
            // local one for the accounting document and every later step.
            factor = await sellService.InsertSellFactor(factor);
            await accountService.AddSellDoc(factor, Account.Account, floats, avgPrices);
            // The SMS offer appears only when a SellFinalize pattern is active, and SendSms runs
            // inside the async dialog callback.
            if (await smsService.HasActivePatter(PatternTypes.SellFinalize))
            {
                dialogService.ShowMessageDialog("پیغام", "آیا مایل به ارسال پیام به شخص هستید؟", MessageButtons.YesNo, async r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        await SendSms(new SellFactorDto()
                        {
                            SellFactor = factor,
                        });
                    }
                });
            }

            // Converting a pre-order records, for each invoice row, which pre-order row it
            // fulfilled, matching on product and on unit price truncated to an integer. For
            // example, a FinalPrice of 1,050,000 over a quantity of 3 gives 350,000 on both sides.
            // First throws when no pre-order row matches, and a zero quantity throws on the
            // division.
            if (IsFromPreOrder)
            {
                var results = new List<TrPreOrderResults>();
                foreach (var item in factor.Articles)
                {
                    results.Add(new()
                    {
                        ConfirmerId = ConstValues.User.Id,
                        SellFactorUId = factor.UId,
                        PreOrderArticleId = PreOrder.PreOrderArticles.First(a => a.ProductId == item.ProductId
                                && (int)(a.FinalPrice / a.Quantity) == (int)(item.FinalPrice / item.Quantity)).Id,
                        Quantity = item.Quantity,
                        IsSellFactorExist = true,
                    });
                }
                // Each pre-order row whose product is on the invoice has its Remain reduced by the
                // matching invoice row's quantity, with a floor of 0: a Remain of 5 minus 7
                // becomes 0.
                var preOrderArticles = new List<TrPreOrderArticles>();
                foreach (var item in PreOrder.PreOrderArticles)
                {
                    if (factor.Articles.Any(a => a.ProductId == item.ProductId))
                    {
                        item.Remain -= factor.Articles.First(a => a.ProductId == item.ProductId && (int)(a.FinalPrice / a.Quantity) == (int)(item.FinalPrice / item.Quantity)).Quantity;
                        if (item.Remain < 0)
                        {
                            item.Remain = 0;
                        }
                        preOrderArticles.Add(item);
                    }
                }
                // The results and the updated rows are saved together, UpdatePreOrderEvent tells
                // listeners to refresh, and leaving pre-order mode allows adding rows again.
                await sellService.SetPreOrderResults(results, preOrderArticles);
                eventAggregator.GetEvent<UpdatePreOrderEvent>().Publish(0);
                IsFromPreOrder = false;
            }


            var @params = new DialogParameters
            {
                { "isFactor", true },
                { "subject", "فاکتور با موفقیت ثبت شد" },
                {"isFormalFactor",factor.IsFormal }
            };
            // The print choice is only recorded here; printing waits until after the internal-sale
            // and receive steps.
            dialogService.ShowDialog("SellPrintTypeDView", @params, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    isPrint = true;
                    printType = r.Parameters.GetValue<SellPrintTypeDViewModel.PrintTypes>("printType");
                }
            });

            // Internal sale: the same rows are bought into DesWarehouse from the system person,
            // priced at average cost and posted under the SellWarehouse account. The purchase
            // number is the latest purchase number plus one.
            if (IsInternalSell)
            {

                var account = accountService.GetSelectedAccount(SelectedAccountTypes.SellWarehouse).Payload;
                var systemPerson = floatService.GetSystemPerson();
                var personGroup = floatService.GetFloatGroups(FloatTypes.Person).First();
                var buyFloats = new List<FloatDocArticles>
                {
                    new()
                    {
                        FloatGroupId = personGroup.Id,
                        FloatItemId = systemPerson.Id
                    }
                };

                // avgPrices is the same dictionary that was fetched for the sales accounting
                // document, so both sides use one cut-off time.
                var buyArticles = ConvertSellArticlesToBuyArticles(Articles.Select(a => a.SellFactorArticle), avgPrices);

                var buyFactor = new TrBuyFactors
                {
                    BuyFactorArticles = buyArticles,
                    CustomerId = systemPerson.Id,
                    Date = date,
                    UId = buyService.GetLatestBuyFactorUId() + 1,
                    UserId = ConstValues.User.Id,
                    IsFormal = IsFormal,
                    Serial = Serial,
                    Desc = Desc,
                    SaleMaliId = ConstValues.SaleMali.Id,
                };
                buyFactor = buyService.InsertBuyFactor(buyFactor);

                // The purchase accounting document uses the system person under the first person
                // float group.
                var buyDoc = await accountService.AddBuyDoc(buyFactor, account, buyFloats);
                dialogService.ShowMessageDialog("پیغام", "فاکتور خرید با موفقیت ثبت شد");
                // The warehouse receipt is printed only when the user asked for printing. Its
                // header totals come from the sales form (Cost, Extra, DiscountAmount, Taxes and
                // FinalPrice), while its rows come from the purchase articles.
                if (isPrint)
                {
                    var reportFile = "Reports/BuyFactor.mrt";
                    var report = new StiReport();
                    report.Load(reportFile);
                    report.Dictionary.Variables["DocUId"].Value =
                        buyDoc.UId.ToString();
                    report.Dictionary.Variables["Date"].Value = DateTimeExtensions.ConvertMiladiToShamsi(Date);
                    report.Dictionary.Variables["UId"].Value = buyFactor.UId.ToString();
                    report.Dictionary.Variables["Person"].Value = systemPerson.FloatItem.Name;
                    report.Dictionary.Variables["Cost"].Value = Cost.ToString();
                    report.Dictionary.Variables["Extra"].Value = Extra.ToString();
                    report.Dictionary.Variables["Discount"].Value = DiscountAmount.ToString();
                    report.Dictionary.Variables["Tax"].Value = Taxes.ToString();
                    report.Dictionary.Variables["FinalPrice"].Value =
                        FinalPrice.ToString();
                    report.Dictionary.Variables["Title"].Value = "قبض انبار";
                    report.RegBusinessObject("Items", buyArticles.Select(a => new
                    {
                        ProductName = a.Product.Name,
                        UnitName = a.Unit.Name,
                        Price = a.Price,
                        Quantity = a.Quantity,
                        TotalPrice = a.TotalPrice,
                        Discount = a.Discount,
                        Tax = a.Tax,
                        FinalPrice = a.FinalPrice,
                        UId = a.Product.UId
                    }));
                    report.RenderWithWpf();
                    report.ShowWithWpf();
                }


            }

            // The receive dialog is opened only when IsReceived is set, after the invoice and any
            // internal purchase have been stored.
            if (IsReceived)
            {
                var receiveDialogParams = new DialogParameters();
                // The factor is also added to @params, which has already been shown. Only
                // receiveDialogParams reaches the receive dialog.
                @params.Add("factor", factor);
                receiveDialogParams.Add("factor", factor);
                dialogService.ShowDialog("ReceiveFactorDView", receiveDialogParams);
            }

            // Printing happens before the reset below, because PrintFactor reads UId, Date,
            // Person, the totals and Articles from the form.
            if (isPrint)
            {
                await PrintFactor(factor, printType);
            }

            // Reset for the next invoice: UId moves on by one, FormalUId is reloaded, the rows are
            // cleared (which also recomputes the totals through CollectionChanged) and the person
            // and marketer are cleared. Account, Date, IsFormal, Serial and the expiry fields keep
            // their values.
            UId++;
            FormalUId = sellService.GetLatestFormalFactorUId();
            Articles.Clear();
            DiscountAmount = 0m;
            Extra = 0m;
            Cost = 0m;
            TotalDiscount = 0m;
            TotalPrice = 0m;
            Taxes = 0m;
            Extras = 0m;
            FinalPrice = 0m;
            DiscountAmount = 0m;
            DiscountPercent = 0m;
            Person = null;
            MarketerGroup = null;
            Desc = string.Empty;
        }

        /// <summary>
        /// Sends the SellFinalize pattern to the customer's mobile number with four numbered
        /// variables: the customer name, the DTO's Date, its FinalPrice with group separators, and
        /// the company name. A failed response shows the service message together with its payload
        /// message; success shows a confirmation.
        /// </summary>
        private async Task SendSms(SellFactorDto factor)
        {
            var floatItem = await floatService.GetPerson(factor.SellFactor.CustomerId);
            var to = floatItem.Mobile;
            var variables = new List<VariableInput>()
            {
                new(1, floatItem.FloatItem.Name),
                new(2, factor.Date),
                new(3,$"{factor.FinalPrice:N0}"),
                new(4, ConstValues.CompanyName)
            };
            var inputs = new PayamakInput(ConstValues.CompanyName, PatternTypes.SellFinalize, variables, to, floatItem.FloatItemId);
            var response = await smsService.SendSms(inputs);
            if (response.Status != ResponseStatus.Success)
            {
                dialogService.ShowMessageDialog("هشدار",
                    $"{response.Message} : {response.Payload?.Message}");
                return;
            }

            dialogService.ShowMessageDialog("پیغام", "پیام با موفقیت ارسال شد");
        }

        /// <summary>
        /// Fills and shows a Stimulsoft report for the chosen print type. Most values come from the
        /// form (UId, Date, Person, Cost, Extra, DiscountAmount, FinalPrice, Articles and
        /// MarketerGroup), so it must run before the form is reset. The factor supplies the expiry,
        /// discount ratios, formal number and quantities.
        /// </summary>
        private async Task PrintFactor(TrSellFactors factor, SellPrintTypeDViewModel.PrintTypes printType)
        {
            // Default and A5 share one filling routine and differ only in the template file.
            if (printType == SellPrintTypeDViewModel.PrintTypes.Default || printType == SellPrintTypeDViewModel.PrintTypes.A5)
            {
                string reportFile;
                if (printType == SellPrintTypeDViewModel.PrintTypes.Default)
                    reportFile = "Reports/SellFactor.mrt";
                else
                    reportFile = "Reports/SellFactorA5.mrt";
                var person = await floatService.GetPerson(Person.FloatItem.Id);
                var report = new StiReport();
                report.Load(reportFile);
                // Variables checked with Contains are set only when the template defines them; the
                // others are set on every template loaded in this branch.
                if (report.Dictionary.Variables.Contains("Marketer"))
                {
                    report.Dictionary.Variables["Marketer"].Value = MarketerGroup?.Marketer?.Name;
                }
                if (report.Dictionary.Variables.Contains("MarketerPhone"))
                {
                    report.Dictionary.Variables["MarketerPhone"].Value = MarketerGroup?.Marketer?.Phone;
                }
                report.Dictionary.Variables["Deposit"].Value = "";
                report.Dictionary.Variables["Date"].Value = DateTimeExtensions.ConvertMiladiToShamsi(Date);
                report.Dictionary.Variables["UId"].Value = UId.ToString();
                report.Dictionary.Variables["Person"].Value = Person.FloatItem.Name;
                report.Dictionary.Variables["Cost"].Value = Cost.ToString();
                report.Dictionary.Variables["Extra"].Value = Extra.ToString();
                report.Dictionary.Variables["FactorDiscount"].Value = DiscountAmount.ToString();
                // Tax prints the formatted TotalTax string, which covers tax only; avarez is added
                // per row in the items.
                report.Dictionary.Variables["Tax"].Value = TotalTax.ToString();
                report.Dictionary.Variables["FinalPrice"].Value =
                    FinalPrice.ToString();
                report.Dictionary.Variables["Address"].Value = person.Address;
                report.Dictionary.Variables["Phone"].Value = person.Phone;
                report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                report.Dictionary.Variables["FactorType"].Value = "فاکتور فروش";
                // FinalPrice spelled out in Farsi words, followed by a rial suffix.
                report.Dictionary.Variables["FinalPriceValue"].Value =
                    NumberToWordsLib.HumanReadableInteger.NumberToText(FinalPrice, Language.Farsi) + " ریال";
                report.Dictionary.Variables["Mobile"].Value = person.Mobile;
                report.Dictionary.Variables["PostalCode"].Value = person.PostalCode;
                report.Dictionary.Variables["FactorDesc"].Value = Desc;
                report.Dictionary.Variables["ExpireDate"].Value = factor.ExpireDate == null ? null : factor.ExpireDate.Value.ConvertMiladiToShamsi();
                if (report.Dictionary.Variables.Contains("TotalDiscountPercent"))
                {
                    // A ratio, not a percentage: a discount of 100,000 on a row total of 2,000,000
                    // prints 0.05, and a zero total prints 0.
                    report.Dictionary.Variables["TotalDiscountPercent"].Value = (factor.Articles.Sum(a => a.FinalPrice) == 0 ? 0 : factor.Discount / factor.Articles.Sum(a => a.FinalPrice)).ToString();
                }
                if (report.Dictionary.Variables.Contains("TotalQuantity"))
                {
                    report.Dictionary.Variables["TotalQuantity"].Value =
                        factor.Articles.Sum(x => x.Quantity).ConvertDecimalToString();
                }

                // TotalPrice here sums the unit Price values; TotalDiscount and TotalTax sum the
                // row discounts and the tax plus avarez.
                if (report.Dictionary.Variables.Contains("TotalPrice"))
                {
                    report.Dictionary.Variables["TotalPrice"].Value =
                        factor.Articles.Sum(x => x.Price).ConvertDecimalToString();
                    report.Dictionary.Variables["TotalDiscount"].Value =
                        factor.Articles.Sum(x => x.Discount).ConvertDecimalToString();
                    report.Dictionary.Variables["TotalTax"].Value =
                        factor.Articles.Sum(x => x.Tax + x.Avarez).ConvertDecimalToString();
                }

                // With EnableRemainingInInformalSellFactor on, the customer's balance is printed,
                // plus the balance without this invoice (balance minus FinalPrice) when that is
                // positive. For example, a balance of 5,000,000 and a FinalPrice of 1,200,000
                // print 3,800,000, while a balance of 1,000,000 prints only the first line.
                if ((ConstValues.Settings.FirstOrDefault(a => a.Key == "EnableRemainingInInformalSellFactor")?.BoolValue ?? false))
                {
                    var remains = await floatService.GetFloatRemains(new FloatRequest()
                    {
                        FloatItemIds = new List<int> { person.FloatItemId }
                    });

                    // An empty result gives 0, because LastOrDefault on an empty dictionary yields
                    // a default pair with a zero value.
                    var remain = remains?.LastOrDefault().Value ?? 0m;

                    var remainString = $"مانده حساب خریدار: {remain.ConvertDecimalToString()}";
                    report.Dictionary.Variables["CustomerRemain"].Value = remainString;

                    var pureRemainString = $"مانده حساب بدون این فاکتور: {(remain - FinalPrice).ConvertDecimalToString()}";
                    if ((remain - FinalPrice) > 0m)
                    {
                        report.Dictionary.Variables["CustomerPureRemain"].Value = pureRemainString;
                    }
                }

                // The logo and two custom messages are filled only for templates that define
                // FirstCustomMessage. The logo also needs an existing file at LogoImageLocation
                // and a StiImage component named Image1.
                if (report.Dictionary.Variables.Contains("FirstCustomMessage"))
                {
                    string logoFileLocation = ConstValues.Settings
               .FirstOrDefault(a => a.Key == "LogoImageLocation")
               ?.StringValue;
                    if (!string.IsNullOrEmpty(logoFileLocation) && File.Exists(logoFileLocation))
                    {
                        byte[] imgBytes = File.ReadAllBytes(logoFileLocation);
                        if (report.GetComponentByName("Image1") is StiImage reportLogo)
                        {
                            reportLogo.ImageBytes = imgBytes;
                        }
                    }

                    report.Dictionary.Variables["FirstCustomMessage"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "FirstCustomMessage")?.StringValue ?? string.Empty;
                    report.Dictionary.Variables["SecondCustomMessage"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "SecondCustomMessage")?.StringValue ?? string.Empty;
                }

                // Rows come from Articles rather than the factor, using the DTO's unit price and
                // quantity. FinalDiscount is the row discount as a fraction of its TotalPrice, or
                // 0 when that total is 0.
                report.RegBusinessObject("Items",
                    Articles.Select(a => new
                    {
                        Name = a.SellFactorArticle.Product.Name,
                        Price = a.UnitPrice,
                        Quantity = a.UnitQuantity,
                        Discount = a.SellFactorArticle.Discount,
                        FinalPrice = a.SellFactorArticle.FinalPrice,
                        Id = a.SellFactorArticle.Product.UId,
                        Tax = a.SellFactorArticle.Tax + a.SellFactorArticle.Avarez,
                        FinalDiscount = a.SellFactorArticle.TotalPrice == 0 ? 0 : a.SellFactorArticle.Discount / a.SellFactorArticle.TotalPrice
                    }));
                report.RenderWithWpf(true);
                report.ShowWithWpf();
            }
            else
            {
                string reportFile;
                // Spec print: each product characteristic value that parses as an integer is
                // multiplied by the quantity of the first invoice row with that product, and the
                // results are summed; values that do not parse are skipped. For example, values 5
                // and 2 on rows of 10 and 4 give 58. With no characteristics at all, a warning is
                // shown and nothing is printed.
                if (printType == SellPrintTypeDViewModel.PrintTypes.Specs)
                {
                    var productSpecs = new Dictionary<int, decimal>();
                    var productChars = await productService.GetProductChars(factor.Articles.Select(a => a.ProductId).ToList());
                    if (productChars.Any() == false)
                    {
                        dialogService.ShowMessageDialog("هشدار", "هیچ کالای دارای شاخصه ای در فاکتور یافت نشد");
                        return;
                    }

                    var sumSpec = 0m;

                    foreach (var spec in productChars)
                    {
                        var article = factor.Articles.First(a => a.ProductId == spec.ProductId);
                        if (int.TryParse(spec.Value, out var res))
                        {
                            sumSpec += article.Quantity * res;
                            productSpecs.Add(article.ProductId, res * article.Quantity);
                        }
                    }

                    string totalQuantityValue = factor.Articles.Sum(a => a.Quantity).ConvertDecimalToString();

                    // The total carries the name of the first characteristic returned, whichever
                    // products the other characteristics belong to.
                    string totalCharsValue = $"{sumSpec} {productChars.First().Char.Name}";

                    reportFile = "Reports/SellFactorSpec.mrt";
                    var person = await floatService.GetPerson(Person.FloatItem.Id);
                    var report = new StiReport();
                    report.Load(reportFile);
                    if (report.Dictionary.Variables.Contains("Marketer"))
                    {
                        report.Dictionary.Variables["Marketer"].Value = MarketerGroup?.Marketer?.Name;
                    }
                    if (report.Dictionary.Variables.Contains("MarketerPhone"))
                    {
                        report.Dictionary.Variables["MarketerPhone"].Value = MarketerGroup?.Marketer?.Phone;
                    }
                    report.Dictionary.Variables["Deposit"].Value = "";
                    report.Dictionary.Variables["Date"].Value = DateTimeExtensions.ConvertMiladiToShamsi(Date);
                    report.Dictionary.Variables["UId"].Value = UId.ToString();
                    report.Dictionary.Variables["Person"].Value = Person.FloatItem.Name;
                    report.Dictionary.Variables["Cost"].Value = Cost.ToString();
                    report.Dictionary.Variables["Extra"].Value = Extra.ToString();
                    report.Dictionary.Variables["FactorDiscount"].Value = DiscountAmount.ToString();
                    report.Dictionary.Variables["Tax"].Value = TotalTax.ToString();
                    report.Dictionary.Variables["FinalPrice"].Value =
                        FinalPrice.ToString();
                    report.Dictionary.Variables["Address"].Value = person.Address;
                    report.Dictionary.Variables["Phone"].Value = person.Phone;
                    report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                    report.Dictionary.Variables["FactorType"].Value = "فاکتور فروش";
                    report.Dictionary.Variables["FinalPriceValue"].Value =
                        NumberToWordsLib.HumanReadableInteger.NumberToText(FinalPrice, Language.Farsi) + " ریال";
                    report.Dictionary.Variables["Mobile"].Value = person.Mobile;
                    report.Dictionary.Variables["PostalCode"].Value = person.PostalCode;
                    report.Dictionary.Variables["FactorDesc"].Value = Desc;
                    // The spec and quantity totals fill the template's summary variables.
                    // Character on each row shows that product's computed value and its
                    // characteristic name, or only the name when the value did not parse.
                    report.Dictionary.Variables["SumSpecValue"].Value = totalCharsValue;
                    report.Dictionary.Variables["SumQuantityValue"].Value = totalQuantityValue;
                    if (report.Dictionary.Variables.Contains("TotalDiscountPercent"))
                    {
                        report.Dictionary.Variables["TotalDiscountPercent"].Value = (factor.Articles.Sum(a => a.FinalPrice) == 0 ? 0 : factor.Discount / factor.Articles.Sum(a => a.FinalPrice)).ToString();
                    }
                    if ((ConstValues.Settings.FirstOrDefault(a => a.Key == "EnableRemainingInInformalSellFactor")?.BoolValue ?? false))
                    {
                        var remains = await floatService.GetFloatRemains(new FloatRequest()
                        {
                            FloatItemIds = new List<int> { person.FloatItemId }
                        });
                        var remain = remains?.LastOrDefault().Value ?? 0m;

                        var remainString = $"مانده حساب خریدار: {remain.ConvertDecimalToString()}";
                        report.Dictionary.Variables["CustomerRemain"].Value = remainString;

                        var pureRemainString = $"مانده حساب بدون این فاکتور: {(remain - FinalPrice).ConvertDecimalToString()}";
                        if ((remain - FinalPrice) > 0m)
                        {
                            report.Dictionary.Variables["CustomerPureRemain"].Value = pureRemainString;
                        }
                    }
                    report.RegBusinessObject("Items",
                        Articles.Select(a => new
                        {
                            Name = a.SellFactorArticle.Product.Name,
                            Price = a.UnitPrice,
                            Quantity = a.UnitQuantity,
                            Discount = a.SellFactorArticle.Discount,
                            FinalPrice = a.SellFactorArticle.FinalPrice,
                            Id = a.SellFactorArticle.Product.UId,
                            Tax = a.SellFactorArticle.Tax + a.SellFactorArticle.Avarez,
                            FinalDiscount = a.SellFactorArticle.TotalPrice == 0 ? 0 : a.SellFactorArticle.Discount / a.SellFactorArticle.TotalPrice,
                            Character = $"{(productSpecs.ContainsKey(a.SellFactorArticle.ProductId) ? productSpecs[a.SellFactorArticle.ProductId].ToString() : string.Empty)} {productChars.FirstOrDefault(x => x.ProductId == a.SellFactorArticle.ProductId)?.Char?.Name}",
                        }));

                    report.RenderWithWpf();
                    report.ShowWithWpf();
                }
                else if (printType == SellPrintTypeDViewModel.PrintTypes.Formal)
                {
                    // Formal print uses FormalUId, and switches to the barcode template when any
                    // product has a barcode. The seller fields are left blank, and company details
                    // come from the Comp settings keys.
                    reportFile = "Reports/FormalSellFactor.mrt";
                    if (factor.Articles.Select(a => a.Product).Any(x => string.IsNullOrEmpty(x.Barcode) == false))
                    {
                        reportFile = "Reports/FormalSellFactorBarcode.mrt";
                    }
                    var person = await floatService.GetPerson(Person.FloatItem.Id);
                    var report = new StiReport();
                    report.Load(reportFile);
                    report.Dictionary.Variables["UId"].Value = factor.FormalUId.ToString();
                    report.Dictionary.Variables["Date"].Value = DateTimeExtensions.ConvertMiladiToShamsi(Date);
                    report.Dictionary.Variables["TitleFactor"].Value =
                        "فاکتور فروش رسمی";
                    report.Dictionary.Variables["SellerName"].Value =
                        ConstValues.CompanyName;
                    report.Dictionary.Variables["SellerEghtesadiCode"].Value = "";
                    report.Dictionary.Variables["SellerCodeMelli"].Value = "";
                    report.Dictionary.Variables["SellerTell"].Value = "";
                    report.Dictionary.Variables["SellerCodePosti"].Value = "";
                    report.Dictionary.Variables["SellerBazaryab"].Value = "";
                    report.Dictionary.Variables["SellerAddress"].Value = "";
                    report.Dictionary.Variables["PersonName"].Value =
                        Person.FloatItem.Name;
                    report.Dictionary.Variables["PersonEcoNumber"].Value = person.EcoCode;
                    report.Dictionary.Variables["PersonPostalCode"].Value =
                        person.PostalCode;
                    report.Dictionary.Variables["PersonEstate"].Value = person.Provience?.Name;
                    report.Dictionary.Variables["PersonCity"].Value = person.City?.Name;
                    report.Dictionary.Variables["PersonNationalCode"].Value = person.NationalCode;
                    report.Dictionary.Variables["PersonAddress"].Value = person.Address;
                    report.Dictionary.Variables["PersonTell"].Value = person.Phone;
                    report.Dictionary.Variables["TotalWords"].Value =
                        NumberToWordsLib.HumanReadableInteger.NumberToText(FinalPrice, Language.Farsi) + " ریال";
                    report.Dictionary.Variables["CompAddress"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompAddress")?.StringValue;
                    report.Dictionary.Variables["CompSabtNum"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompSabtNum")?.StringValue;
                    report.Dictionary.Variables["CompPostalCode"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompPostalCode")?.StringValue;
                    report.Dictionary.Variables["CompPhone"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompPhone")?.StringValue;
                    report.Dictionary.Variables["CompSabt"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompSabt")?.StringValue;
                    report.Dictionary.Variables["CompEcoNumber"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompEcoNumber")?.StringValue;
                    report.Dictionary.Variables["CompName"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompName")?.StringValue;
                    report.Dictionary.Variables["Desc"].Value = factor.Desc;

                    // Balance lines appear only when EnableRemainingInFormalSellFactor is on and
                    // the template has CustomerRemain; the calculation is the same as in the
                    // informal prints.
                    if ((ConstValues.Settings.FirstOrDefault(a => a.Key == "EnableRemainingInFormalSellFactor")?.BoolValue ?? false)
                        && report.Dictionary.Variables.Contains("CustomerRemain"))
                    {
                        var remains = await floatService.GetFloatRemains(new FloatRequest()
                        {
                            FloatItemIds = new List<int> { person.FloatItemId }
                        });

                        var remain = remains?.LastOrDefault().Value ?? 0m;

                        var remainString = $"مانده حساب خریدار: {remain.ConvertDecimalToString()}";
                        report.Dictionary.Variables["CustomerRemain"].Value = remainString;

                        var pureRemainString = $"مانده حساب بدون این فاکتور: {(remain - FinalPrice).ConvertDecimalToString()}";
                        if ((remain - FinalPrice) > 0m)
                        {
                            report.Dictionary.Variables["CustomerPureRemain"].Value = pureRemainString;
                        }
                    }

                    // Each InvoiceItem takes, in order: total minus discount, discount, final
                    // price, price, name, quantity text, tax plus avarez, total, barcode,
                    // description and unit name.
                    var invoiceItems = factor.Articles.Select(a => new SellOrderListViewModel.InvoiceItem(
                        a.TotalPrice - a.Discount,
                        a.Discount,
                        a.FinalPrice,
                        a.Price,
                        a.Product.Name,
                        a.Quantity.ConvertDecimalToString(),
                        a.Tax + a.Avarez,
                        a.TotalPrice,
                        a.Product.Barcode,
                        a.Desc,
                        a.Unit.Name)).ToList();

                    // Pads the item list with empty rows. Up to 11 items are padded to 11, so 5
                    // items get 6 blanks. Above 11 items, 18 minus the remainder of the count
                    // divided by 11 is added, so 15 items (remainder 4) get 14 blanks and 22 items
                    // (remainder 0) get 18.
                    var itemsNeedToAdd = 0;
                    if (invoiceItems.Count <= 11)
                    {
                        itemsNeedToAdd = 11 - invoiceItems.Count;
                    }
                    else
                    {
                        var mod = invoiceItems.Count % 11;
                        itemsNeedToAdd = 18 - mod;
                    }

                    for (int i = 0; i < itemsNeedToAdd; i++)
                    {
                        invoiceItems.Add(new(null, null, null, null, null, null, null, null, null, null, null));
                    }
                    report.RegBusinessObject("Items", invoiceItems);

                    report.RenderWithWpf();
                    report.ShowWithWpf();
                }
                else if (printType == SellPrintTypeDViewModel.PrintTypes.Barcode)
                {
                    // Barcode print shows box counts and each row's discount percent.
                    // DiscountExtra is the row's share of the invoice discount, and TotalPrice is
                    // the row FinalPrice minus that share, both from GetDiscountExtra.
                    reportFile = "Reports/SellFactorBarcode.mrt";
                    var person = await floatService.GetPerson(Person.FloatItem.Id);
                    var report = new StiReport();
                    report.Load(reportFile);
                    if (report.Dictionary.Variables.Contains("Marketer"))
                    {
                        report.Dictionary.Variables["Marketer"].Value = MarketerGroup?.Marketer?.Name;
                    }
                    if (report.Dictionary.Variables.Contains("MarketerPhone"))
                    {
                        report.Dictionary.Variables["MarketerPhone"].Value = MarketerGroup?.Marketer?.Phone;
                    }
                    report.Dictionary.Variables["Date"].Value = DateTimeExtensions.ConvertMiladiToShamsi(Date);
                    report.Dictionary.Variables["UId"].Value = UId.ToString();
                    report.Dictionary.Variables["Person"].Value = Person.FloatItem.Name;
                    report.Dictionary.Variables["FinalPrice"].Value =
                        FinalPrice.ToString();
                    report.Dictionary.Variables["Address"].Value = person.Address;
                    report.Dictionary.Variables["Phone"].Value = person.Phone;
                    report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                    report.Dictionary.Variables["FactorType"].Value = "فاکتور فروش";
                    report.Dictionary.Variables["FinalPriceValue"].Value =
                        NumberToWordsLib.HumanReadableInteger.NumberToText(FinalPrice, Language.Farsi) + " ریال";
                    report.Dictionary.Variables["Mobile"].Value = person.Mobile;
                    report.Dictionary.Variables["PostalCode"].Value = person.PostalCode;
                    report.Dictionary.Variables["FactorDesc"].Value = Desc;
                    report.Dictionary.Variables["ExpireDate"].Value = factor.ExpireDate == null ? null : factor.ExpireDate.Value.ConvertMiladiToShamsi();
                    report.RegBusinessObject("Items",
                        Articles.Select(a => new
                        {
                            Name = a.SellFactorArticle.Product.Name,
                            Quantity = a.UnitQuantity,
                            Id = a.SellFactorArticle.Product.UId,
                            BoxQuantity = GetBox(a.SellFactorArticle.Product, a.SellFactorArticle.Quantity),
                            InBoxCount = a.SellFactorArticle.Product.InBoxCount,
                            Discount = GetDiscountPercent(a.SellFactorArticle.TotalPrice, a.SellFactorArticle.Discount),
                            DiscountExtra = GetDiscountExtra(factor.Discount, a.SellFactorArticle.TotalPrice, factor.Articles.Sum(c => c.TotalPrice)),
                            TotalPrice = a.SellFactorArticle.FinalPrice
                            - GetDiscountExtra(factor.Discount, a.SellFactorArticle.TotalPrice, factor.Articles.Sum(d => d.TotalPrice))
                        }));
                    report.RenderWithWpf();
                    report.ShowWithWpf();
                }
                else if (printType == SellPrintTypeDViewModel.PrintTypes.Box)
                {
                    reportFile = "Reports/SellFactorBox.mrt";
                    // Box print reads the customer's balance up to the invoice date within its
                    // float group, and prints the first value, or 0 when there is none.
                    var remain = await floatService.GetFloatRemains(new FloatRequest()
                    {
                        FloatGroupId = factor.FloatGroupId,
                        FloatItemIds = new List<int>() { factor.CustomerId },
                        UntilDate = factor.Date
                    });
                    var person = await floatService.GetPerson(factor.CustomerId);
                    var report = new StiReport();
                    report.Load(reportFile);
                    if (report.Dictionary.Variables.Contains("Marketer"))
                    {
                        report.Dictionary.Variables["Marketer"].Value = MarketerGroup?.Marketer?.Name;
                    }
                    if (report.Dictionary.Variables.Contains("MarketerPhone"))
                    {
                        report.Dictionary.Variables["MarketerPhone"].Value = MarketerGroup?.Marketer?.Phone;
                    }
                    // Sums, over rows with a customer discount, TotalPrice times that percent; for
                    // example, 1,000,000 at 5 percent adds 50,000. DiscountExtra then prints the
                    // row discounts plus the invoice discount minus this sum.
                    var totalDiscount = 0m;
                    foreach (var item in factor.Articles.Where(a => a.CustomerDiscountPercent > 0m))
                    {
                        var currentDiscount = item.TotalPrice * (item.CustomerDiscountPercent / 100m);
                        totalDiscount += currentDiscount;
                    }

                    report.Dictionary.Variables["Date"].Value = DateTimeExtensions.ConvertMiladiToShamsi(Date);
                    report.Dictionary.Variables["UId"].Value = UId.ToString();
                    report.Dictionary.Variables["Person"].Value = factor.Customer.Name;
                    report.Dictionary.Variables["FinalPrice"].Value = FinalPrice.ToString();
                    report.Dictionary.Variables["Address"].Value = person.Address;
                    report.Dictionary.Variables["Phone"].Value = person.Phone;
                    report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                    report.Dictionary.Variables["FactorType"].Value = "فاکتور فروش";
                    report.Dictionary.Variables["FinalPriceValue"].Value =
                        NumberToWordsLib.HumanReadableInteger.NumberToText(FinalPrice, Language.Farsi) + " ریال";
                    report.Dictionary.Variables["Mobile"].Value = person.Mobile;
                    report.Dictionary.Variables["PostalCode"].Value = person.PostalCode;
                    report.Dictionary.Variables["FactorDesc"].Value = factor.Desc;
                    report.Dictionary.Variables["ExpireDate"].Value = factor.ExpireDate == null ? null : factor.ExpireDate.Value.ConvertMiladiToShamsi();
                    report.Dictionary.Variables["TotalPrice"].Value = factor.Articles.Sum(a => a.TotalPrice).ToString();
                    report.Dictionary.Variables["DiscountMain"].Value = totalDiscount.ToString();
                    report.Dictionary.Variables["DiscountExtra"].Value = (factor.Articles.Sum(a => a.Discount) + factor.Discount - totalDiscount).ToString();
                    report.Dictionary.Variables["CustomerRemain"].Value = remain.Any() ? remain.First().Value.ToString() : "0";
                    report.Dictionary.Variables["PersonUId"].Value = person.UId.ToString();

                    // User and the signatures are optional template variables; the signatures come
                    // from the DocFirstSignature, DocSecondSignature and DocThirdSignature
                    // settings.
                    if (report.Dictionary.Variables.Contains("User"))
                        report.Dictionary.Variables["User"].Value = ConstValues.User.Name;

                    if (report.Dictionary.Variables.Contains("FirstSignature"))
                    {
                        report.Dictionary.Variables["FirstSignature"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "DocFirstSignature")?.StringValue;
                        report.Dictionary.Variables["SecondSignature"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "DocSecondSignature")?.StringValue;
                        report.Dictionary.Variables["ThirdSignature"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "DocThirdSignature")?.StringValue;
                    }

                    if (report.Dictionary.Variables.Contains("FirstCustomMessage"))
                    {
                        string logoFileLocation = ConstValues.Settings
                   .FirstOrDefault(a => a.Key == "LogoImageLocation")
                   ?.StringValue;
                        if (!string.IsNullOrEmpty(logoFileLocation) && File.Exists(logoFileLocation))
                        {
                            byte[] imgBytes = File.ReadAllBytes(logoFileLocation);
                            if (report.GetComponentByName("Image1") is StiImage reportLogo)
                            {
                                reportLogo.ImageBytes = imgBytes;
                            }
                        }

                        report.Dictionary.Variables["FirstCustomMessage"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "FirstCustomMessage")?.StringValue ?? string.Empty;
                        report.Dictionary.Variables["SecondCustomMessage"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "SecondCustomMessage")?.StringValue ?? string.Empty;
                    }

                    // DiscExtra is the row's total discount percent minus its customer percent, so
                    // 8 percent overall with 5 percent for the customer gives 3. Barcode falls
                    // back to the product UId when Identifier is empty.
                    report.RegBusinessObject("Items",
                        Articles.Select(a => new
                        {
                            Name = a.SellFactorArticle.Product.Name,
                            Quantity = a.SellFactorArticle.Quantity,
                            Id = a.SellFactorArticle.Product.UId,
                            BoxQuantity = GetBox(a.SellFactorArticle.Product, a.SellFactorArticle.Quantity),
                            InBoxCount = a.SellFactorArticle.Product.InBoxCount,
                            Discount = $"{a.SellFactorArticle.CustomerDiscountPercent.StupidFormat()} % ",
                            DiscExtra = $"{(GetDiscountPercent(a.SellFactorArticle.TotalPrice, a.SellFactorArticle.Discount) - a.SellFactorArticle.CustomerDiscountPercent).StupidFormat()} % ",
                            TotalPrice = a.SellFactorArticle.FinalPrice - GetDiscountExtra(factor.Discount, a.SellFactorArticle.TotalPrice, factor.Articles.Sum(d => d.TotalPrice)),
                            UnitPrice = a.SellFactorArticle.Price,
                            Barcode = !string.IsNullOrEmpty(a.SellFactorArticle.Product.Identifier) ? a.SellFactorArticle.Product.Identifier : a.SellFactorArticle.Product.UId.ToString()
                        }));
                    report.RenderWithWpf();
                    report.ShowWithWpf();
                }
            }
        }

        /// <summary>
        /// Spreads the invoice discount across rows in proportion to row TotalPrice. Example: a
        /// discount of 100,000 over a total of 2,000,000 gives a row of 500,000 a share of 25,000.
        /// A total of zero gives 0.
        /// </summary>
        private decimal GetDiscountExtra(decimal discount, decimal totalPrice, decimal total)
        {
            var portion = total == 0 ? 0 : discount / total;
            return totalPrice * portion;
        }

        /// <summary>
        /// Row discount as a percent of TotalPrice. A TotalPrice of zero gives 0.
        /// </summary>
        private decimal GetDiscountPercent(decimal totalPrice, decimal discount)
        {
            return totalPrice == 0 ? 0 : (discount / totalPrice) * 100m;
        }
        /// <summary>
        /// Quantity in boxes, formatted with StupidFormat: 24 units with 12 per box give 2. A zero
        /// InBoxCount returns "0" instead of dividing.
        /// </summary>
        private string GetBox(TrProducts product, decimal quantity)
        {
            if (product.InBoxCount != 0)
            {
                return (quantity / (decimal)product.InBoxCount).StupidFormat();
            }

            return "0";
        }
        /// <summary>
        /// Builds a multi-line label: the product name, then one line of characteristic name and
        /// value for each entry in ProductChars.
        /// </summary>
        private string GetBarcode(TrProducts product)
        {
            var builder = new System.Text.StringBuilder();
            builder.AppendLine(product.Name);
            foreach (var spec in product.ProductChars)
            {
                builder.AppendLine($"{spec.Char.Name} : {spec.Value}");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Turns sales rows into purchase rows for DesWarehouse, priced at average cost, or 0 when
        /// the product has none. For example, an average of 120,000.5 and a quantity of 3 give a
        /// Price of 120,000.5 and a TotalPrice and FinalPrice of 360,001.5. DesWarehouse must be
        /// set, which Submit checks first.
        /// </summary>
        private List<TrBuyFactorArticles> ConvertSellArticlesToBuyArticles(IEnumerable<TrSellFactorArticles> sellArticles, Dictionary<int, double> avgPrices)
        {
            return sellArticles.Select(a => new TrBuyFactorArticles()
            {
                Desc = $"بابت خرید داخلی {a.Quantity} {a.Unit.Name} {a.Product.Name} از انبار {a.Warehouse.Name}",
                ProductId = a.ProductId,
                Quantity = a.Quantity,
                FinalPrice = (avgPrices.ContainsKey(a.ProductId) ? Convert.ToDecimal(avgPrices[a.ProductId]) : 0m) * a.Quantity,
                Product = a.Product,
                WarehouseId = DesWarehouse.Id,
                UserUnitId = a.UserUnitId,
                UnitId = a.UnitId,
                Price = (avgPrices.ContainsKey(a.ProductId) ? Convert.ToDecimal(avgPrices[a.ProductId]) : 0m),
                Row = a.Row,
                TotalPrice = (avgPrices.ContainsKey(a.ProductId) ? Convert.ToDecimal(avgPrices[a.ProductId]) : 0m) * a.Quantity,
            }).ToList();
        }

        /// <summary>
        /// Returning false makes Prism create a new view and view model for each navigation instead
        /// of reusing this one, so each invoice tab keeps its own state.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Its body runs once per instance, guarded by isLoaded. Lookups and float data load before
        /// Account is set, because the Account setter reads them; then the navigation parameters
        /// choose the mode. The method is async void, so commands can fire while it is still
        /// loading, and AddArticle waits for isLoaded.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (isLoaded == false)
            {
                if (ConstValues.Settings?.FirstOrDefault(a => a.Key == "DisableSellFactorDate")?.BoolValue ?? false)
                {
                    IsDateEnabled = false;
                }

                // Both numbers come from the service; Submit later compares UId with the same
                // service call.
                UId = sellService.GetLatestSellFactorUId();
                FormalUId = sellService.GetLatestFormalFactorUId();

                var units = await productService.GetUnits();
                var priceTypes = await productService.GetPriceTypes();
                var warehouses = await warehouseService.GetWarehouses();
                var accounts = await accountService.GetRawAccountsWithParent(true);
                // The default posting account is the one selected for SellDiscount. Its display
                // name is looked up among the leaf accounts, and is null when it is not one of
                // them.
                var account = accountService.GetSelectedAccount(SelectedAccountTypes.SellDiscount);

                floatItemGroupDtos = (await accountService.GetFloatItemGroupDtos()).Result;
                floatGroupAccounts = (await accountService.GetFloatGroupAccounts()).Result;

                // persons is filled from floatService directly, separately from the float item and
                // group pairs loaded above.
                persons = floatService.GetFloatItems(FloatTypes.Person);

                Units.AddRange(units.Payload);
                PriceTypes.AddRange(priceTypes.Payload);
                marketerGroups.AddRange(await sellService.GetAllMarketerGroups());
                allMarketerGroups.AddRange(await sellService.GetMarketerGroups());
                Warehouses.AddRange(warehouses.Payload);
                Accounts.AddRange(accounts.Result.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));

                // Setting Account here fills Persons, Projects and CostCenters for the default
                // account, which the pre-order and customerId lookups below depend on.
                Account = new AccountDto()
                {
                    Account = account.Payload,
                    NameWithParent = Accounts.FirstOrDefault(a => a.Account.Id == account.Payload.Id)?.NameWithParent
                };
                Title = "فاکتور فروش";

                // IsFormal defaults from the IsFormalAsDefault setting; a pre-order or an edited
                // invoice overrides it.
                IsFormal = ConstValues.Settings?.FirstOrDefault(a => a.Key == "IsFormalAsDefault")?.BoolValue ?? false;
                // Pre-order mode: adding rows is turned off, and the header fields and rows are
                // copied, the rows in Row order and all in the pre-order's warehouse. The person
                // is looked up in Persons and stays null when not found.
                if (navigationContext.Parameters.ContainsKey("preOrder"))
                {
                    IsFromPreOrder = true;
                    AllowNewArticle = false;
                    PreOrder = navigationContext.Parameters.GetValue<TrPreOrders>("preOrder");
                    Desc = PreOrder.Desc;
                    Extra = PreOrder.Extra;
                    Cost = PreOrder.Cost;
                    IsFormal = preOrder.IsFormal;
                    var preOrderArticles = navigationContext.Parameters.GetValue<IEnumerable<TrPreOrderArticles>>("preOrderArticles");
                    Articles.AddRange(preOrderArticles.OrderBy(a => a.Row).Select(a => new SellArticleDto
                    {
                        SellFactorArticle = new TrSellFactorArticles()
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
                            Warehouse = PreOrder.Warehouse,
                            WarehouseId = PreOrder.WarehouseId,
                            UserUnit = a.UserUnit,
                            ShowPackage = a.ShowPackage
                        }
                    }));
                    Date = PreOrder.Date;
                    // DiscountAmount is set after the rows, so the percent is computed against
                    // them.
                    DiscountAmount = PreOrder.Discount;
                    Person = Persons.FirstOrDefault(a => a.FloatItem.Id == PreOrder.PersonFloatId);
                }

                // Edit mode: the invoice is fetched by id when sellFactorId is given, and
                // otherwise taken as passed. The form is then filled from it, and IsEdit is set.
                if (navigationContext.Parameters.ContainsKey("factor") ||
                    navigationContext.Parameters.ContainsKey("sellFactorId"))
                {
                    if (navigationContext.Parameters.ContainsKey("sellFactorId"))
                    {
                        var factorId = navigationContext.Parameters.GetValue<int>("sellFactorId");
                        editedFactor = (await sellService.GetSellFactor(factorId)).SellFactor;
                    }
                    else
                    {
                        editedFactor = navigationContext.Parameters.GetValue<TrSellFactors>("factor");
                    }

                    UId = editedFactor.UId;
                    FormalUId = editedFactor.FormalUId;
                    Serial = editedFactor.Serial;
                    Date = editedFactor.Date;
                    IsFormal = editedFactor.IsFormal;
                    if (editedFactor.ExpireDate.HasValue)
                    {
                        Expirable = true;
                        ExpireDate = DateTimeExtensions.ConvertMiladiToShamsi(editedFactor.ExpireDate.GetValueOrDefault());
                    }
                    // Rows are wrapped in Row order and are the same entity objects that Edit
                    // later writes back.
                    Articles.AddRange(editedFactor.Articles.OrderBy(a => a.Row).Select(a => new SellArticleDto
                    {
                        SellFactorArticle = a
                    }));
                    IsEdit = true;
                    Title = $"ویرایش فاکتور {editedFactor.UId}";

                    // IsCash matters only for formal invoices; a missing value loads as false.
                    IsCash = editedFactor.IsFormal ? (editedFactor.IsCash ?? false) : false;

                    Cost = editedFactor.Cost;
                    Extra = editedFactor.Extra;
                    Desc = editedFactor.Desc;
                    DiscountAmount = editedFactor.Discount;
                    if (editedFactor.SellFactorMarketer != null)
                    {
                        MarketerGroup = MarketerGroups.FirstOrDefault(a => a.MarketerGroup.Id == editedFactor.SellFactorMarketer?.MarketerGroupId && a.Marketer.Id == editedFactor.SellFactorMarketer.MarketerId);
                    }
                    // The posting account is recovered from the invoice's accounting document: the
                    // child line that carries a float article for the customer gives the account
                    // id, which is matched against the leaf accounts. Setting Account refills
                    // Persons, and then the person is matched by item id and the invoice's float
                    // group. If either lookup fails, Account and Person keep their earlier values.
                    var factorDoc = accountService.GetDocFromReference(DocReferenceTypes.SellFactors, editedFactor.Id);
                    if (factorDoc != null)
                    {
                        var acc = Accounts.FirstOrDefault(a => a.Account.Id ==
                                                               factorDoc.Children
                                                                   .FirstOrDefault(x => x.FloatDocArticles != null && x.FloatDocArticles.Any(z => z.FloatItemId == editedFactor.CustomerId))?.AccountId);
                        if (acc != null)
                        {

                            Account = acc;
                            var person = persons.FirstOrDefault(a => a.Id == editedFactor.CustomerId);
                            Person = floatItemGroupDtos.FirstOrDefault(a =>
                                a.FloatItem.Id == person?.Id && a.FloatGroup.Id == editedFactor.FloatGroupId);

                        }
                    }

                    // A formal invoice with tax-system records is checked before editing. The
                    // first record with status Success is used: if there is none, if it has no
                    // StatusDate, or if it failed with error text, the tab closes with a warning.
                    // An accepted record keeps the tab open but sets IsEditable and
                    // HavePersonFloat to false; a failed record with no error text stays editable.
                    if (editedFactor.IsFormal)
                    {
                        var taxFactors = await sellService.GetSellTaxFactors(editedFactor.Id);
                        if (taxFactors != null && taxFactors.Any())
                        {
                            var taxFactor = taxFactors.FirstOrDefault(a => a.TaxFactorStatus == TaxFactorStatuses.Success);
                            if (taxFactor == null)
                            {
                                // These early returns skip setting isLoaded.
                                dialogService.ShowMessageDialog("هشدار", "صورتحساب مودیان یافت نشد. لطفا با پشتیبانی تماس بگیرید");
                                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("SellOrderView");
                                return;
                            }

                            if (taxFactor.StatusDate == null)
                            {
                                dialogService.ShowMessageDialog("هشدار", "این فاکتور به سامانه مودیان ارسال شده است اما آخرین وضعیت آن دریافت نشده است. لطفا ابتدا وضعیت ارسال به سامانه مودیان را مشخص کنید");
                                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("SellOrderView");
                                return;
                            }

                            if (taxFactor.IsSuccess == false)
                            {
                                if (string.IsNullOrEmpty(taxFactor.Errors) == false)
                                {
                                    dialogService.ShowMessageDialog("هشدار", "با توجه به عدم موفقیت ثبت فاکتور در سامانه مودیان، ابتدا فاکتور را از لیست مودیان حذف نموده و سپس اقدام به ویرایش نمائید");
                                    eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("SellOrderView");
                                    return;
                                }
                            }
                            else
                            {
                                dialogService.ShowMessageDialog("هشدار", "این فاکتور قبلا با موفقیت به سامانه مودیان ارسال شده است. لذا محدودیت های سامانه مودیان برای اصلاح فاکتور اعمال می گردد");
                                HavePersonFloat = false;
                                IsEditable = false;
                            }
                        }
                    }
                }

                // customerId preselects a person from Persons, overriding any person set above.
                if (navigationContext.Parameters.ContainsKey("customerId"))
                {
                    Person = Persons.FirstOrDefault(a =>
                        a.FloatItem.Id == navigationContext.Parameters.GetValue<int>("customerId"));
                }

                // Marks loading as complete; only from now on can AddArticle open the row dialog.
                isLoaded = true;
            }
        }
    }
}
