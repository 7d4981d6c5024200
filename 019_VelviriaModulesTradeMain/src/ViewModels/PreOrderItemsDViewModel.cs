/*
 * Backs a dialog that edits the articles of one pre-order before they are returned to the caller.
 * On open, it loads the articles for the given pre-order id, plus the units. Selecting an Article
 * copies its values into editable fields. Changing quantity, price, tax or discount then
 * recomputes a preview in TotalPrice. SubmitRow writes the fields back into the selected article
 * and refreshes the list and the grand total. Submit copies each article's Remain into Quantity
 * and returns only those with a positive quantity under "newArticles".
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class PreOrderItemsDViewModel : BindableBase, IDialogAware
{
    private TrPreOrderArticles article;
    private TrProducts product;
    private TrUnits unit;

    private bool hasTax;
    private decimal price;
    private decimal discountAmount;
    private decimal totalPrice;
    private decimal discountPercent;
    private decimal quantity;
    private readonly IProductService productService;
    private readonly ISellService sellService;
    /// <summary>
    /// Guards SetDiscounts against re-entry; without it, setting DiscountPercent from inside would
    /// call SetDiscounts(false), which would set DiscountAmount and recurse back.
    /// </summary>
    private bool locker;
    private int uId;
    private decimal finalPrice;
    private bool showEditSection = true;

    public bool ShowEditSection { get => showEditSection; set => SetProperty(ref showEditSection, value); }

    public decimal FinalPrice { get => finalPrice; set => SetProperty(ref finalPrice, value); }
    public int UId { get => uId; set => SetProperty(ref uId, value); }
    /// <summary>
    /// Changing Quantity, Price or HasTax refreshes the preview but not the discount, so a discount
    /// entered as a percent keeps its old amount after the quantity changes.
    /// </summary>
    public decimal Quantity { get => quantity; set { SetProperty(ref quantity, value); setFinalPrice(); } }
    public decimal DiscountPercent { get => discountPercent; set { SetProperty(ref discountPercent, value); SetDiscounts(false); } }
    public decimal DiscountAmount { get => discountAmount; set { SetProperty(ref discountAmount, value); SetDiscounts(true); } }
    public decimal TotalPrice { get => totalPrice; set => SetProperty(ref totalPrice, value); }
    public decimal Price { get => price; set { SetProperty(ref price, value); setFinalPrice(); } }
    public bool HasTax { get => hasTax; set { SetProperty(ref hasTax, value); setFinalPrice(); } }
    public TrUnits Unit { get => unit; set => SetProperty(ref unit, value); }
    public ObservableCollection<TrUnits> Units { get; set; } = new ObservableCollection<TrUnits>();
    public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new ObservableCollection<TrPriceTypes>();
    public TrProducts Product
    {
        get => product; set
        {
            SetProperty(ref product, value);
            if (value != null)
            {
                PriceTypes.Clear();
                // Only customer-side prices are listed. Setting Product to null skips this block
                // and leaves the previous price types in place.
                PriceTypes.AddRange(Product?.ProductPrices.Where(a => a.PriceSide == PriceSides.Customer).Select(a => a.PriceType));
            }
        }
    }

    public TrPreOrderArticles Article
    {
        get => article;
        set
        {
            SetProperty(ref article, value);
            if (value != null)
            {
                // Articles flagged ShowPackage hide the edit section.
                ShowEditSection = !value.ShowPackage;
                Price = value.Price;
                Product = value.Product;
                Unit = value.Unit;
                // Only whether stored tax is positive is read back; SubmitRow recomputes tax from
                // its fixed rates.
                HasTax = value.Tax > 0;
                // Setting this also recalculates DiscountPercent from Quantity × Price at that
                // moment, before Quantity is set.
                DiscountAmount = value.Discount;
                // Remain, not Quantity, is loaded as the editable quantity, and SubmitRow writes
                // it back into Remain.
                Quantity = value.Remain;
                setFinalPrice();
            }
        }
    }

    public DelegateCommand SubmitRowCommand { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    public ObservableCollection<TrPreOrderArticles> Articles { get; set; } = new ObservableCollection<TrPreOrderArticles>();
    public PreOrderItemsDViewModel(IProductService productService, ISellService sellService)
    {
        this.productService = productService;
        this.sellService = sellService;
        SubmitRowCommand = new DelegateCommand(SubmitRow);
        SubmitCommand = new DelegateCommand(Submit);
    }

    private void Submit()
    {
        var res = new DialogParameters();
        // Every article's Quantity is overwritten with Remain, including rows never edited; rows
        // whose Remain is 0 or less are then left out.
        Articles.ToList().ForEach(a => a.Quantity = a.Remain);
        res.Add("newArticles", Articles.Where(a => a.Quantity > 0));
        RequestClose.Invoke(new DialogResult(ButtonResult.OK, res));
    }

    private void SubmitRow()
    {
        // With no article selected, nothing changes.
        if (Article == null)
            return;
        Article.Remain = Quantity;
        // Tax is 6% and Avarez is 3% of the undiscounted amount; for 2 × 100 they come to 12 and
        // 6.
        Article.Tax = HasTax ? Quantity * Price * (decimal).06 : 0;
        Article.Avarez = HasTax ? Quantity * Price * (decimal).03 : 0;
        Article.Price = Price;
        Article.Discount = DiscountAmount;
        Article.TotalPrice = Quantity * Price;
        // The discount is subtracted after tax, so with a discount of 18 the row above totals 200
        // + 12 + 6 − 18 = 200.
        Article.FinalPrice = Quantity * Price + Article.Tax + Article.Avarez - DiscountAmount;
        var temp = Articles.ToList();
        // Single throws if no article, or more than one, has the selected Id.
        temp[temp.IndexOf(temp.Single(a => a.Id == Article.Id))] = Article;
        // Clearing and re-adding the whole list makes the collection raise change notifications,
        // so bound views redraw the edited row.
        Articles.Clear();
        Articles.AddRange(temp);
        // The grand total is the sum of the stored FinalPrice of every article, edited or not.
        FinalPrice = Articles.Sum(a => a.FinalPrice);
    }

    #region IDialogAware Implementation
    public string Title => "تبدیل درخواست به قبض انبار";

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        var preOrderId = parameters.GetValue<int>("preOrderId");
        // The caller must supply both "preOrderId" and "preOrderUId"; the id selects the articles
        // and the UId is only shown.
        UId = parameters.GetValue<int>("preOrderUId");
        Articles.AddRange(await sellService.GetPreOrderArticles(preOrderId));
        // The first total comes from the FinalPrice values already stored on the loaded articles.
        FinalPrice = Articles.Sum(a => a.FinalPrice);
        Units.AddRange((await productService.GetUnits()).Payload);
    }

    #endregion IDialogAware Implementation

    /// <summary>
    /// This preview adds 9% when HasTax is set, as SubmitRow does. For example, 2 ×
    /// 100 with tax and no discount shows 218 here and stores 218.
    /// </summary>
    private void setFinalPrice()
    {
        TotalPrice = Quantity * Price;
        if (HasTax)
            TotalPrice += TotalPrice * (decimal).09;
        // The discount is taken off after the 9% is added, matching the order SubmitRow uses.
        TotalPrice -= DiscountAmount;
    }

    /// <summary>
    /// fromAmount: true means the amount changed and the percent follows; otherwise the percent
    /// drives the amount. With Quantity × Price 200, an amount of 20 gives 10%. A zero total forces the
    /// other field to 0.
    /// </summary>
    private void SetDiscounts(bool fromAmount)
    {
        if (locker == false)
        {
            locker = true;
            var baseTotal = Quantity * Price;
            if (fromAmount)
                DiscountPercent = baseTotal == 0 ? 0 : DiscountAmount / baseTotal * 100;
            else
                DiscountAmount = baseTotal == 0 ? 0 : baseTotal * (DiscountPercent / 100);
            // Runs after both discount fields agree, so the preview uses the final DiscountAmount.
            setFinalPrice();
            locker = false;
        }
    }
}
