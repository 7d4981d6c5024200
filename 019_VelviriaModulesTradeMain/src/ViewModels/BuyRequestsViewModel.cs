/*
 * A screen lists buy requests, split into uncomplete ones (at least one article with Remain above
 * zero) and complete ones. The list is loaded once on a background thread, and the results are put
 * into the bound collections on the UI thread. allUncompleteRequests is the full uncomplete set.
 * UncompleteRequestType filters it into UncompleteRequests. Published events add a request or
 * trigger a full reload. Converting a request opens the item dialog, and on OK the screen
 * navigates to the order view with the chosen articles.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using Velviria.Modules.Trade.Data.Service.Contracts;
using System;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Events;
using System.Linq;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Base;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;

namespace Velviria.Modules.Trade.Main.ViewModels
{

    internal class BuyRequestsViewModel : ViewModelBase, INavigationAware
    {

        /// <summary>
        /// The setter rebuilds UncompleteRequests even when the value is unchanged, because
        /// SetProperty's result is ignored; the reload relies on this to refill the list. Clear
        /// means every article is untouched (Remain equals Quantity) and the request has not
        /// expired. Naqes means at least one article is partly used and the request has not
        /// expired. Expired filters on the date alone. A null value leaves the list as it is.
        /// </summary>
        public UncompleteRequestTypes? UncompleteRequestType
        {
            get => uncompleteRequestType;
            set
            {
                _ = SetProperty(ref uncompleteRequestType, value);
                if (value.HasValue)
                {
                    UncompleteRequests.Clear();
                    switch (value)
                    {
                        case UncompleteRequestTypes.Clear:
                            // DateTime.Now is read at filtering time, so a request can move to
                            // Expired only when a filter is applied again.
                            UncompleteRequests.AddRange(allUncompleteRequests.Where(a => a.BuyRequest.BuyRequestArticles.All(x => x.Remain == x.Quantity) && a.BuyRequest.ExpireDate >= DateTime.Now));
                            break;
                        case UncompleteRequestTypes.Naqes:
                            UncompleteRequests.AddRange(allUncompleteRequests.Where(a => a.BuyRequest.BuyRequestArticles.Any(x => x.Remain != x.Quantity) && a.BuyRequest.ExpireDate >= DateTime.Now));
                            break;
                        case UncompleteRequestTypes.Expired:
                            UncompleteRequests.AddRange(allUncompleteRequests.Where(a => a.BuyRequest.ExpireDate < DateTime.Now));
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        private bool loaded;
        private readonly IRegionManager regionManager;
        private readonly IBuyService buyService;
        private readonly IDialogService dialogService;
        private BuyRequestDto request;
        /// <summary>
        /// Starts as Clear so the first load shows untouched, unexpired requests.
        /// </summary>
        private UncompleteRequestTypes? uncompleteRequestType = UncompleteRequestTypes.Clear;
        private List<BuyRequestDto> allUncompleteRequests = new();

        public BuyRequestDto UncompleteRequest { get => request; set => SetProperty(ref request, value); }
        public DelegateCommand AddRequestCommand { get; set; }
        public DelegateCommand ConvertToBuyFactorCommand { get; set; }
        public DelegateCommand<object> SetRequestTypesCommand { get; set; }
        public ObservableCollection<BuyRequestDto> UncompleteRequests { get; set; } = new ObservableCollection<BuyRequestDto>();
        public ObservableCollection<BuyRequestDto> CompleteRequests { get; set; } = new ObservableCollection<BuyRequestDto>();
        public DelegateCommand ShowRequestStatusCommand { get; set; }

        public BuyRequestsViewModel(IRegionManager regionManager, IBuyService buyService, IDialogService dialogService, IEventAggregator eventAggregator)
        {
            AddRequestCommand = new DelegateCommand(AddRequest);
            ConvertToBuyFactorCommand = new DelegateCommand(ConvertToBuyFactor);
            ShowRequestStatusCommand = new DelegateCommand(ShowRequestStatus);
            SetRequestTypesCommand = new DelegateCommand<object>(SetRequestTypes);
            Title = "درخواست های خرید";
            this.regionManager = regionManager;
            this.buyService = buyService;
            this.dialogService = dialogService;
            eventAggregator.GetEvent<AddBuyRequestEvent>().Subscribe(HandleAddRequest);
            eventAggregator.GetEvent<UpdateBuyRequestEvent>().Subscribe(HandleUpdateBuyRequest);
        }

        private void HandleUpdateBuyRequest(int obj)
        {
            // Unlike OnNavigatedTo, this reloads even after the first load has run.
            var backgroundThread = new Thread(RunBackgroundInitializations);
            backgroundThread.Start();
            loaded = true;
        }

        private void SetRequestTypes(object obj)
        {
            // A null parameter counts as 0, so it selects Clear. Text that is not numeric makes
            // int.Parse throw, and numbers other than 0–2 change nothing.
            switch (int.Parse(obj?.ToString() ?? "0"))
            {
                case 0:
                    UncompleteRequestType = UncompleteRequestTypes.Clear;
                    break;
                case 1:
                    UncompleteRequestType = UncompleteRequestTypes.Naqes;
                    break;
                case 2:
                    UncompleteRequestType = UncompleteRequestTypes.Expired;
                    break;
                default:
                    break;
            }
        }

        private void HandleAddRequest(BuyRequestDto obj)
        {
            // The request always joins the full set but is shown only under the Clear filter.
            // Under the other filters it appears once a filter is applied again.
            allUncompleteRequests.Add(obj);
            if (UncompleteRequestType == UncompleteRequestTypes.Clear)
            {
                UncompleteRequests.Add(obj);
            }
        }

        private void ShowRequestStatus()
        {
            if (UncompleteRequest is null)
                return;
            DialogParameters parameters = new();
            // request is the backing field of UncompleteRequest, so it holds the same selection
            // checked above.
            parameters.Add("requestId", request.BuyRequest.Id);
            dialogService.ShowDialog("RequestStatusDView", parameters, null);
        }

        public enum UncompleteRequestTypes { Clear, Naqes, Expired }
        private void ConvertToBuyFactor()
        {
            if (UncompleteRequest is null)
                return;
            // Requests whose FinalPrice exceeds the current user's role credit are rejected before
            // the dialog opens.
            if (UncompleteRequest.FinalPrice > ConstValues.User.Role.ApproveBuyRequestCredit)
            {
                dialogService.ShowMessageDialog("هشدار", "امکان تبدیل این درخواست به قبض خرید با توجه به اعتبار نقش شما وجود ندارد");
                return;
            }
            DialogParameters parameters = new();
            parameters.Add("requestId", UncompleteRequest.BuyRequest.Id);
            // The dialog reads these two keys as "requestId" and "requestUId" in OnDialogOpened.
            parameters.Add("requestUId", UncompleteRequest.BuyRequest.UId);
            dialogService.ShowDialog("BuyRequestItemsDView", parameters, (r) =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    // This is the sequence the dialog passes, containing only articles with a
                    // positive quantity.
                    var newArticles = r.Parameters.GetValue<IEnumerable<TrBuyRequestArticles>>("newArticles");
                    NavigationParameters navparameters = new();
                    navparameters.Add("request", UncompleteRequest.BuyRequest);
                    navparameters.Add("requestArticles", newArticles);
                    regionManager.RequestNavigate("ContentRegion", "BuyOrderView", navparameters);
                }
            });
        }


        private void AddRequest()
        {
            // Access needs the AddBuyRequest permission among the current role's permissions.
            if (!ConstValues.User.Role.RolePermissions.Any(a => a.Permission.PermissionEnum == PermissionEnums.AddBuyRequest))
            {
                dialogService.ShowMessageDialog("هشدار", "شما مجوز لازم برای دسترسی به این بخش را ندارید");
                return;
            }
            regionManager.RequestNavigate("ContentRegion", "AddBuyRequestView");
        }

        public override bool IsRepeat => true;

        /// <summary>
        /// Returning true lets the region reuse this instance, which keeps the loaded flag and the
        /// lists across navigations.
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
            if (!loaded)
            {
                // loaded is set on the calling thread right after the thread starts, so navigating
                // back does not start a second load.
                var backgroundThread = new Thread(RunBackgroundInitializations);
                backgroundThread.Start();
                loaded = true;
            }

        }
        private void RunBackgroundInitializations()
        {
            List<BuyRequestDto> allReqs;
            try
            {
                allReqs = buyService.GetBuyRequests().ToList();
            }
            catch (Exception)
            {
                // Dispatcher.Invoke runs the message on the UI thread. On failure the lists keep
                // their previous contents.
                Application.Current.Dispatcher.Invoke(() => dialogService.ShowMessageDialog("هشدار", "خطا در بارگذاری درخواست های خرید"));
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Bound ObservableCollections must be changed on the UI thread, so the whole
                // rebuild runs inside Dispatcher.Invoke.
                allUncompleteRequests.Clear();
                UncompleteRequests.Clear();
                CompleteRequests.Clear();
                // The two conditions are exact complements, so each request lands in exactly one
                // list. A request with no articles counts as complete, because All is true on an
                // empty set.
                allUncompleteRequests.AddRange(allReqs.Where(a => !a.BuyRequest.BuyRequestArticles.All(x => x.Remain <= 0)));
                // Assigning Clear runs the setter's filter and refills UncompleteRequests from the
                // rebuilt set.
                UncompleteRequestType = UncompleteRequestTypes.Clear;
                CompleteRequests.AddRange(allReqs.Where(a => a.BuyRequest.BuyRequestArticles.All(x => x.Remain <= 0)));
            });
        }
    }
}
