/*
 * Backs a paged list of platform sell factors with grid summary values, a comparison dialog and a
 * jump to each factor's commission document. GetSellFactorsCount fetches the total and
 * GetSellFactors(skip, take) fetches one page, both through filterRequest; each loaded page
 * replaces the factors buffer. SetSummaries totals columns over that buffer, so summary values
 * reflect only the last page fetched. OpenCommissionDoc looks up the document by the factor's
 * serial and either navigates ContentRegion to AddDocView in edit mode or shows a warning when no
 * document is found.
 */
using System.Collections.Generic;
using System.Linq;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;


namespace Velviria.Projects.Argon.Main.ViewModels;

[NavPage("ArgonSellFactor", "لیست فاکتور پلتفرم","لیست فاکتور پلتفرم","sales")]
internal class ArgonSellFactorListViewModel : ViewModelBase, INavigationAware
{
    #region Fields
    private readonly IArgonRepo argonRepo;
    private readonly IDialogService dialogService;
    private readonly IRegionManager regionManager;
    private bool isLoaded = false;
    #endregion

    #region Prop

    private ArgonSellFactorDto sellFactor;
    public ArgonSellFactorDto SellFactor
    {
        get => sellFactor;
        set => SetProperty(ref sellFactor, value);
    }

    #endregion

    #region Command

    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    public DelegateCommand<ArgonSellFactorDto> PlatformCompareCommand { get; set; }
    public DelegateCommand<ArgonSellFactorDto> OpenCommissionDocCommand { get; set; }

    #endregion

    /// <summary>
    /// When null, GetSellFactors builds a fresh request that carries only Skip and Take.
    /// </summary>
    private SellFactorFindRequest filterRequest;
    /// <summary>
    /// Last fetched page; SetSummaries reads it, and GetSellFactors returns it as the same list
    /// instance.
    /// </summary>
    private List<ArgonSellFactorDto> factors = new();

    public ArgonSellFactorListViewModel(IArgonRepo argonRepo ,IDialogService dialogService, IRegionManager regionManager)
    {
        Title = "لیست فاکتور پلتفرم";
        this.dialogService = dialogService;
        this.regionManager = regionManager;
        this.argonRepo = argonRepo;

        RefreshCommand = new DelegateCommand(Refresh);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        PlatformCompareCommand = new DelegateCommand<ArgonSellFactorDto>(PlatformCompare);
        OpenCommissionDocCommand = new DelegateCommand<ArgonSellFactorDto>(OpenCommissionDoc);

    }

    /// <summary>
    /// A null factor does nothing; a null document UId shows a warning dialog and skips navigation.
    /// </summary>
    private async void OpenCommissionDoc(ArgonSellFactorDto factor)
    {
        if(factor == null) return;

        var docUid = await argonRepo.GetCommissionDocUId(factor.SellFactor.Serial);

        if (docUid is null)
        {
            dialogService.ShowMessageDialog("هشدار", "سند کمیسیون فروش فاکتور یافت نشد");
            return;
        }

        NavigationParameters navigationParameters = new()
            {{ "isEdit", true}, { "docUId", docUid }};

       regionManager.RequestNavigate("ContentRegion", "AddDocView", navigationParameters);
    }

    private void PlatformCompare(ArgonSellFactorDto factor)
    {
        if(factor == null) return;

        var dialogParameters = new DialogParameters()
        {
            {"factor", factor}
        };

        dialogService.ShowDialog("SellFactorCompareDView", dialogParameters, null);
    }

    #region utilities

    internal int GetSellFactorsCount()
    {
        // Passes filterRequest unchanged, so the total uses the same filter as the pages.
        return argonRepo.GetAllSellFactorsCount(filterRequest);
    }
    internal IEnumerable<ArgonSellFactorDto> GetSellFactors(int skip, int take)
    {
        // RunSync blocks until the repository task finishes; the lambda returns that task directly
        // rather than awaiting it.
        var res = AsyncHelpers.RunSync<IEnumerable<ArgonSellFactorDto>>(() =>
        {
            if (filterRequest != null)
            {
                // Skip and Take are written into the shared request, so it holds the paging of the
                // most recent call.
                filterRequest.Skip = skip;
                filterRequest.Take = take;
                return argonRepo.GetAllSellFactors(filterRequest);
            }

            return argonRepo.GetAllSellFactors(new SellFactorFindRequest()
            {
                Skip = skip, Take = take
            });
        });

        factors.Clear();
        factors.AddRange(res);

        return factors;
    }
    #endregion

    private void Refresh()
    {
        // RefreshFactors names no property here; it only signals PropertyChanged listeners.
        RaisePropertyChanged("RefreshFactors");
    }

    /// <summary>
    /// Receives grid unbound-row event args; a null argument is ignored, and columns other than the
    /// five matched below are left unhandled.
    /// </summary>
    private void SetSummaries(object obj)
    {
        if(obj == null) return;

        // The cast throws if obj is of any other type.
        var args = (GridUnBoundRowEventsArgs)obj;
        if (args.Column.MappingName == "TotalPrice")
        {
            // Sums over the loaded page and formats with n0, so TotalPrice values 1500 and 2500
            // give 4,000 in a culture that uses comma separators. Handled marks the value as
            // supplied here.
            args.Value = $"{ factors.Sum(a => a.TotalPrice) :n0}";
            args.Handled = true;
        }

        else if (args.Column.MappingName == "FinalPrice")
        {
            args.Value = $"{ factors.Sum(a => a.FinalPrice) :n0}";
            args.Handled = true;
        }

        else if (args.Column.MappingName == "SellFactor.Discount")
        {
            // Dotted mapping names read fields of the inner SellFactor of each row.
            args.Value = $"{ factors.Sum(a => a.SellFactor.Discount) :n0}";
            args.Handled = true;
        }

        else if (args.Column.MappingName == "SellFactor.Cost")
        {
            args.Value = $"{ factors.Sum(a => a.SellFactor.Cost) :n0}";
            args.Handled = true;
        }

        else if (args.Column.MappingName == "SellFactor.Extra")
        {
            args.Value = $"{ factors.Sum(a => a.SellFactor.Extra) :n0}";
            args.Handled = true;
        }

    }

    #region INavigation

    /// <summary>
    /// Returning true lets Prism reuse this instance on later navigation to its view.
    /// </summary>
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
}
