/*
 * Backs a dialog that adds or edits one service line of a factor. The user picks a TrServices item
 * and enters quantity, price, discount, an optional tax flag and an optional date period, and
 * Submit turns these into a TrServiceFactorArticles. Quantity, UnitPrice, TotalPrice,
 * DiscountPercent and DiscountAmount recompute each other through their setters, with the locker
 * flag stopping the reverse calculation, and most changes end in setFinalPrice. OnDialogOpened
 * fills the service list and the rates, and in edit mode the fields from the passed article. New
 * lines are published as AddServiceEvent and the form resets for another, while an edited line
 * closes the dialog.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Base;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class AddServiceArticleDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Rates applied to the net price, read in OnDialogOpened from settings for the current
        /// ConstValues.SaleMali; null when no setting matches, which Submit and setFinalPrice then
        /// count as zero.
        /// </summary>
        private decimal? avarezRate;
        private decimal? taxRate;
        /// <summary>
        /// Re-entrancy guard shared by the price and discount setters: while one of them writes
        /// another derived property, the written setter skips its own back-calculation, so the
        /// setters don't call each other in a loop.
        /// </summary>
        private bool locker;
        /// <summary>
        /// Set once an "article" parameter arrives; it makes Submit close the dialog with the
        /// edited line instead of publishing a new one.
        /// </summary>
        private bool isEdit;
        public bool HasDate
        {
            get => hasDate;
            set => SetProperty(ref hasDate, value);
        }


        public DateTime FromDate
        {
            get => fromDate;
            set => SetProperty(ref fromDate, value);
        }

        public DateTime UntilDate
        {
            get => untilDate;
            set => SetProperty(ref untilDate, value);
        }

        private TrServices product;
        private readonly IProductService productService;
        private readonly IEventAggregator eventAggregator;
        private decimal quantity;
        private decimal unitPrice;
        private decimal totalPrice;
        private decimal discountPercent;
        private decimal discountAmount;
        private decimal finalPrice;
        private string desc;
        private string finalPriceDesc;
        private string status;
        private bool hasTax;
        private string totalPriceValue;
        public int DecimalDigits
        {
            get => decimalDigits;
            set => SetProperty(ref decimalDigits, value);
        }

        public string UnitName
        {
            get => unitName;
            set => SetProperty(ref unitName, value);
        }

        public bool IsProductEnable
        {
            get => isProductEnable;
            set => SetProperty(ref isProductEnable, value);
        }

        public bool IsBusy { get; set; }
        private string subject;
        public string Subject
        {
            get { return subject; }
            set { SetProperty(ref subject, value); }
        }
        private int row;

        public int Row
        {
            get => row;
            set => SetProperty(ref row, value);
        }


        public string TotalPriceValue
        {
            get => totalPriceValue;
            set => SetProperty(ref totalPriceValue, value);
        }

        public string Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }
        public string FinalPriceDesc
        {
            get => finalPriceDesc;
            set => SetProperty(ref finalPriceDesc, value);
        }
        public bool HasTax
        {
            get => hasTax;
            // Any toggle recomputes the final price, because tax and avarez are added only while
            // HasTax is true.
            set
            {
                SetProperty(ref hasTax, value);
                setFinalPrice();
            }
        }

        public decimal FinalPrice
        {
            get => finalPrice;
            set => SetProperty(ref finalPrice, value);
        }
        public string Desc
        {
            get => desc;
            set => SetProperty(ref desc, value);
        }

        public decimal TotalPrice
        {
            get { return totalPrice; }
            set
            {
 
                SetProperty(ref totalPrice, value);
                // Only a positive total back-computes the unit price, e.g. a total of 1000 with
                // Quantity 4 sets UnitPrice to 250; zero or negative totals also leave
                // TotalPriceValue unchanged.
                if (value > 0)
                {
                    if (Quantity > 0 && !locker)
                    {
                        // Locked so the UnitPrice setter doesn't write TotalPrice back; the
                        // discount update runs after unlocking because SetDiscounts does nothing
                        // while locked.
                        locker = true;
                        UnitPrice = value / Quantity;
                        locker = false;
                        SetDiscounts(false);
                    }
                    TotalPriceValue = string.Format("{0:n0}", value) + " " + "ریال";
                }
            }
        }
        public decimal UnitPrice
        {
            get { return unitPrice; }
            set
            {
                SetProperty(ref unitPrice, value);
                // When the change comes from the TotalPrice setter the lock is held and the total
                // stays as entered; otherwise the total follows UnitPrice times Quantity.
                if (!locker)
                {
                    locker = true;
                    TotalPrice = UnitPrice * Quantity;
                    locker = false;
                }
                SetDiscounts(false);
            }
        }
        public decimal DiscountPercent
        {
            get { return discountPercent; }
            set
            {
                SetProperty(ref discountPercent, value);
                SetDiscounts(false);
            }
        }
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
        /// Keeps the discount pair consistent with TotalPrice: fromAmount true derives the percent
        /// from the amount, false derives the amount from the percent, so with a total of 2000 an
        /// amount of 100 gives 5 percent and 5 percent gives 100. A zero total yields zero instead
        /// of dividing by zero. Holding the lock makes the nested setter's own SetDiscounts call
        /// return at once.
        /// </summary>
        private void SetDiscounts(bool fromAmount)
        {
            if (!locker)
            {
                locker = true;
                if (fromAmount)
                {
                    DiscountPercent = TotalPrice == 0 ? 0 : DiscountAmount / TotalPrice * 100;
                }
                else
                {
                    DiscountAmount = TotalPrice == 0 ? 0 : TotalPrice * (DiscountPercent / 100);
                }
                setFinalPrice();
                locker = false;
            }
        }
        public decimal Quantity
        {
            get { return quantity; }
            set
            {
                SetProperty(ref quantity, value);
                // Written without the lock, so the TotalPrice setter divides back by the new
                // Quantity and gets the same UnitPrice when Quantity is positive; with Quantity
                // zero the total becomes zero and nothing is back-computed.
                TotalPrice = UnitPrice * Quantity;
                SetDiscounts(false);
                setFinalPrice();
            }
        }
        public TrServices Product
        {
            get
            {
                return product;
            }
            set
            {
                SetProperty(ref product, value);
                // A null product or a product without a unit clears UnitName and sets
                // DecimalDigits to 0.
                UnitName = value?.Unit?.Name;
                DecimalDigits = value?.Unit?.DecimalDigits ?? 0;
            }
        }
        public DelegateCommand SubmitCommand { get; set; }
        public ObservableCollection<TrServices> Products { get; set; } = new ObservableCollection<TrServices>();

        private TrServiceFactorArticles editedSellArticle;
        private string unitName;
        private int decimalDigits;
        private bool isProductEnable = true;
        private DateTime fromDate = DateTime.Now;
        private DateTime untilDate = DateTime.Now;
        private bool hasDate;

        public AddServiceArticleDViewModel(IProductService productService, IEventAggregator eventAggregator, IDialogService dialogService)
        {
            this.productService = productService;
            this.eventAggregator = eventAggregator;
            SubmitCommand = new DelegateCommand(Submit);
        }

        private void Submit()
        {
            Status = string.Empty;
            // Rejects the line when no service is chosen or Quantity isn't positive, showing the
            // message in Status.
            if (Product == null || Quantity <= 0)
            {
                Status = "لطفا مقادیر خواسته شده را تکمیل کنید";
                return;
            }
            // Tax and Avarez are charged on the net amount: UnitPrice 250, Quantity 4 and
            // DiscountAmount 100 give a base of 900, and a rate of 0.09 makes Tax 81; without
            // HasTax or a loaded rate each is 0.
            var totalPrice = UnitPrice * Quantity;
            var quantity = Quantity;
            var sellArticle = new TrServiceFactorArticles()
            {
                Avarez = HasTax && avarezRate.HasValue ? (totalPrice - DiscountAmount) * avarezRate.Value : 0,
                Quantity = quantity,
                Desc = Desc,
                Discount = DiscountAmount,
                Price = UnitPrice,
                ServiceId = Product.Id,
                Tax = HasTax && taxRate.HasValue ? (totalPrice - DiscountAmount) * taxRate.Value : 0,
                Service = Product,
                Row = Row,
                StartDate = HasDate? FromDate: null,
                EndDate = HasDate ? UntilDate : null,
                HasDatePeriod = HasDate,
            };

            if (isEdit)
            {
                // Carries over the edited line's Id; the new article goes back to the caller under
                // "editedArticle" with ButtonResult.Yes.
                sellArticle.Id = editedSellArticle.Id;
                var dParams = new DialogParameters();
                dParams.Add("editedArticle", sellArticle);
                RequestClose(new DialogResult(ButtonResult.Yes, dParams));
                return;
            }
            eventAggregator.GetEvent<AddServiceEvent>().Publish(sellArticle);
            // The form is cleared for the next line while HasTax and the date fields are kept; Row
            // advances and the "RowAdded" notification tells bound listeners that a line was
            // added.
            Product = null;
            Quantity = 0;
            UnitPrice = 0;
            DiscountAmount = 0;
            Desc = string.Empty;
            Row++;
            RaisePropertyChanged("RowAdded");

        }

        public string Title => "افزودن ردیف جدید";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// async void, so Products and the rates are filled only after the awaited call returns,
        /// and HasTax from "hasTax" is applied before the rates exist.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters.ContainsKey("hasTax"))
            {
                HasTax = parameters.GetValue<bool>("hasTax");
            }
            Row = parameters.GetValue<int>("row");
            Subject = "افزودن ردیف کالا";
            var products = await productService.GetServices();
            Products.AddRange(products);
            var orgSetting = ConstValues.Settings;
            // Only settings for the current ConstValues.SaleMali count, and the first match for
            // each key is used.
            avarezRate = orgSetting.FirstOrDefault(a => a.Key == "Avarez" && (a.SaleMaliId == ConstValues.SaleMali.Id))?.DecimalValue;
            taxRate = orgSetting.FirstOrDefault(a => a.Key == "Tax" && (a.SaleMaliId == ConstValues.SaleMali.Id))?.DecimalValue;

            if (parameters.ContainsKey("article"))
            {
                editedSellArticle = parameters.GetValue<TrServiceFactorArticles>("article");
                // UnitPrice is set before Quantity so the Quantity setter builds TotalPrice from
                // both; DiscountAmount follows the totals so its percent comes from the final
                // total, and any stored Tax reopens the line with HasTax on.
                UnitPrice = editedSellArticle.Price;
                Quantity = editedSellArticle.Quantity;
                HasTax = editedSellArticle.Tax > 0;
                DiscountAmount = editedSellArticle.Discount;
                Desc = editedSellArticle.Desc;
                Subject = "ویرایش ردیف";
                // The service can't be changed while editing; Product is assigned last and only
                // updates the unit display.
                IsProductEnable = false;
                isEdit = true;
                Product = editedSellArticle.Service;
            }

        }

        /// <summary>
        /// Net price is TotalPrice minus DiscountAmount, raised by the sum of both rates while
        /// HasTax, e.g. 1000 - 100 = 900 and rates summing to 0.1 give 990. The words part spells
        /// out FinalPrice divided by 10 in Persian, so 990 is written as 99, after the digits of
        /// the full amount.
        /// </summary>
        private void setFinalPrice()
        {
            FinalPrice = TotalPrice;
            FinalPrice -= DiscountAmount;
            if (HasTax)
            {
                FinalPrice += (FinalPrice * (taxRate.GetValueOrDefault() + avarezRate.GetValueOrDefault()));
            }
            string value1InLetters = NumberToWordsLib.HumanReadableInteger.NumberToText(FinalPrice / 10, NumberToWordsLib.Language.Persian);
            FinalPriceDesc = string.Format("{0:n0}", FinalPrice) + " " + "معادل" + " "
                    + value1InLetters + " " + "تومان";
        }

        private static object lockObject = new object();
    }
}
