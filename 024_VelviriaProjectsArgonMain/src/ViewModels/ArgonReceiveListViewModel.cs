/*
 * Backs a paged list of receives. GetReceivesCount gives the total and GetReceives(skip, take)
 * fetches one page, both through the same filterRequest. Refresh only raises a change notification
 * named RefreshFactors and leaves any reload to its listeners. PlatformCompare opens a comparison
 * dialog with the chosen receive under the key receive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Argon.Main.ViewModels;

[NavPage("ArgonReceive", "لیست دریافت ها", "لیست دریافت ها", "sales")]

internal class ArgonReceiveListViewModel : ViewModelBase, INavigationAware
{
    #region Prop

    private ReceiveDto receive;
    public ReceiveDto Receive
    {
        get => receive;
        set => SetProperty(ref receive, value);
    }

    #endregion

    #region Field

    private readonly IArgonRepo argonRepo;
    private readonly IRegionManager regionManager;
    private readonly IDialogService dialogService;
    private readonly ISharedAccountService accountService;

    /// <summary>
    /// Shared by the count and page queries; GetReceives overwrites its Skip and Take on every
    /// call.
    /// </summary>
    private FindRequest filterRequest = new();

    /// <summary>
    /// Reused buffer for the current page. GetReceives returns this same list, so a result returned
    /// earlier changes when the next page loads.
    /// </summary>
    private List<ReceiveDto> receives = new();

    #endregion

    #region command
    public DelegateCommand RefreshCommand { get; set; }

    public ObservableCollection<ReceiveDto> Receives { get; set; } = new();

    public DelegateCommand<ReceiveDto> PlatformCompareCommand { get; set; }

    #endregion

    public ArgonReceiveListViewModel(IArgonRepo argonRepo, IRegionManager regionManager, IDialogService dialogService,
        ISharedAccountService accountService)
    {
        RefreshCommand = new DelegateCommand(Refresh);
        PlatformCompareCommand = new DelegateCommand<ReceiveDto>(PlatformCompare);
        Title = "لیست دریافت ها";
        this.argonRepo = argonRepo;
        this.regionManager = regionManager;
        this.dialogService = dialogService;
        this.accountService = accountService;
    }

    private void PlatformCompare(ReceiveDto receive)
    {
        // A null receive opens no dialog.
        if (receive == null) return;

        var dialogParameters = new DialogParameters()
        {
            {"receive", receive}
        };

        dialogService.ShowDialog("ReceiveCompareDView", dialogParameters, null);
    }

    private async void Refresh()
    {
        // RefreshFactors names no property of this class, so the event acts only as a signal to
        // PropertyChanged listeners.
        RaisePropertyChanged("RefreshFactors");
    }

    #region INavigation

    public override bool IsRepeat => false;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }

    #endregion

    #region utilities

    internal int GetReceivesCount()
    {
        return argonRepo.GetReceivesCount(filterRequest);
    }

    internal IEnumerable<ReceiveDto> GetReceives(int skip, int take)
    {
        // RunSync blocks the calling thread until the repository call finishes, which gives a
        // synchronous page fetch.
        var res = AsyncHelpers.RunSync<IEnumerable<ReceiveDto>>(async () =>
               {
            // When a filter is present, its paging fields are set in place; otherwise a fresh
            // request carries only skip and take.
            if (filterRequest != null)
            {
                filterRequest.Skip = skip;
                filterRequest.Take = take;
                return await argonRepo.GetReceives(filterRequest);
            }

            return await argonRepo.GetReceives(new FindRequest()
            {
                Skip = skip, Take = take
            });
        });

        receives.Clear();
        receives.AddRange(res);

        return receives;
    }

    #endregion
    
}
