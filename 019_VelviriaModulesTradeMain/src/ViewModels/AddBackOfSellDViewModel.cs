using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Models.Entities;

namespace Velviria.Modules.Trade.Main.ViewModels;

// Takes the returned quantity of one sold line; price, discount, tax and avarez follow the sold line in proportion.
internal class AddBackOfSellDViewModel : BindableBase, IDialogAware
{
    private TrSellFactorArticles article;
    private decimal allowedQuantity;
    private decimal quantity;
    private string status;

    public AddBackOfSellDViewModel()
    {
        SubmitCommand = new DelegateCommand(Submit);
    }

    public string ProductName => article?.Product?.Name;
    public decimal AllowedQuantity { get => allowedQuantity; set => SetProperty(ref allowedQuantity, value); }
    public decimal Quantity { get => quantity; set => SetProperty(ref quantity, value); }
    public string Status { get => status; set => SetProperty(ref status, value); }
    public DelegateCommand SubmitCommand { get; }
    public string Title => "برگشت از فروش";
    public event Action<IDialogResult> RequestClose;

    private void Submit()
    {
        if (Quantity <= 0 || Quantity > AllowedQuantity)
        {
            Status = $"مقدار باید بیشتر از صفر و حداکثر {AllowedQuantity} باشد";
            return;
        }
        var share = article.Quantity == 0 ? 0 : Quantity / article.Quantity;
        var bos = new TrBackOfSellArticles
        {
            SellFactorArticleId = article.Id,
            SellFactorArticle = article,
            Quantity = Quantity,
            Price = article.Price,
            TotalPrice = Quantity * article.Price,
            Discount = Math.Round(article.Discount * share, 2),
            Tax = Math.Round(article.Tax * share, 2),
            Avarez = Math.Round(article.Avarez * share, 2),
        };
        bos.FinalPrice = bos.TotalPrice - bos.Discount + bos.Tax + bos.Avarez;
        RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, new DialogParameters { { "bos", bos } }));
    }

    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }
    public void OnDialogOpened(IDialogParameters parameters)
    {
        article = parameters.GetValue<TrSellFactorArticles>("article");
        AllowedQuantity = parameters.GetValue<decimal>("allowedQuantity");
        Quantity = AllowedQuantity;
        RaisePropertyChanged(nameof(ProductName));
    }
}
