/*
 * A dialog edits the articles of one buy request before they are turned into a warehouse receipt.
 * Selecting an Article copies its values into editable properties. Editing Price, Quantity, HasTax
 * or the discount recomputes TotalPrice, and the two discount fields keep each other in step
 * through a reentrancy flag. SubmitRow writes the edited values back into the selected article and
 * re-sums FinalPrice. Submit closes the dialog with every article that still has a positive
 * Remain.
 */
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class BuyRequestItemsDViewModel : BindableBase, IDialogAware
    {
        private TrBuyRequestArticles article;
        private TrProducts product;
        private TrUnits unit;
        private bool hasTax;
        private decimal price;
        private decimal discountAmount;
        private decimal totalPrice;
        private decimal discountPercent;
        private decimal quantity;
        private readonly IProductService productService;
        private readonly IBuyService buyService;
        /// <summary>
        /// Set while SetDiscounts runs, so the discount setter it triggers returns early instead of
        /// recursing back.
        /// </summary>
        private bool locker;
        private int uId;
        private decimal finalPrice;
        public decimal FinalPrice { get => finalPrice; set => SetProperty(ref finalPrice, value); }
        public int UId { get => uId; set => SetProperty(ref uId, value); }
        public decimal Quantity
        {
            get => quantity;
            set
            {
                _ = SetProperty(ref quantity, value);
                setFinalPrice();
            }
        }
        public decimal DiscountPercent
        {
            get => discountPercent;
            set
            {
                SetProperty(ref discountPercent, value);
                SetDiscounts();
            }
        }

        public decimal DiscountAmount
        {
            get => discountAmount;
            set
            {
                SetProperty(ref discountAmount, value);
                SetDiscounts(true);
            }
        }
        public decimal TotalPrice { get => totalPrice; set => SetProperty(ref totalPrice, value); }
        public decimal Price
        {
            get => price;
            set
            {
                _ = SetProperty(ref price, value);
                setFinalPrice();
            }
        }
        public bool HasTax
        {
            get => hasTax;
            set
            {
                _ = SetProperty(ref hasTax, value);
                setFinalPrice();
            }
        }
        public TrUnits Unit { get => unit; set => SetProperty(ref unit, value); }
        public TrProducts Product
        {
            // Reloads PriceTypes with only the sales-side price types of the new product;
            // assigning null keeps the previous list.
            get => product; set
            {
                SetProperty(ref product, value);
                if (value is not null)
                {
                    PriceTypes.Clear();
                    PriceTypes.AddRange(Product?.ProductPrices.Where(a => a.PriceSide == Models.Enums.Entities.PriceSides.Sales).Select(a => a.PriceType));
                }
            }
        }
        public TrBuyRequestArticles Article
        {
            get => article; set
            {
                SetProperty(ref article, value);
                if (value is not null)
                {
                    // Each of these setters recomputes TotalPrice from partial state, so the
                    // explicit setFinalPrice at the end makes sure the last result uses all the
                    // copied values.
                    Price = value.Price;
                    Product = value.Product;
                    Unit = value.Unit;
                    // The tax flag is not stored on the article, so it is inferred from any
                    // positive Tax amount.
                    HasTax = value.Tax > 0;
                    // The editable quantity starts from what is still outstanding, not the
                    // originally requested amount. It is set before DiscountAmount so the derived
                    // DiscountPercent uses this row's quantity.
                    Quantity = value.Remain;
                    DiscountAmount = value.Discount;
                    setFinalPrice();
                }
            }
        }
        public DelegateCommand SubmitRowCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public ObservableCollection<TrUnits> Units { get; set; } = new ObservableCollection<TrUnits>();
        public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new ObservableCollection<TrPriceTypes>();
        public ObservableCollection<TrBuyRequestArticles> Articles { get; set; } = new ObservableCollection<TrBuyRequestArticles>();

        public BuyRequestItemsDViewModel(IProductService productService, IBuyService buyService)
        {
            this.productService = productService;
            this.buyService = buyService;
            SubmitRowCommand = new DelegateCommand(SubmitRow);
            SubmitCommand = new DelegateCommand(Submit);
        }

        private void Submit()
        {
            var parameters = new DialogParameters();
            // Quantity is overwritten with Remain for every article, edited or not, so the result
            // carries only what is still outstanding.
            Articles.ToList().ForEach(a => a.Quantity = a.Remain);
            parameters.Add("newArticles", Articles.Where(a => a.Quantity > 0));
            RequestClose.Invoke(new DialogResult(ButtonResult.OK, parameters));
        }

        private void SubmitRow()
        {
            if (Article is null)
                return;
            // Remain, not Quantity, receives the edited amount, which matches Submit copying
            // Remain into Quantity.
            Article.Remain = Quantity;
            // Tax is 6% and Avarez 3%, together the same 9% setFinalPrice uses. For example,
            // Quantity 10 and Price 100 give Tax 60, Avarez 30 and FinalPrice 1090 minus the
            // discount.
            Article.Tax = HasTax ? Quantity * Price * 0.06m : 0;
            Article.Avarez = HasTax ? Quantity * Price * 0.03m : 0;
            Article.Price = Price;
            Article.Discount = DiscountAmount;
            Article.TotalPrice = Quantity * Price;
            Article.FinalPrice = Quantity * Price + Article.Tax + Article.Avarez - DiscountAmount;
            var ar = Articles.ToList();
            // Single throws if no article or more than one article has this Id.
            ar[ar.IndexOf(ar.Single(a => a.Id == Article.Id))] = Article;
            // Clearing and re-adding the list makes bound views show the replaced item.
            Articles.Clear();
            Articles.AddRange(ar);
            FinalPrice = Articles.Sum(a => a.FinalPrice);
        }
        public string Title => "تبدیل درخواست به قبض انبار";
        public event Action<IDialogResult> RequestClose;
        public bool CanCloseDialog() => true;
        public void OnDialogClosed()
        {

        }


        /// <summary>
        /// The articles are loaded synchronously and FinalPrice is summed before the await, so the
        /// grid fills before the units arrive.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            var id = parameters.GetValue<int>("requestId");
            UId = parameters.GetValue<int>("requestUId");
            Articles.AddRange(buyService.GetRequestArticles(id));
            FinalPrice = Articles.Sum(a => a.FinalPrice);
            Units.AddRange((await productService.GetUnits()).Payload);
        }
        /// <summary>
        /// The discount is taken off after the 9% tax. For example, 10 × 100 with tax and a
        /// discount of 109 gives 1000 + 90 − 109 = 981.
        /// </summary>
        private void setFinalPrice()
        {
            TotalPrice = Quantity * Price;
            if (HasTax)
            {
                TotalPrice += TotalPrice * 0.09m;
            }
            TotalPrice -= DiscountAmount;
        }
        /// <summary>
        /// Converts between amount and percent in one direction only. For example, with Quantity
        /// 10, Price 100 and tax on, the base is 1090, so an amount of 109 sets the percent to 10.
        /// A zero base yields zero so there is no division by zero. The method returns false only
        /// when a call is already in progress.
        /// </summary>
        private bool SetDiscounts(bool fromAmount = false)
        {
            if (locker)
                return false;
            locker = true;

            // The percent is of the total before any discount; TotalPrice has the previous
            // discount already taken off.
            var total = HasTax ? Quantity * Price * 1.09m : Quantity * Price;
            if (fromAmount)
                DiscountPercent = total == 0 ? 0 : (DiscountAmount / total) * 100;
            else
                DiscountAmount = total == 0 ? 0 : total * (DiscountPercent / 100);
            setFinalPrice();
            locker = false;
            return true;
        }
    }
}
