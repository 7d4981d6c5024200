using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Elevator;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Projects.Elevator.Main.ViewModels
{
    /// <summary>
    /// Final registration of a service visit opened from the service list ("serviceId"). Each
    /// customer of the visit is marked done or not done with the visit's notes, its parts can be
    /// changed in the item-details dialog, and submitting stores the visit as Submitted with a sell
    /// factor for every customer that used parts.
    /// </summary>
    public class ElSubmitServiceViewModel : ViewModelBase, INavigationAware
    {
        private readonly IElevatorService service;
        private readonly ISharedAccountService accountService;
        private readonly ISharedTradeServices tradeService;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private ElService submittedService;

        public ElService SubmittedService
        {
            get { return submittedService; }
            set { SetProperty(ref submittedService, value); }
        }

        public ObservableCollection<ServiceItemDto> ServiceItems { get; set; } = new ObservableCollection<ServiceItemDto>();

        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand<ServiceItemDto> ShowServiceDetailCommand { get; set; }

        public ElSubmitServiceViewModel(IElevatorService service, ISharedAccountService accountService, ISharedTradeServices tradeService,
                                        IDialogService dialogService, IEventAggregator eventAggregator)
        {
            Title = "ثبت نهایی سرویس";
            SubmitCommand = new DelegateCommand(Submit);
            ShowServiceDetailCommand = new DelegateCommand<ServiceItemDto>(ShowServiceDetail);
            this.service = service;
            this.accountService = accountService;
            this.tradeService = tradeService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Same dialog as the add-service screen: the picked parts and the new description replace
        /// the row's ones.
        /// </summary>
        private void ShowServiceDetail(ServiceItemDto serviceItem)
        {
            if (serviceItem is null)
                return;

            DialogParameters parameters = new DialogParameters();
            parameters.Add("serviceItem", serviceItem);

            dialogService.ShowDialog("ElServiceItemDetailsView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var productArticles = r.Parameters.GetValue<List<TrSellFactorArticles>>("ProductArticles");
                    serviceItem.Products = productArticles.Select((a, i) => new ServiceItemProductDto(new ElServiceArticleProducts
                    {
                        Price = a.Price,
                        Product = a.Product,
                        ProductId = a.ProductId,
                        Quantity = a.Quantity,
                        Warehouse = a.Warehouse,
                        WarehouseId = a.WarehouseId,
                        Unit = a.Unit,
                        UnitId = a.UnitId,
                    }, i + 1)).ToList();
                    serviceItem.NewDesc = r.Parameters.GetValue<string>("NewDescription");
                    // Written back at the same index, so the grid row is refreshed in place.
                    ServiceItems[ServiceItems.IndexOf(serviceItem)] = serviceItem;
                }
            });
        }

        private async void Submit()
        {
            if (SubmittedService is null)
            {
                dialogService.ShowMessageDialog("هشدار", "خطا در ثبت نهایی، سرویس یافت نشد");
                return;
            }

            // The sell factor of each article before submission. UpdateService deletes the ones
            // that are no longer linked to their article.
            var serviceItemFactors = SubmittedService.Articles.ToDictionary(a => a.Id, a => a.SellFactorId);

            // Accounts and categories are needed only when some customer used parts.
            List<AccSelectedAccounts> selectedAccounts = null;
            List<TrCats> cats = null;
            if (ServiceItems.Any(a => a.Products != null && a.Products.Any()))
            {
                selectedAccounts = (await accountService.GetAllSelectedAccounts()).ToList();
                cats = tradeService.GetCats().ToList();
            }

            foreach (var item in ServiceItems)
            {
                var article = SubmittedService.Articles.First(a => a.Id == item.ServiceArticleId);
                article.IsDone = item.IsDone;
                article.Description = item.NewDesc;
                article.ArticleProducts = item.Products?.Select(a => a.Item).ToList();

                // A customer's parts are billed on a new sell factor; the previous one, if any, is
                // replaced. Without parts the article keeps no sell factor.
                article.SellFactorId = null;
                article.SellFactor = item.Products != null && item.Products.Any()
                    ? service.GenerateSellFactor(item, SubmittedService.Date, selectedAccounts, cats)
                    : null;
            }

            SubmittedService.Status = ElServiceStatuses.Submitted;
            SubmittedService = await service.UpdateService(SubmittedService, serviceItemFactors);

            dialogService.ShowMessageDialog("پیغام", "ثبت نهایی سرویس با موفقیت انجام شد");
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("ElSubmitServiceView");
        }

        /// <summary>
        /// A fresh view and view model for every navigation, so one screen holds one visit.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            var id = navigationContext.Parameters.GetValue<int>("serviceId");
            var loaded = await service.GetService(id);
            Title = $"ثبت نهایی سرویس {loaded.UId}";

            // One row per customer of the visit, with what was stored for it so far.
            var items = loaded.Articles.Select(a => new ServiceItemDto()
            {
                ServiceId = loaded.Id,
                ServiceArticleId = a.Id,
                Customer = a.Customer,
                DeviceItems = a.ArticleDevices.Select((x, z) => new ServiceDeviceItemDto(x.Device, z + 1)).ToList(),
                Products = a.ArticleProducts.Select((x, z) => new ServiceItemProductDto(x, z + 1)).ToList(),
                NewDesc = a.Description,
                IsDone = a.IsDone,
                SellFactor = a.SellFactor,
                HasSellFactor = a.SellFactorId.HasValue,
            }).ToList();

            // The contract covering the visit's day, as the add-service screen picks it.
            var personIds = items.Select(a => a.Customer.Id).ToList();
            var personContractDates = await service.GetPersonContractDates();
            var contractIds = personContractDates.Where(a => personIds.Contains(a.Key)).SelectMany(a => a.Value.Where(e => e.From <= loaded.Date && e.Until >= loaded.Date)).Select(a => a.ContractId).ToList();
            var activeContracts = await service.GetPersonContracts(contractIds);
            items.ForEach(a => a.ActiveContract = activeContracts.FirstOrDefault(x => x.PersonId == a.Customer.Id));

            ServiceItems.AddRange(items);
            SubmittedService = loaded;
        }
    }
}
