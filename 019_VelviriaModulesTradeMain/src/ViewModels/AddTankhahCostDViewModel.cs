/*
 * Backs a Prism dialog with two workflows. Submit records a single Tankhah cost as an accounting
 * document with two articles. AddBuyRow builds buy-factor rows one at a time, and SubmitBuy saves
 * those rows as a buy factor plus an accounting document, and a payment document when the factor
 * is paid. The price fields form a chain of setters: Unit sets ChangeRate, which calls
 * SetUnitPrice, which sets UnitPrice, which sets TotalPrice, which calls setFinalPrice, while
 * SetDiscounts keeps the discount percent and amount in step. OnDialogOpened must run first,
 * because it fills the lists, the unit table, the warehouse and the buy account that the other
 * methods read, alongside the shared user, SaleMali and Settings values in ConstValues.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Repositories.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using EFCore.BulkExtensions;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velviria.Modules.Trade.Main.ViewModels
{


    internal class AddTankhahCostDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// The injected services do all persistence and lookups; the view model itself only
        /// validates input and builds the entities it hands to them.
        /// </summary>
        private readonly ISharedAccountService accountService;
        private readonly IDialogService dialogService;
        private readonly Velviria.Modules.Trade.Data.Service.Contracts.IProductService productService;
        private readonly Velviria.Modules.Trade.Data.Service.Contracts.IBuyService buyService;
        private readonly ISharedAccountRepository accountRepository;
        /// <summary>
        /// Starts true. Submit and SubmitBuy use it to choose between the user's
        /// TankhahCashAccountId and TankhahCardAccountId, and GetCostType labels documents by the
        /// same two settings.
        /// </summary>
        private bool isCash = true;
        /// <summary>
        /// Defaults to today's Persian date in yyyy/MM/dd form. Submit parses it back with
        /// PersianDateTime.Parse, and a string that fails to parse stops the submit with a warning.
        /// </summary>
        private string date = PersianDateTime.Now.ToString("yyyy/MM/dd");
        /// <summary>
        /// Filled in OnDialogOpened with person float items whose float group is linked to the
        /// selected buy account; the chosen entry becomes the supplier in SubmitBuy.
        /// </summary>
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        /// <summary>
        /// Rows of the buy factor being composed. AddBuyRow appends to it, RemoveBuyArticle removes
        /// from it, and SubmitBuy copies each row's BuyFactorArticle into the saved factor.
        /// </summary>
        public ObservableCollection<BuyArticleDto> BuyArticles { get; set; } = new ObservableCollection<BuyArticleDto>();
        /// <summary>
        /// Units offered for the selected product only; the Product setter rebuilds it from the
        /// full unit table each time the product changes.
        /// </summary>
        public ObservableCollection<TrUnits> Units { get; set; } = new ObservableCollection<TrUnits>();
        /// <summary>
        /// Full unit table, loaded once in OnDialogOpened. GetProductUnits walks it by ParentUnitId
        /// to find a product's unit tree.
        /// </summary>
        List<TrUnits> units = new List<TrUnits>();
        /// <summary>
        /// While true, the Unit setter derives ChangeRate and SetUnitPrice rescales the price. When
        /// false, a new unit is stored without either step.
        /// </summary>
        private bool enableChangeRate = true;
        /// <summary>
        /// Choices for Submit. The chosen item's AccountId becomes the Ba article of the cost
        /// document.
        /// </summary>
        public ObservableCollection<AccTankhah> TankhahItems { get; set; } = new ObservableCollection<AccTankhah>();
        /// <summary>
        /// Typed as object because OnDialogOpened fills it with anonymous rows (Row, AccountName,
        /// Amount, Desc, Type) that describe today's documents on the user's Tankhah accounts.
        /// </summary>
        public ObservableCollection<object> Costs { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<ProductDto> Products { get; set; } = new ObservableCollection<ProductDto>();
        /// <summary>
        /// Buy factors for the filter date, replaced as a whole by RefreshBuyFactors.
        /// </summary>
        public ObservableCollection<BuyFactorDto> BuyFactors { get; set; } = new ObservableCollection<BuyFactorDto>();

        /// <summary>
        /// Selected row in BuyFactors, which RemoveBuyFactor deletes after confirmation.
        /// </summary>
        public BuyFactorDto BuyFactor
        {
            get { return buyFactor; }
            set { SetProperty(ref buyFactor, value); }
        }

        /// <summary>
        /// Single day used as Date, FromDate and UntilDate by RefreshBuyFactors; defaults to today
        /// in Persian yyyy/MM/dd form.
        /// </summary>
        private string buyFactorsFilterDate = PersianDateTime.Now.ToString("yyyy/MM/dd");

        public string BuyFactorsFilterDate
        {
            get { return buyFactorsFilterDate; }
            set
            {
                SetProperty(ref buyFactorsFilterDate, value);
            }
        }
        /// <summary>
        /// Parsed by SubmitBuy into the factor's Date; the accounting documents themselves are
        /// dated DateTime.Now.
        /// </summary>
        private string buyFactorDate = PersianDateTime.Now.ToString("yyyy/MM/dd");

        public string BuyFactorDate
        {
            get { return buyFactorDate; }
            set
            {
                SetProperty(ref buyFactorDate, value);
            }
        }

        /// <summary>
        /// Changing it re-runs setFinalPrice, so the Tax and Avarez rates are added to or dropped
        /// from FinalPrice at once.
        /// </summary>
        public bool HasTax
        {
            get { return hasTax; }
            set
            {
                SetProperty(ref hasTax, value);
                setFinalPrice();
            }
        }

        /// <summary>
        /// Editing the percent recomputes DiscountAmount from TotalPrice through
        /// SetDiscounts(false).
        /// </summary>
        public decimal DiscountPercent
        {
            get { return discountPercent; }
            set
            {
                SetProperty(ref discountPercent, value);
                SetDiscounts(false);
            }
        }

        /// <summary>
        /// Editing the amount recomputes DiscountPercent through SetDiscounts(true).
        /// </summary>
        public decimal DiscountAmount
        {
            get { return discountAmount; }
            set
            {
                SetProperty(ref discountAmount, value);
                SetDiscounts(true);
            }
        }
        /// <summary>
        /// Re-entrancy guard for SetDiscounts. Setting the opposite discount property calls back
        /// into SetDiscounts, and this flag makes that inner call do nothing, so the two setters
        /// cannot recurse into each other.
        /// </summary>
        bool locker;
        decimal discountPercent, discountAmount;

        /// <summary>
        /// Keeps DiscountPercent and DiscountAmount consistent with TotalPrice, then refreshes
        /// FinalPrice. Example: TotalPrice 2000 with an amount of 300 gives a percent of 15; a
        /// percent of 10 gives an amount of 200. When TotalPrice is 0 the derived side is 0, which
        /// avoids a division by zero. UnitPrice and Quantity call it with false, so a percent the
        /// user entered is kept and the amount follows the new total.
        /// </summary>
        private void SetDiscounts(bool fromAmount)
        {
            if (!locker)
            {

                locker = true;
                if (fromAmount)
                {
                    // Percent is amount over total times 100, for example 300 / 2000 * 100 = 15.
                    DiscountPercent = TotalPrice == 0 ? 0 : DiscountAmount / TotalPrice * 100;
                }

                else
                {
                    // Amount is total times percent over 100, for example 2000 * (10 / 100) = 200.
                    DiscountAmount = TotalPrice == 0 ? 0 : TotalPrice * (DiscountPercent / 100);
                }
                // Called once after both discount fields are set; the inner setter calls returned
                // early because locker was set.
                setFinalPrice();
                // Cleared so that the next user edit of either discount field propagates again.
                locker = false;
            }
        }

        bool hasTax;
        BuyFactorDto buyFactor;
        ProductDto product;
        FloatItemGroupDto person;
        string totalPriceValue;
        TrUnits unit;
        /// <summary>
        /// Copied from the selected unit's DecimalDigits by the Unit setter.
        /// </summary>
        int decimalDigits;
        decimal changeRate;
        decimal unitPrice;
        decimal totalPrice;
        decimal quantity;
        decimal finalPrice;
        /// <summary>
        /// Set by SetUnitPrice to 0 when UnitPrice is a whole number and to 1 otherwise.
        /// </summary>
        decimal priceDecimalDigits;

        /// <summary>
        /// Row selected in the BuyArticles grid, which RemoveBuyArticle removes.
        /// </summary>
        public BuyArticleDto BuyArticle
        {
            get
            { return buyArticle; }
            set
            {
                SetProperty(ref buyArticle, value);
            }
        }

        /// <summary>
        /// GetCheckoutType checks this before IsCash, so a card selection wins even while IsCash is
        /// still true.
        /// </summary>
        public bool IsCard
        {
            get { return isCard; }
            set { SetProperty(ref isCard, value); }
        }

        /// <summary>
        /// When true, SubmitBuy skips the check for a configured credit account and does not create
        /// the payment document.
        /// </summary>
        public bool IsNotPaid
        {
            get { return isNotPaid; }
            set { SetProperty(ref isNotPaid, value); }
        }
        public string TotalPriceValue
        {
            get { return totalPriceValue; }
            set { SetProperty(ref totalPriceValue, value); }
        }

        /// <summary>
        /// Supplier for SubmitBuy. Its FloatItem becomes the factor's customer, and its group and
        /// item become the float on the document articles.
        /// </summary>
        public FloatItemGroupDto Person
        {
            get { return person; }
            set { SetProperty(ref person, value); }
        }

        /// <summary>
        /// Returns the base unit followed by every unit below it, depth first, through ParentUnitId
        /// links in the full unit table. Example: base unit 1 with children 2 and 3, where 5 is a
        /// child of 2, yields 1, 2, 5, 3. First throws when baseUnitId is not in the table, which
        /// happens if OnDialogOpened has not loaded the units yet.
        /// </summary>
        IEnumerable<TrUnits> GetProductUnits(int baseUnitId)
        {
            // This local list shadows the field; this.units below refers to the full table.
            List<TrUnits> units = new List<TrUnits>();
            units.Add(this.units.First(a => a.Id == baseUnitId));
            foreach (var item in this.units.Where(a => a.ParentUnitId == baseUnitId))
            {
                units.AddRange(GetProductUnits(item.Id));
            }
            return units;
        }


        public decimal FinalPrice
        {
            get { return finalPrice; }
            set { SetProperty(ref finalPrice, value); }
        }

        public int DecimalDigits
        {
            get { return decimalDigits; }
            set { SetProperty(ref decimalDigits, value); }
        }

        /// <summary>
        /// Each assignment re-runs SetUnitPrice, which multiplies UnitPrice by the new rate when
        /// the current unit is not the product's base unit.
        /// </summary>
        public decimal ChangeRate
        {
            get { return changeRate; }
            set
            {
                SetProperty(ref changeRate, value);
                SetUnitPrice();
            }
        }

        /// <summary>
        /// Changing the price recomputes TotalPrice, whose setter refreshes FinalPrice, and then
        /// rescales the discount amount from the kept percent. Example: 50 * 4 = 200, and 10
        /// percent makes the amount 20.
        /// </summary>
        public decimal UnitPrice
        {
            get { return unitPrice; }
            set
            {
                SetProperty(ref unitPrice, value);
                // Uses the current Quantity, so the result is always price times quantity in the
                // selected unit, before any discount.
                TotalPrice = UnitPrice * Quantity;
                SetDiscounts(false);
            }
        }

        /// <summary>
        /// Same recomputation as UnitPrice: TotalPrice becomes UnitPrice * Quantity and the
        /// discount amount follows the percent.
        /// </summary>
        public decimal Quantity
        {
            get { return quantity; }
            set
            {
                SetProperty(ref quantity, value);
                TotalPrice = UnitPrice * Quantity;
                SetDiscounts(false);
            }
        }

        /// <summary>
        /// FinalPrice is TotalPrice minus the discount, plus the "Tax" and "Avarez" setting rates
        /// applied to that discounted amount. For example, with a total of 1000, a discount of 100
        /// and rates that sum to 0.09, the result is 900 + 81 = 981. The rates are those of the
        /// selected fiscal year; a year without a setting counts as 0.
        /// </summary>
        private void setFinalPrice()
        {
            // Desc is cleared on every recomputation, so text typed into Desc is replaced whenever
            // a price field changes.
            Desc = string.Empty;
            FinalPrice = TotalPrice;
            FinalPrice -= DiscountAmount;
            // Each rate is looked up by its key and the current SaleMali id, and the sum of both
            // rates is applied to the amount after the discount.
            if (HasTax)
                FinalPrice += FinalPrice * ((Velviria.Libs.Data.ConstValues.Settings.FirstOrDefault(a => a.Key == "Tax" && a.SaleMaliId == Velviria.Libs.Data.ConstValues.SaleMali.Id)?.DecimalValue ?? 0) + (Velviria.Libs.Data.ConstValues.Settings.FirstOrDefault(a => a.Key == "Avarez" && a.SaleMaliId == Velviria.Libs.Data.ConstValues.SaleMali.Id)?.DecimalValue ?? 0));
            // Desc is filled only with a positive quantity and a selected unit; otherwise it stays
            // empty from the first step.
            if (Quantity > 0 && Unit != null)
                Desc = $"خرید {Quantity} {Unit.Name} به قیمت {FinalPrice.ToString("N0")} ریال";
        }



        /// <summary>
        /// Changing the total refreshes FinalPrice directly; UnitPrice and Quantity assign it
        /// before they adjust the discounts.
        /// </summary>
        public decimal TotalPrice
        {
            get { return totalPrice; }
            set
            {
                SetProperty(ref totalPrice, value);
                setFinalPrice();
            }
        }

        public decimal PriceDecimalDigits
        {
            get { return priceDecimalDigits; }
            set { SetProperty(ref priceDecimalDigits, value); }
        }
        /// <summary>
        /// Scales UnitPrice by ChangeRate when the selected unit differs from the product's base
        /// unit. A unit with Id -1 uses its own ConvertRatio instead of ChangeRate. Example: a
        /// price of 100 with a rate of 12 becomes 1200. Nothing happens without a product and a
        /// unit.
        /// </summary>
        private void SetUnitPrice(decimal? basePrice = null)
        {
            if (enableChangeRate && Product != null && Unit != null)
            {
                var changeRate = ChangeRate;
                if (Unit.Id == -1)
                    changeRate = Unit.ConvertRatio;
                var unitPrice = UnitPrice;
                // For the base unit the price is left as entered; only other units are converted.
                if (Unit.Id != Product.Product.BaseUnit.Id)
                    unitPrice = (decimal)((double)unitPrice * (double)changeRate);
                // Going through the UnitPrice setter recomputes TotalPrice, the discounts and
                // FinalPrice.
                UnitPrice = unitPrice;
                // Whole prices such as 1200 get 0 decimal digits; a price such as 12.5 gets 1.
                if (UnitPrice % 1 == 0)
                    PriceDecimalDigits = 0;
                else
                    PriceDecimalDigits = 1;
            }
        }

        /// <summary>
        /// Choosing a unit sets ChangeRate, the factor between this unit and the product's base
        /// unit that AddBuyRow later uses for conversion. For the base unit the rate is 1. When
        /// moving from a previous unit to its child, the rate is the child's ConvertRatio, for
        /// example 12. Otherwise it is 1 over the previous unit's ConvertRatio, for example 1/4 =
        /// 0.25. With no previous unit, the rate is the new unit's ConvertRatio, or 1 if that is
        /// not positive.
        /// </summary>
        public TrUnits Unit
        {
            get { return unit; }
            set
            {


                // A null unit, or any unit while enableChangeRate is false, falls through to a
                // plain store with no rate change.
                if (value != null && enableChangeRate)
                {
                    DecimalDigits = value.DecimalDigits;
                    if (Product != null)
                    {
                        if (value != null && value.Id == Product.Product.BaseUnitId)
                        {
                            ChangeRate = 1;
                            SetProperty(ref unit, value);
                        }
                        else if (unit != null && unit.Id != value.Id)
                        {
                            // In this branch the unit is stored before the rate is set, so the
                            // ChangeRate setter rescales the price against the new unit once; the
                            // early return skips the closing SetUnitPrice.
                            decimal ratio;
                            if (value.ParentUnitId == unit.Id)
                                ratio = value.ConvertRatio;
                            else
                                ratio = 1 / unit.ConvertRatio;

                            SetProperty(ref unit, value);
                            ChangeRate = ratio;
                            return;
                        }

                        else
                        {
                            if (value != null)
                            {
                                if (value.ConvertRatio > 0)
                                    ChangeRate = value.ConvertRatio;
                                else
                                    ChangeRate = 1;
                            }

                            else ChangeRate = 1;
                            SetProperty(ref unit, value);
                        }
                    }
                    else
                    {
                        // Without a product there is nothing to convert against, so the rate
                        // resets to 1.
                        ChangeRate = 1;

                        SetProperty(ref unit, value);
                    }
                }
                else
                {
                    SetProperty(ref unit, value);
                }
                // Applies the rate chosen above now that the unit field holds the new value.
                SetUnitPrice();
            }
        }
        /// <summary>
        /// On a real change, rebuilds Units from the product's base unit and preselects the unit
        /// with Id -1 if the tree contains one, or the base unit otherwise. That preselection runs
        /// the Unit setter, so ChangeRate and UnitPrice follow at once. Setting null, as AddBuyRow
        /// does, clears only the selection and leaves Units as it was.
        /// </summary>
        public ProductDto Product
        {
            get { return product; }
            set
            {
                if (value != product)
                {
                    SetProperty(ref product, value);
                    if (value != null)
                    {
                        Units.Clear();
                        Units.AddRange(GetProductUnits(value.Product.BaseUnitId));
                        if (Units.Any(a => a.Id == -1))
                        {
                            Unit = Units.FirstOrDefault(a => a.Id == -1);
                        }
                        else
                        {
                            Unit = value.Product.BaseUnit;
                        }
                    }
                }

            }
        }


        public string Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        public bool IsCash
        {
            get { return isCash; }
            set { SetProperty(ref isCash, value); }
        }

        /// <summary>
        /// A plain auto-property with no change notification. Submit requires it to be greater than
        /// 0 and uses it as the amount of both articles.
        /// </summary>
        public decimal Cost { get; set; }

        /// <summary>
        /// Used by both workflows: Submit requires it to be non-empty, and AddBuyRow copies it into
        /// the row. setFinalPrice rewrites it from quantity, unit and final price.
        /// </summary>
        public string Desc
        {
            get { return desc; }
            set { SetProperty(ref desc, value); }
        }

        public AccTankhah TankhahItem
        {
            get { return tankhahItem; }
            set { SetProperty(ref tankhahItem, value); }
        }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand SubmitBuyCommand { get; set; }
        public DelegateCommand RemoveBuyArticleCommand { get; set; }
        public DelegateCommand AddBuyRowCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand RefreshBuyFactorsCommand { get; set; }
        public DelegateCommand RemoveBuyFactorCommand { get; set; }

        /// <summary>
        /// Only stores services, wires commands and sets the PersianToolkit language to Persian;
        /// all data loading happens in OnDialogOpened.
        /// </summary>
        public AddTankhahCostDViewModel(ISharedAccountService accountService, IDialogService dialogService, Velviria.Modules.Trade.Data.Service.Contracts.IProductService productService, Velviria.Modules.Trade.Data.Service.Contracts.IBuyService buyService, ISharedAccountRepository accountRepository)
        {
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.productService = productService;
            this.buyService = buyService;
            this.accountRepository = accountRepository;
            RemoveBuyArticleCommand = new DelegateCommand(RemoveBuyArticle);
            SubmitCommand = new DelegateCommand(Submit);
            SubmitBuyCommand = new DelegateCommand(SubmitBuy);
            AddBuyRowCommand = new DelegateCommand(AddBuyRow);
            RemoveBuyFactorCommand = new DelegateCommand(RemoveBuyFactor);
            PersianToolkit.ConfigHelper.Instance.SetLanguage(PersianToolkit.ConfigHelper.Language.Persian);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            RefreshBuyFactorsCommand = new DelegateCommand(RefreshBuyFactors);
        }

        /// <summary>
        /// Asks for confirmation and, only on a Yes result, deletes the factor through the buy
        /// service and then removes it from the list. With nothing selected it only warns.
        /// </summary>
        private void RemoveBuyFactor()
        {
            if (BuyFactor == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ فاکتوری انتخاب نشده است", 0, null, null, null);
                return;
            }
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف فاکتور خرید اطمینان دارید؟", 1, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    buyService.RemoveBuyFactor(BuyFactor.BuyFactor);
                    BuyFactors.Remove(BuyFactor);
                    dialogService.ShowMessageDialog("پیغام", "حذف فاکتور با موفقیت انجام شد", 0, null, null, null);
                }
            }, null, null);
        }

        /// <summary>
        /// Loads the current user's buy factors for the single day in BuyFactorsFilterDate. A date
        /// that fails to parse shows a warning and leaves the list unchanged.
        /// </summary>
        private void RefreshBuyFactors()
        {
            DateTime? date;
            try
            {
                date = PersianDateTime.Parse(BuyFactorsFilterDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد", 0, null, null, null);
                return;
            }
            var filterRequest = new SellFactorFindRequest
            {
                Date = date,
                FromDate = date,
                UntilDate = date,
                UserId = ConstValues.User.Id
            };
            // RunSync blocks the calling thread until the service call completes, and the list is
            // cleared only after results arrive.
            var buyFactors = AsyncHelpers.RunSync(() => buyService.GetAllBuyFactors(filterRequest));
            BuyFactors.Clear();
            BuyFactors.AddRange(buyFactors);
        }

        /// <summary>
        /// Handler for the grid's unbound summary row. For the five BuyFactorArticle money columns
        /// it writes the sum over BuyArticles, formatted with thousands separators and no decimals,
        /// for example 1234567.8 becomes 1,234,568. It marks the event handled; other columns and a
        /// null argument are left alone.
        /// </summary>
        private void SetSummaries(object obj)
        {
            if (obj == null)
                return;
            var args = (GridUnBoundRowEventsArgs)obj;
            if (args.Column.MappingName == "BuyFactorArticle.TotalPrice")
            {
                args.Value = string.Format("{0:n0}", BuyArticles.Sum(a => a.BuyFactorArticle.TotalPrice));
                args.Handled = true;
            }
            if (args.Column.MappingName == "BuyFactorArticle.FinalPrice")
            {
                args.Value = string.Format("{0:n0}", BuyArticles.Sum(a => a.BuyFactorArticle.FinalPrice));
                args.Handled = true;
            }
            if (args.Column.MappingName == "BuyFactorArticle.Avarez")
            {
                args.Value = string.Format("{0:n0}", BuyArticles.Sum(a => a.BuyFactorArticle.Avarez));
                args.Handled = true;
            }
            if (args.Column.MappingName == "BuyFactorArticle.Tax")
            {
                args.Value = string.Format("{0:n0}", BuyArticles.Sum(a => a.BuyFactorArticle.Tax));
                args.Handled = true;
            }
            if (args.Column.MappingName == "BuyFactorArticle.Discount")
            {
                args.Value = string.Format("{0:n0}", BuyArticles.Sum(a => a.BuyFactorArticle.Discount));
                args.Handled = true;
            }
        }



        string desc;
        AccTankhah tankhahItem;
        bool hasTankhah;

        /// <summary>
        /// Validates in order: the date parses, a Tankhah item, Desc and a positive Cost are
        /// present, the cost center is set when hasTankhah is set, and the credit account exists
        /// for the chosen cash or card mode. The first failure shows a warning and stops. It then
        /// saves one final Payment document of two articles of equal Amount, so the document
        /// balances, and closes the dialog.
        /// </summary>
        private void Submit()
        {
            DateTime date;
            try
            {
                date = PersianDateTime.Parse(Date).ToDateTime();

            }
            catch
            {

                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست", 0, null, null, null);
                return;
            }

            if (TankhahItem == null || string.IsNullOrEmpty(Desc) || Cost <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید", 0, null, null, null);
                return;
            }

            // The cost center is required only when hasTankhah is set, and in that case it is
            // attached below as a float on the Ba article.
            if (hasTankhah)
                if (ConstValues.User.UserCashierSettings.ShobeCostCenterId == null ||
                    ConstValues.User.UserCashierSettings.ShobeCostCenterGroupId == null)
                {
                    dialogService.ShowMessageDialog("هشدار", "برای این هزینه، مرکز هزینه الزامی است و برای شما تعریف نشده است", 0, null, null, null);
                    return;
                }

            // Picks the same cash or card setting that the Bb article uses below, so a null
            // setting is caught before .Value is read.
            if ((IsCash ? ConstValues.User.UserCashierSettings.TankhahCashAccountId : ConstValues.User.UserCashierSettings.TankhahCardAccountId) == null)
            {
                dialogService.ShowMessageDialog("هشدار", "کدینگ بستانکار برای شما تعریف نشده است", 0, null, null, null);
                return;
            }

            List<AccDocArticles> articles = new();
            List<FloatDocArticles> floats = new();
            if (hasTankhah)
                floats.Add(new FloatDocArticles
                {
                    FloatGroupId = ConstValues.User.UserCashierSettings.ShobeCostCenterGroupId.GetValueOrDefault(),
                    FloatItemId = ConstValues.User.UserCashierSettings.ShobeCostCenterId.GetValueOrDefault()
                });
            // Ba side: the chosen Tankhah item's account, for the full Cost.
            AccDocArticles firstArticle = new()
            {
                AccountId = TankhahItem.AccountId,
                Amount = Cost,
                CreatedAt = DateTime.Now,
                Desc = Desc,
                Row = 1,
                Type = ArticleNature.Ba,
                UserId = ConstValues.User.Id,
                FloatDocArticles = floats
            };
            // Bb side: the user's Tankhah cash or card account, for the same Cost.
            AccDocArticles secondArticle = new()
            {
                AccountId =  IsCash? ConstValues.User.UserCashierSettings.TankhahCashAccountId.Value: ConstValues.User.UserCashierSettings.TankhahCardAccountId.Value ,
                Amount = Cost,
                CreatedAt = DateTime.Now,
                Desc = Desc,
                Row = 2,
                Type = ArticleNature.Bb,
                UserId = ConstValues.User.Id
            };
            articles.Add(firstArticle);
            articles.Add(secondArticle);

            // UId is the latest document UId from the service plus one, and DocDate is the parsed
            // Date rather than the creation time.
            AccDocs doc = new()
            {
                UserId = ConstValues.User.Id,
                Cat = DocCats.Payment,
                Children = articles,
                CreatedAt = DateTime.Now,
                Desc = Desc,
                DocDate = date,
                IsAuto = true,
                SaleMaliId = ConstValues.SaleMali.Id,
                UId = accountService.GetLatestDocUId() + 1,
                Status = DocStatus.Final
            };
            accountService.AddDoc(doc);
            RequestClose.Invoke(new DialogResult());
        }

        public DelegateCommand RefreshCommand { get; set; }

        /// <summary>
        /// Turns the editor fields into one factor row stored in base units. Example: 3 of a unit
        /// with ChangeRate 12 at a UnitPrice of 1200 gives a TotalPrice of 3600, a Quantity of 36
        /// base units and a Price of 100 per base unit. With a discount of 100 and Tax and Avarez
        /// rates of 0.06 and 0.03, Tax is 3500 * 0.06 = 210 and Avarez is 3500 * 0.03 = 105.
        /// Afterwards the editor is reset.
        /// </summary>
        private void AddBuyRow()
        {
            if (Product == null || Quantity <= 0 || Unit == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید", 0, null, null, null);
                return;
            }
            // Total in the selected unit, before the discount; the row's TotalPrice and the tax
            // base both start from it.
            var totalPrice = UnitPrice * Quantity;
            // Converted to base units because the row's UnitId and Unit are the product's base
            // unit; UserUnit keeps the unit the user picked.
            var quantity = Quantity * ChangeRate;

            TrBuyFactorArticles firstArticle = new()
            {
                Avarez = HasTax ? (totalPrice - DiscountAmount) * (Velviria.Libs.Data.ConstValues.Settings.FirstOrDefault(a => a.Key == "Avarez" && a.SaleMaliId == Velviria.Libs.Data.ConstValues.SaleMali.Id)?.DecimalValue ?? 0) : 0,
                Quantity = quantity,
                Desc = Desc,
                Discount = DiscountAmount,
                FinalPrice = FinalPrice,
                Price = UnitPrice / ChangeRate,
                ProductId = Product.Product.Id,
                Tax = HasTax ? (totalPrice - DiscountAmount) * (Velviria.Libs.Data.ConstValues.Settings.FirstOrDefault(a => a.Key == "Tax" && a.SaleMaliId == Velviria.Libs.Data.ConstValues.SaleMali.Id)?.DecimalValue ?? 0) : 0,
                TotalPrice = totalPrice,
                UnitId = Product.Product.BaseUnitId,
                WarehouseId = warehouse?.Id ?? 0,
                Unit = Product.Product.BaseUnit,
                Product = Product.Product,
                Row = BuyArticles.Count + 1,
                UserUnit = Unit
            };
            // Row numbers are BuyArticles.Count + 1 at the time of adding, so the first row is 1.
            BuyArticles.Add(new BuyArticleDto
            {
                BuyFactorArticle = firstArticle
            });
            BuyArticles.Refresh();
            // Each reset goes through its setter and re-runs the price chain. After the reset,
            // TotalPrice, the discounts and FinalPrice are 0, and setFinalPrice leaves Desc empty
            // because Quantity is 0.
            Product = null;
            Quantity = 0;
            Unit = null;
            UnitPrice = 0;
            DiscountPercent = DiscountAmount = 0;
            FinalPrice = TotalPrice = 0;
            HasTax = false;
        }

        /// <summary>
        /// Removes the selected row from the grid list and refreshes it; with no selection it shows
        /// a warning.
        /// </summary>
        private void RemoveBuyArticle()
        {
            if (BuyArticle == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ ردیفی انتخاب نشده است", 0, null, null, null);
            }
            BuyArticles.Remove(BuyArticle);
            BuyArticles.Refresh();
        }

        /// <summary>
        /// Validates rows, supplier, factor date and, unless IsNotPaid, the credit account. It then
        /// builds the factor and its document articles, inserts the factor, and saves a final
        /// Cartable document that references the inserted factor's Id. When paid, it also saves a
        /// Payment document; it then reports success and closes with Yes. As async void, its awaits
        /// return control to the UI between steps.
        /// </summary>
        private async void SubmitBuy()
        {
            if (!BuyArticles.Any())
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور بدون ردیف نمی تواند ثبت شود", 0, null, null, null);
                return;
            }
            if (Person == null)
            {
                dialogService.ShowMessageDialog("هشدار", "تامین کننده انتخاب نشده است", 0, null, null, null);
                return;
            }
            DateTime date;
            try
            {
                date = PersianDateTime.Parse(BuyFactorDate).ToDateTime();
            }
            catch
            {

                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد", 0, null, null, null);
                return;
            }


            if (!IsNotPaid && (IsCash ? ConstValues.User.UserCashierSettings.TankhahCashAccountId : ConstValues.User.UserCashierSettings.TankhahCardAccountId) == null)
            {
                dialogService.ShowMessageDialog("هشدار", "کدینگ بستانکار برای شما تعریف نشده است", 0, null, null, null);
                return;
            }

            // UId is taken as returned by GetLatestBuyFactorUId, and the description carries the
            // warehouse name from the dialog parameters.
            var buyFactor = new TrBuyFactors
            {
                BuyFactorArticles = BuyArticles.Select(a => a.BuyFactorArticle).ToList(),
                CustomerId = Person.FloatItem.Id,
                Customer = Person.FloatItem,
                Date = date,
                FactorType = FactorTypes.Buy,
                IsFormal = false,
                Time = DateTime.Now.TimeOfDay,
                SaleMaliId = ConstValues.SaleMali.Id,
                UId = buyService.GetLatestBuyFactorUId(),
                UserId = ConstValues.User.Id,
                CheckoutType = GetCheckoutType(),
                Desc = ("خرید صندوق شعبه " + (warehouse?.Name)),
            };

            // The single float, the supplier's group and item, that both conversion methods read
            // with First.
            var floats = new List<FloatDocArticles>();
            floats.Add(new FloatDocArticles
            {
                FloatGroupId = Person.FloatGroup.Id,
                FloatItemId = Person.FloatItem.Id
            });
            // Articles are built before the insert, so their descriptions use the UId set above;
            // the reference below needs the Id returned by InsertBuyFactor.
            var docArticles = await ConvertBuyFactorArticlesToDocArticles(buyFactor, account, floats);
            buyFactor = buyService.InsertBuyFactor(buyFactor);
            var doc = new AccDocs
            {
                Cat = DocCats.Cartable,
                Children = docArticles,
                UserId = ConstValues.User.Id,
                CreatedAt = DateTime.Now,
                Desc = $"خرید {docArticles.Where(a => a.Type == ArticleNature.Bb).Sum(a => a.Amount)} از {buyFactor.Customer.Name} کاربر {ConstValues.User.Name}",
                DocDate = DateTime.Now,
                SaleMaliId = ConstValues.SaleMali.Id,
                UId = accountService.GetLatestDocUId() + 1,
                User = ConstValues.User,
                Status = DocStatus.Final,
                IsAuto = true,
                DocReferences = new List<AccDocReferences>
                {
                    new AccDocReferences
                    {
                        BuyFactorId=buyFactor.Id,
                        DocReferenceType=DocReferenceTypes.BuyFactor
                    }
                }
            };
            accountService.AddDoc(doc);

            if (!IsNotPaid)
            {
                // Runs only for paid factors; its amounts are the sum of the rows' FinalPrice,
                // which already includes the discount and taxes.
                var payDocArticles = await ConvertBuyFactorArticlesToPaymentDocArticles(buyFactor, account, floats);
                AccDocs payDoc = new()
                {
                    Cat = DocCats.Payment,
                    Children = payDocArticles,
                    UserId = ConstValues.User.Id,
                    CreatedAt = DateTime.Now,
                    Desc = $"خرید {payDocArticles.Where(a => a.Type == ArticleNature.Bb).Sum(a => a.Amount)} از {buyFactor.Customer.Name} کاربر {ConstValues.User.Name}",
                    DocDate = DateTime.Now,
                    SaleMaliId = ConstValues.SaleMali.Id,
                    UId = accountService.GetLatestDocUId() + 1,
                    User = ConstValues.User,
                    Status = DocStatus.Final,
                    IsAuto = true,
                    
                };
                accountService.AddDoc(payDoc);
            }
            dialogService.ShowMessageDialog("پیغام", "فاکتور خرید با موفقیت ثبت شد", 0, null, null, null);
            RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
        }

        /// <summary>
        /// Card wins over cash, and neither flag set means Credit.
        /// </summary>
        private BuyCheckoutTypes GetCheckoutType()
        {
            if (IsCard)
                return BuyCheckoutTypes.Card;
            else if (IsCash)
                return BuyCheckoutTypes.Cash;
            else
                return BuyCheckoutTypes.Credit;
        }

        bool isCard;
        bool isNotPaid;
        BuyArticleDto buyArticle;
        /// <summary>
        /// Builds the purchase document. Each row becomes a Ba article for its TotalPrice on its
        /// product category's account. A combined Ba article covers all Tax and Avarez, and a Bb
        /// article covers the discounts. A final Bb article on buyAccount, carrying the supplier
        /// float, gets the Ba sum minus the discounts. Example with a factor-level Discount of 0:
        /// rows of 1000 and 500 with Tax 54 and Avarez 27 give Ba 1000 + 500 + 81 = 1581, a
        /// discount Bb of 100, and a main Bb of 1481, so both sides total 1581.
        /// </summary>
        private async Task<List<AccDocArticles>> ConvertBuyFactorArticlesToDocArticles(TrBuyFactors buyFactor, AccAccounts buyAccount, IEnumerable<FloatDocArticles> floats)
        {

            var accSelectedAccounts = await accountRepository.GetSelectedAccounts();
            var articles = buyFactor.BuyFactorArticles.ToList();
            List<AccDocArticles> generalArticles = new();
            var cats = productService.GetCats();
            // Climbs parent categories until one has a positive RelatedAccountId. Single throws
            // unless exactly one category matches, and a root category without an account fails on
            // ParentCatId.Value.
            int GetCatAccountId(int catId)
            {
                var cat = cats.Single(a => a.Id == catId);
                if (cat.RelatedAccountId == null || cat.RelatedAccountId <= 0)
                    return GetCatAccountId(cat.ParentCatId.Value);
                return cat.RelatedAccountId.Value;
            }
            // Both selected-account types must be configured, since .Account is read directly from
            // the FirstOrDefault result.
            Velviria.Models.Entities.AccAccounts accTotalTaxs = accSelectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.AccountTotalTaxs).Account;
            Velviria.Models.Entities.AccAccounts discountAccount = accSelectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.Discount).Account;
            foreach (var item in articles)
            {
                AccDocArticles article = new()
                {
                    AccountId = GetCatAccountId(item.Product.CatId),
                    Amount = item.TotalPrice,
                    CreatedAt = DateTime.Now,
                    Desc = $"خرید {item.Quantity} {item.Product.Name} از {buyFactor.Customer.Name} کاربر {ConstValues.User.Name}",
                    Row = generalArticles.Count + 1,
                    UserId = ConstValues.User.Id,

                    Type = ArticleNature.Ba
                };
                generalArticles.Add(article);
            }

            // Reads the first float only; SubmitBuy always passes exactly one.
            int? floatGroupId = floats.First().FloatGroupId;
            int? floatItemId = floats.First().FloatItemId;
            if (articles.Any(a => a.Avarez > 0 || a.Tax > 0))
            {
                AccDocArticles taxArticle = new()
                {
                    AccountId = accTotalTaxs.Id,
                    Amount = articles.Sum(a => a.Avarez) + articles.Sum(a => a.Tax),
                    CreatedAt = DateTime.Now,
                    Desc = $"مالیات و عوارض فاکتور خرید شماره {buyFactor.UId} کاربر {ConstValues.User.Name}",
                    Row = generalArticles.Count + 1,
                    Type = ArticleNature.Ba,
                    UserId = ConstValues.User.Id
                };
                generalArticles.Add(taxArticle);
            }

            if (articles.Any(a => a.Discount > 0))
            {
                AccDocArticles discountArticle = new()
                {
                    Account = discountAccount,
                    Amount = articles.Sum(a => a.Discount) + buyFactor.Discount,
                    CreatedAt = DateTime.Now,
                    Desc = $"تخفیف فاکتور خرید شماره {buyFactor.UId} کاربر {ConstValues.User.Name}",
                    Row = generalArticles.Count + 1,
                    Type = ArticleNature.Bb,
                    UserId = ConstValues.User.Id
                };
                generalArticles.Add(discountArticle);
            }
            AccDocArticles mainArticle = new()
            {
                Account = buyAccount,
                Amount = generalArticles.Where(a => a.Type == ArticleNature.Ba).Sum(a => a.Amount) - articles.Sum(a => a.Discount) - (buyFactor.Discount),
                CreatedAt = DateTime.Now,
                Desc = "خرید از " + buyFactor.Customer.Name + " کاربر " + ConstValues.User.Name,
                FloatDocArticles = new List<FloatDocArticles>
                {
                    new FloatDocArticles
                    {
                        FloatGroupId = floatGroupId.Value,
                        FloatItemId = floatItemId.Value,
                    }
                },
                Row = generalArticles.Count + 1,
                Type = ArticleNature.Bb,
                UserId = ConstValues.User.Id,
            };

            generalArticles.Add(mainArticle);
            return generalArticles;
        }


        /// <summary>
        /// Builds the payment document: a Bb article on the user's Tankhah cash or card account and
        /// a Ba article on the account field, carrying the supplier float. Both are for the sum of
        /// the rows' FinalPrice; for example, 981 and 500 give 1481 each. It returns an empty list
        /// when IsNotPaid is set.
        /// </summary>
        private async Task<List<AccDocArticles>> ConvertBuyFactorArticlesToPaymentDocArticles(TrBuyFactors buyFactor, Velviria.Models.Entities.AccAccounts buyAccount, IEnumerable<FloatDocArticles> floats)
        {
            var articles = buyFactor.BuyFactorArticles.ToList();
            List<AccDocArticles> generalArticles = new();
            
            int? floatGroupId = floats.First().FloatGroupId;
            int? floatItemId = floats.First().FloatItemId;
            if (!IsNotPaid)
            {
                AccDocArticles mainArticle = new()
                {
                    AccountId = IsCash ? ConstValues.User.UserCashierSettings.TankhahCashAccountId.Value : ConstValues.User.UserCashierSettings.TankhahCardAccountId.Value,
                    Amount = buyFactor.BuyFactorArticles.Sum(x=>x.FinalPrice),
                    CreatedAt = DateTime.Now,
                    Row = generalArticles.Count + 1,
                    Type = ArticleNature.Bb,
                    UserId = ConstValues.User.Id,
                    Desc = "پرداخت به " + buyFactor.Customer.Name + " کاربر " + ConstValues.User.Name,
                };

                generalArticles.Add(mainArticle);
                mainArticle = new()
                {
                    AccountId = account.Id,
                    Amount = buyFactor.BuyFactorArticles.Sum(x => x.FinalPrice),
                    CreatedAt = DateTime.Now,
                    Row = generalArticles.Count + 1,
                    Type = ArticleNature.Ba,
                    UserId = ConstValues.User.Id,
                    Desc = "پرداخت به " + buyFactor.Customer.Name + " کاربر " + ConstValues.User.Name,
                    FloatDocArticles = new List<FloatDocArticles>
                    {
                        new FloatDocArticles
                        {
                            FloatGroupId = floatGroupId.Value,
                            FloatItemId = floatItemId.Value
                        }
                    }
                };
                generalArticles.Add(mainArticle);
            }




            return generalArticles;
        }
        public string Title { get { return ""; } }

        /// <summary>
        /// The AccountSefareshBuy selected account, loaded in OnDialogOpened. It is the main
        /// account of the purchase document and the Ba account of the payment document, and it
        /// filters Persons.
        /// </summary>
        Velviria.Models.Entities.AccAccounts account;

        /// <summary>
        /// Raised by Submit and SubmitBuy to ask the Prism dialog service to close the dialog with
        /// a result.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Closing is never blocked, even with unsaved buy rows.
        /// </summary>
        public bool CanCloseDialog()
        {

            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Taken from the "warehouse" dialog parameter. AddBuyRow uses its Id, or 0 when absent,
        /// and SubmitBuy puts its name in the factor description.
        /// </summary>
        Models.Entities.TrWarehouses warehouse;
        /// <summary>
        /// Loads everything the dialog needs, in order: Tankhah items, today's documents on the
        /// user's card and then cash Tankhah accounts (each only if configured), the Costs rows,
        /// the unit table, the warehouse, products, the buy account and the supplier list. As async
        /// void, the UI can be used while later steps are still loading.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {

            var tankhahItems = await accountService.GetTankhahItems();
            TankhahItems.AddRange(tankhahItems);
            var docs = new List<DocDto>();
            if (ConstValues.User.UserCashierSettings.TankhahCardAccountId != null)
            {
                docs.AddRange(await accountService.GetDocs(new DocFindRequest
                {
                    AccountId = ConstValues.User.UserCashierSettings.TankhahCardAccountId,
                    From = DateTime.Now.Date,
                    Until = DateTime.Now.Date,
                }));
            }
            if (ConstValues.User.UserCashierSettings.TankhahCashAccountId != null)
            {
                docs.AddRange(await accountService.GetDocs(new DocFindRequest
                {
                    AccountId= ConstValues.User.UserCashierSettings.TankhahCashAccountId,
                    From = DateTime.Now.Date,
                    Until = DateTime.Now.Date
                }));
            }
            // Rows are numbered from 1. Each row shows the first Ba article's account description,
            // the first article's amount, the document Desc and a label derived from the Bb
            // article's account.
            Costs.AddRange(docs.Select((a, i) => new
            {
                Row = i + 1,
                AccountName = a.Doc.Children.FirstOrDefault(c => c.Type == ArticleNature.Ba)?.Account?.Desc,
                a.Doc.Children.FirstOrDefault()?.Amount,
                a.Doc.Desc,
                Type = GetCostType(a.Doc.Children.FirstOrDefault(x => x.Type == ArticleNature.Bb)?.AccountId)
            }));

            units.AddRange((await productService.GetUnits()).Payload);
            warehouse = parameters.GetValue<Models.Entities.TrWarehouses>("warehouse");

            var products = await productService.GetProducts();
            Products.AddRange(products.Select(a => new ProductDto
            {
                Product = a
            }));
            // Must be loaded before the Persons filter below, which compares each float group's
            // GroupAccounts with this account's Id.
            account = accountService.GetSelectedAccount(SelectedAccountTypes.AccountSefareshBuy).Payload;
            var floatItemGroupDtos = await accountService.GetFloatItemGroupDtos();
            var floatGroupAccounts = await accountService.GetFloatGroupAccounts();

            Persons.AddRange(floatItemGroupDtos.Result.Where(a => a.FloatItem.FloatType == FloatTypes.Person && a.FloatGroup.GroupAccounts.Any(x=>x.AccountId==account.Id)));

        }

        /// <summary>
        /// Returns the card label when accountId equals the card Tankhah setting, the cash label
        /// when it equals the cash setting, and a fallback label otherwise; the card setting is
        /// checked first.
        /// </summary>
        private string GetCostType(int? accountId)
        {
            if (ConstValues.User.UserCashierSettings.TankhahCardAccountId == accountId)
                return "کارت به کارت";
            else if (ConstValues.User.UserCashierSettings.TankhahCashAccountId == accountId)
                return "صندوق";
            return "نامشخص";
        }
    }
}
