/*
 * Backs a paged buy-invoice list. The grid asks GetBuyFactorsCount for the total and GetBuyFactors
 * for each page window. The page just fetched is kept in factors, so SetSummaries can total the
 * grid's summary columns from it. RefreshCommand only raises a change notification named
 * RefreshFactors as a reload signal. The row commands either open a compare dialog for the chosen
 * invoice, or look up its commission document and send the content region to an editor for it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    internal class ArgonBuyListViewModel : ViewModelBase, INavigationAware
    {
        private readonly IArgonRepo argonRepo;
        private readonly IRegionManager regionManager;
        private readonly IDialogService dialogService;
        /// <summary>
        /// When it is non-null, every page fetch overwrites its Skip and Take, and the same object
        /// feeds the count query.
        /// </summary>
        private SellFactorFindRequest filterRequest;
        public override bool IsRepeat => false;
        private BuyFactorDto buyFactor;
        public BuyFactorDto BuyFactor
        {
            get { return buyFactor; }
            set { SetProperty(ref buyFactor, value); }
        }
        private bool isLoaded;
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand<BuyFactorDto> PlatformCompareCommand { get; set; }
        public DelegateCommand<BuyFactorDto> OpenCommissionDocCommand { get; set; }
        public ObservableCollection<BuyFactorDto> BuyFactors { get; set; } = new ObservableCollection<BuyFactorDto>();
        /// <summary>
        /// Holds only the most recently fetched page. GetBuyFactors clears and refills this same
        /// instance, so summary totals cover that page and not the whole result set.
        /// </summary>
        private List<BuyFactorDto> factors = new();
        public ObservableCollection<object> SelectedFactors { get; set; } = new ObservableCollection<object>();
        public ArgonBuyListViewModel(IArgonRepo argonRepo, IRegionManager regionManager, IDialogService dialogService)
        {
            Title = "لیست قبض خرید";
            this.argonRepo = argonRepo;
            this.regionManager = regionManager;
            this.dialogService = dialogService;
            // No property named RefreshFactors exists here, so the notification works only as a
            // reload signal to PropertyChanged subscribers.
            RefreshCommand = new DelegateCommand(() => RaisePropertyChanged("RefreshFactors"));
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            PlatformCompareCommand = new(PlatformCompare);
            OpenCommissionDocCommand = new(OpenCommissionDoc);
        }

        /// <summary>
        /// Uses the invoice's serial as the lookup key. When there is no result, a warning dialog
        /// is shown and no navigation happens.
        /// </summary>
        private async void OpenCommissionDoc(BuyFactorDto factor)
        {
            if (factor is null)
                return;
            var res = await argonRepo.GetCommissionDocUId(factor.BuyFactor.Serial);
            if (!res.HasValue)
            {
                dialogService.ShowMessageDialog("هشدار", "سند کمیسیون فروش فاکتور یافت نشد");
                return;
            }
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("isEdit", true);
            // res is nullable, and boxing it while it has a value stores the underlying value, so
            // the parameter carries the plain id.
            navigationParameters.Add("docUId", res);
            regionManager.RequestNavigate("ContentRegion", "AddDocView", navigationParameters);
        }

        private void PlatformCompare(BuyFactorDto factor)
        {
            if (factor is null)
                return;
            DialogParameters parameters = new DialogParameters();
            parameters.Add("factor", factor);
            // The null callback means the dialog's result is ignored.
            dialogService.ShowDialog("BuyFactorCompareDView", parameters, null);
        }

        /// <summary>
        /// Handles the grid's unbound summary row, and obj must be a GridUnBoundRowEventsArgs or
        /// the cast throws. Each known column mapping gets the sum over the current page, formatted
        /// with group separators and no decimals in the current culture. For example, TotalPrice
        /// values 1500 and 2500 give 4,000. Unknown columns are left unhandled.
        /// </summary>
        private void SetSummaries(object obj)
        {
            if (obj is null) return;
            GridUnBoundRowEventsArgs e = (GridUnBoundRowEventsArgs)obj;
            if (e.Column.MappingName == "TotalPrice")
            {
                e.Value = string.Format("{0:n0}", factors.Sum(a => a.TotalPrice));
                e.Handled = true;
            }
            else if (e.Column.MappingName == "FinalPrice")
            {
                e.Value = string.Format("{0:n0}", factors.Sum(a => a.FinalPrice));
                e.Handled = true;
            }
            else if (e.Column.MappingName == "BuyFactor.Discount")
            {
                e.Value = string.Format("{0:n0}", factors.Sum(a => a.BuyFactor.Discount));
                e.Handled = true;
            }
            else if (e.Column.MappingName == "BuyFactor.Cost")
            {
                e.Value = string.Format("{0:n0}", factors.Sum(a => a.BuyFactor.Cost));
                e.Handled = true;
            }
            else if (e.Column.MappingName == "BuyFactor.Extra")
            {
                e.Value = string.Format("{0:n0}", factors.Sum(a => a.BuyFactor.Extra));
                e.Handled = true;
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;
        public void OnNavigatedFrom(NavigationContext navigationContext) { }
        public void OnNavigatedTo(NavigationContext navigationContext) { }
        internal int GetBuyFactorsCount()
        {
            return argonRepo.GetAllBuyFactorsCount(filterRequest);
        }

        internal IEnumerable<BuyFactorDto> GetBuyFactors(int skip, int take)
        {
            // Blocks the calling thread until the repository task finishes, so the grid's
            // synchronous paging call gets a finished page.
            var res = AsyncHelpers.RunSync<IEnumerable<BuyFactorDto>>(() =>
            {
                if (filterRequest != null)
                {
                    filterRequest.Skip = skip;
                    filterRequest.Take = take;
                    return argonRepo.GetAllBuyFactors(filterRequest);
                }
                // Without a filter, a fresh request carrying only the page window is used.
                return argonRepo.GetAllBuyFactors(new SellFactorFindRequest { Skip = skip, Take = take });
            });
            factors.Clear();
            factors.AddRange(res);
            return factors;
        }
    }
}
