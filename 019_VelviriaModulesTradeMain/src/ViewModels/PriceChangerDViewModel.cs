/*
 * A dialog that raises or lowers product prices in bulk by a percentage. When the dialog opens, it
 * loads all products, price types and categories from the product service. Picking a category
 * fills Products. The add commands copy products into SelectedProducts and skip any whose Id is
 * already there. Every change to SelectedProducts recomputes which price types are offered. Submit
 * checks the inputs, sends the change to the service and closes the dialog.
 */
using System.Collections.ObjectModel;
using Velviria.Models.Entities;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Trade.Main.ViewModels;

class PriceChangerDViewModel : BindableBase, IDialogAware
{
    #region Fields

    private readonly IProductService productService;
    private readonly IDialogService dialogService;
    private IEnumerable<TrProducts> allProducts;

    private bool isInc = true;
    private bool isSell = true;
    private bool isBuy = true;
    private TrCats cat;
    private IEnumerable<TrPriceTypes> allPriceTypes;
    private TrPriceTypes priceType;
    private int percent;
    private TrProducts selectedProduct;
    #endregion

    #region Properties

    public bool IsSell
    {
        get => isSell;
        set => SetProperty(ref isSell, value);
    }

    public bool IsBuy
    {
        get => isBuy;
        set => SetProperty(ref isBuy, value);
    }

    public TrProducts SelectedProduct
    {
        get => selectedProduct;
        set => SetProperty(ref selectedProduct, value);
    }

    public int Percent
    {
        get => percent;
        set => SetProperty(ref percent, value);
    }

    public bool IsInc
    {
        get => isInc;
        set => SetProperty(ref isInc, value);
    }

    public TrPriceTypes PriceType
    {
        get => priceType;
        set => SetProperty(ref priceType, value);
    }

    public TrCats Cat
    {
        get => cat;
        set
        {
            // Products is rebuilt from allProducts, which is filled only in OnDialogOpened. Each
            // pick replaces the list, and a null category leaves it empty.
            SetProperty(ref cat, value);
            Products.Clear();
            if (value is not null)
                Products.AddRange(allProducts.Where(a => a.CatId == value.Id));
        }
    }

    public ObservableCollection<TrCats> Cats { get; set; } = new();
    public ObservableCollection<TrProducts> Products { get; set; } = new();

    /// <summary>
    /// Holds untyped items. AddProducts casts each one to TrProducts, so nothing else may be placed
    /// here.
    /// </summary>
    public ObservableCollection<object> ChoosenProducts { get; set; } = new();

    public DelegateCommand AddProductsCommand { get; set; }
    public DelegateCommand AddAllProductsCommand { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand RemoveSelectedProductCommand { get; set; }
    public ObservableCollection<TrProducts> SelectedProducts { get; set; } = new();
    public ObservableCollection<TrPriceTypes> PriceTypes { get; set; } = new();

    #endregion

    public PriceChangerDViewModel(IProductService productService, IDialogService dialogService)
    {
        this.productService = productService;
        this.dialogService = dialogService;

        AddProductsCommand = new(AddProducts);
        AddAllProductsCommand = new(AddAllProducts);
        SubmitCommand = new(Submit);
        RemoveSelectedProductCommand = new(RemoveSelectedProduct);
        // This subscription keeps PriceTypes matched to the selection after each add, remove or
        // clear.
        SelectedProducts.CollectionChanged += ChoosenProducts_CollectionChanged;
    }

    #region Methods
    private void RemoveSelectedProduct()
    {
        if (SelectedProduct is null) return;
        SelectedProducts.Remove(SelectedProduct);
    }

    private async void Submit()
    {
        // A zero percent counts as missing input, and at least one of buy or sell prices must be
        // chosen.
        if (PriceType is null || Percent == 0 || (!IsBuy && !IsSell))
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
            return;
        }

        // The message and the close run only after the service call has finished.
        await productService.ChangeProductPrices(SelectedProducts, PriceType.Id, IsInc, Percent, IsBuy, IsSell);
        dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
        // Closing with Yes tells the caller that prices were changed.
        RequestClose(new DialogResult(ButtonResult.Yes));
    }

    private void ChoosenProducts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        PriceTypes.Clear();

        // Only price types that every selected product already has a price for are kept. For
        // example, if product A has types 1 and 2 and product B has only type 2, just type 2
        // remains. With an empty selection, All is true, so every type is listed.
        PriceTypes.AddRange(allPriceTypes
            .Where(x => SelectedProducts.All(z => z.ProductPrices.Any(y => y.PriceTypeId == x.Id))));
    }

    private void AddAllProducts()
    {
        if (Products.Any())
        {
            // Only products shown for the current category are added, and those already selected
            // by Id are skipped.
            SelectedProducts.AddRange(Products.Where(a=>!SelectedProducts.Any(x=>x.Id==a.Id)));
        }
    }

    private void AddProducts()
    {
        if (!ChoosenProducts.Any())
        {
            return;
        }

        SelectedProducts.AddRange(ChoosenProducts.Cast<TrProducts>().Where(x=>!SelectedProducts.Any(z=>z.Id==x.Id)));
        // The picked items are cleared afterwards, so running the command again does not re-add
        // them.
        ChoosenProducts.Clear();
    }

    #endregion

    #region IDialog

    public string Title => "اصلاح گروهی قیمت کالاها";
    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        // These loads must finish before a category is chosen, because the Cat setter filters
        // allProducts.
        allProducts = await productService.GetSimpleProducts();
        allPriceTypes = (await productService.GetPriceTypes()).Payload;
        Cats.AddRange(productService.GetCats());
    }

    #endregion
}
