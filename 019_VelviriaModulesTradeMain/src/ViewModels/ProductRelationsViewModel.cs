/*
 * A navigable view model for the product-linking page. The constructor sets the page title and
 * wires one command. That command opens the dialog registered under the name
 * "ReceivePishgamanDView" through the dialog service. Because IsNavigationTarget always returns
 * true, navigating to this view reuses the existing instance instead of creating a new one.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Trade.Main.ViewModels;

class ProductRelationsViewModel : ViewModelBase, INavigationAware
{
    #region Fields

    private readonly IDialogService dialogService;
    private readonly IProductService productService;

    #endregion Fields

    #region Constructors

    public ProductRelationsViewModel(IProductService productService, IDialogService dialogService)
    {
        ReceivePishgamanCommand = new DelegateCommand(ReceivePishgaman);
        Title = "اتصال کالاها";
        this.productService = productService;
        this.dialogService = dialogService;
    }

    #endregion Constructors

    #region Methods

    private void ReceivePishgaman()
    {
        dialogService.ShowDialog("ReceivePishgamanDView");
    }

    private async void AddRelation()
    {
    }

    private async Task GetVitrinProducts()
    {
    }

    private async void ThirdPartySelect(string obj)
    {
    }

    #endregion Methods

    #region Properties

    public override bool IsRepeat => false;
    public DelegateCommand ReceivePishgamanCommand { get; set; }

    #endregion

    /// <summary>
    /// Returning true makes the region reuse this instance for every navigation request, whatever
    /// parameters the request carries.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
    }
}
