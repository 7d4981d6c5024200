/*
 * Lists sell factors and lets the user open one for editing or delete one after confirmation.
 * Refresh fills the bound SellFactors collection from the sell service. It uses filterRequest when
 * set, otherwise a request limited to the Peyment status. EditFactor hands a factor's SellFactor
 * to SellOrderView in ContentRegion through navigation parameters. RemoveFactor deletes the
 * matching account document and then the factor, but only when the user confirms.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using System.Collections.ObjectModel;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class HavaleConfirmListViewModel : ViewModelBase, INavigationAware
    {
        private readonly ISellService sellService;
        private readonly IRegionManager regionManager;
        private readonly IDialogService dialogService;
        private readonly ISharedAccountService accountService;
        private readonly ISharedFloatService floatService;
        private bool isLoaded;
        private SellFactorDto sellFactor;
        public SellFactorDto SellFactor
        {
            get { return sellFactor; }
            set { SetProperty(ref sellFactor, value); }
        }


        public DelegateCommand<SellFactorDto> EditFactorCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }

        /// <summary>
        /// Optional filter for Refresh; while it is null, Refresh builds a fresh request that keeps
        /// only factors with status Peyment.
        /// </summary>
        SellFactorFindRequest filterRequest;

        public ObservableCollection<SellFactorDto> SellFactors { get; set; } = new();
        List<SellFactorDto> factors = new();

        public HavaleConfirmListViewModel(ISellService sellService, IRegionManager regionManager,
            IDialogService dialogService, ISharedAccountService docService, ISharedFloatService floatService)
        {
            Title = "لیست حواله فروش";
            this.sellService = sellService;
            this.regionManager = regionManager;
            this.dialogService = dialogService;
            accountService = docService;
            this.floatService = floatService;
            EditFactorCommand = new(EditFactor);
            RefreshCommand = new(Refresh);
        }
        void Refresh()
        {
            // The asynchronous service call goes through AsyncHelpers.RunSync, so this synchronous
            // command handler can use the result directly.
            var factors = AsyncHelpers.RunSync(() =>filterRequest != null ? sellService.GetAllSellFactors(filterRequest)
                : sellService.GetAllSellFactors(new SellFactorFindRequest()
                {
                    Status = SellFactorStatuses.Peyment
                }));
            // Clearing before AddRange means each refresh replaces the shown list instead of
            // appending duplicates to it.
            SellFactors.Clear();
            SellFactors.AddRange(factors);
        }

        void LoadFactors(object obj)
        {

        }

        void RemoveFactor(SellFactorDto obj)
        {
            if (obj == null)
                return;
            // Deletion happens only inside the dialog callback, and only when the answer is Yes;
            // any other result leaves both records untouched.
            dialogService.ShowMessageDialog("هشدار", $"آیا از حذف فاکتور {obj.SellFactor.UId} اطمینان دارید؟", MessageDialogType.YesNo,
            (r) =>
            {
                if (r.Result == Prism.Services.Dialogs.ButtonResult.Yes)
                {
                    // The account document tied to the factor is removed first, then the factor
                    // itself through the sell service.
                    accountService.RemoveSellDoc(obj.SellFactor);
                    sellService.RemoveSellFactor(obj.SellFactor);
                }
            });
        }

        void EditFactor(SellFactorDto obj)
        {
            if (obj == null)
                return;
            NavigationParameters parameters = new();
            // The inner SellFactor entity, not the DTO wrapper, is sent under the key "factor".
            parameters.Add("factor", obj.SellFactor);
            regionManager.RequestNavigate("ContentRegion", "SellOrderView", r =>
            {
                var x = r.Result;
            }, parameters);
        }

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true lets Prism reuse this existing instance whenever the region navigates to
        /// this view again.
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
    }
}
