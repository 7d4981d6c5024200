/*
 * Lists buy factors in the Havale status and lets the user open one in the buy order view. Refresh
 * asks the buy service for the factors, waits for the result on the calling thread, and then
 * replaces the contents of the bound BuyFactors collection. Editing passes the chosen factor's
 * BuyFactor to the order view under the "factor" navigation parameter. The navigation callbacks do
 * nothing, so the list fills only when Refresh runs.
 */
namespace Velviria.Modules.Trade.Main.ViewModels;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using Data.Service.Contracts;
using Velviria.Libs.Core.Helpers;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

class BuyHavaleConfirmListViewModel : ViewModelBase, INavigationAware
{
    private readonly IBuyService buyService;
    private readonly IRegionManager regionManager;
    private readonly IDialogService dialogService;
    private readonly ISharedAccountService accountService;
    private readonly ISharedFloatService floatService;
    private bool isLoaded = false;
    /// <summary>
    /// The ISharedAccountService argument is stored as accountService. Both commands are created
    /// here, so bindings find them as soon as the view model exists.
    /// </summary>
    public BuyHavaleConfirmListViewModel(IBuyService buyService, IRegionManager regionManager, IDialogService dialogService, ISharedAccountService docService, ISharedFloatService floatService)
    {
        Title = "لیست حواله خرید";
        this.buyService = buyService;
        this.regionManager = regionManager;
        this.dialogService = dialogService;
        accountService = docService;
        this.floatService = floatService;
        EditFactorCommand = new DelegateCommand<BuyFactorDto>(EditFactor);
        RefreshCommand = new DelegateCommand(Refresh);
    }

    private void Refresh()
    {
        // RunSync blocks until GetAllBuyFactors finishes. With no filterRequest set, the query
        // falls back to a request whose only criterion is Status = Havale.
        var s = AsyncHelpers.RunSync(() =>
        {
            if (filterRequest != null)
                return buyService.GetAllBuyFactors(filterRequest);
            return buyService.GetAllBuyFactors(new SellFactorFindRequest() { Status = SellFactorStatuses.Havale });
        });
        // The collection is cleared only after the service call returns, so a failing call leaves
        // the previous rows on screen.
        BuyFactors.Clear();
        BuyFactors.AddRange(s);
    }

    #region Bind Props



    private BuyFactorDto buyFactor;
    private SellFactorFindRequest filterRequest;

    public BuyFactorDto BuyFactor
    {
        get => buyFactor;
        set => SetProperty(ref buyFactor, value);
    }


    public ObservableCollection<BuyFactorDto> BuyFactors { get; set; } = new();
    public DelegateCommand<BuyFactorDto> EditFactorCommand { get; set; }
    public DelegateCommand RefreshCommand { get; set; }

    #endregion

    #region Commands/Methods

    private List<BuyFactorDto> factors = new List<BuyFactorDto>();




    private void LoadFactors(object obj)
    {
    }

    private void RemoveFactor(BuyFactorDto obj)
    {
        if (obj == null)
            return;
        // The confirmation shows the factor's UId. Only a Yes answer removes the accounting
        // document first and then the factor, and BuyFactors itself is not changed here.
        dialogService.ShowMessageDialog("هشدار", $"آیا از حذف فاکتور {obj.BuyFactor.UId} اطمینان دارید؟", r =>
       {
           if (r.Result == ButtonResult.Yes)
           {
               accountService.RemoveBuyDoc(obj.BuyFactor);
               buyService.RemoveBuyFactor(obj.BuyFactor);
           }
       });
    }

    private void EditFactor(BuyFactorDto obj)
    {
        if (obj == null)
            return;
        var nps = new NavigationParameters
        {
            { "factor", obj.BuyFactor }
        };
        // The completion callback only reads the result. Any data the order view gets comes
        // through the "factor" parameter.
        regionManager.RequestNavigate("ContentRegion", "BuyOrderView", r => { r.Result.GetValueOrDefault(); }, nps);
    }
    #endregion

    public override bool IsRepeat => false;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true lets Prism reuse this instance rather than create a new one on each
        // navigation here.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }
}
