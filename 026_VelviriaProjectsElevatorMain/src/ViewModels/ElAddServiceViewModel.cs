/*
 * This view model drives a screen that assembles a service record from a list of customers, either
 * as a new record or by editing a stored one. OnNavigatedTo loads the persons, servicemen, person
 * groups and per-person contract date ranges; in edit mode it also rebuilds ServiceItems from the
 * stored service's articles. FilterCustomers fills FilteredCustomers from those cached lists
 * according to CustomerFilterType and Date. AddSelectedCustomers moves the ticked customers into
 * ServiceItems, adding contract, latest-service and device data, and Submit turns ServiceItems
 * into articles and saves them. allPersons and personContractDates are only set in OnNavigatedTo,
 * so the filter and add commands need navigation to have finished first.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Models.Enums;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.ViewModels
{
    /// <summary>
    /// Implements INavigationAware so Prism passes the navigation parameters that pick the mode.
    /// Because IsNavigationTarget returns false, each navigation gets a new instance with empty
    /// collections.
    /// </summary>
    public class ElAddServiceViewModel : ViewModelBase, INavigationAware
    {
        private int uId;
        private string description;
        private CustomerFilterTypes customerFilterType;
        private ElPersonGroup customerGroup;
        private bool justWithActiveContractCustomers;
        private ServiceItemDto serviceItem;
        private readonly IElevatorService service;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Reference day for the whole screen: contract ranges are tested against it and the latest
        /// service articles are fetched relative to it.
        /// </summary>
        private DateTime date = DateTime.Now;
        private ElServiceman serviceman;
        /// <summary>
        /// Filled from GetFullPersons in OnNavigatedTo and used as the source for the contract and
        /// group filters; it stays null until then.
        /// </summary>
        private IEnumerable<FloatPersons> allPersons;
        /// <summary>
        /// Keyed by person id; each range has From, Until and ContractId. A person counts as under
        /// contract on a day when From &lt;= day &lt;= Until, with both ends inclusive.
        /// </summary>
        private Dictionary<int, List<DateRange>> personContractDates;
        /// <summary>
        /// Moves through 0, 25, 50, 75 and 100 as AddSelectedCustomers finishes each awaited step.
        /// </summary>
        private int fillCustomersProgress;
        /// <summary>
        /// OnNavigatedTo writes this field directly rather than the property, so no change
        /// notification is raised when edit mode is entered.
        /// </summary>
        private bool isEdit;
        /// <summary>
        /// The entity loaded for editing; Submit changes it in place and saves it, so it keeps its
        /// original UId and Status.
        /// </summary>
        private ElService editedService;

        public bool IsEdit
        {
            get { return isEdit; }
            set { SetProperty(ref isEdit, value); }
        }

        public int FillCustomersProgress
        {
            get { return fillCustomersProgress; }
            set { SetProperty(ref fillCustomersProgress, value); }
        }

        public ElPersonGroup CustomerGroup
        {
            get { return customerGroup; }
            set { SetProperty(ref customerGroup, value); }
        }

        public ElServiceman Serviceman
        {
            get { return serviceman; }
            set { SetProperty(ref serviceman, value); }
        }

        public ServiceItemDto ServiceItem
        {
            get { return serviceItem; }
            set { SetProperty(ref serviceItem, value); }
        }

        public bool JustWithActiveContractCustomers
        {
            get { return justWithActiveContractCustomers; }
            set { SetProperty(ref justWithActiveContractCustomers, value); }
        }

        public CustomerFilterTypes CustomerFilterType
        {
            get { return customerFilterType; }
            set { SetProperty(ref customerFilterType, value); }
        }

        public int UId
        {
            get { return uId; }
            set { SetProperty(ref uId, value); }
        }

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        public ObservableCollection<ElPersonGroup> CustomerGroups { get; set; } = new ObservableCollection<ElPersonGroup>();
        public ObservableCollection<CustomerDto> FilteredCustomers { get; set; } = new ObservableCollection<CustomerDto>();
        public ObservableCollection<ServiceItemDto> ServiceItems { get; set; } = new ObservableCollection<ServiceItemDto>();
        public ObservableCollection<ElServiceman> Servicemen { get; set; } = new ObservableCollection<ElServiceman>();

        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand FilterCustomersCommand { get; set; }
        public DelegateCommand<CustomerDto> AddCustomerToListCommand { get; set; }
        public DelegateCommand AddSelectedCustomersCommand { get; set; }
        public DelegateCommand<ServiceItemDto> ShowServiceDetailCommand { get; set; }

        public ElAddServiceViewModel(IElevatorService service, IDialogService dialogService, IEventAggregator eventAggregator)
        {
            SubmitCommand = new DelegateCommand(Submit);
            FilterCustomersCommand = new DelegateCommand(FilterCustomers);
            AddCustomerToListCommand = new DelegateCommand<CustomerDto>(AddCustomerToList);
            this.service = service;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            ShowServiceDetailCommand = new DelegateCommand<ServiceItemDto>(ShowServiceDetail);
            AddSelectedCustomersCommand = new DelegateCommand(AddSelectedCustomers);
        }

        /// <summary>
        /// Opens the item detail dialog and writes the result back only when the dialog closes with
        /// Yes. The item's product list is replaced by the returned articles, numbered from 1, so
        /// three returned articles become rows 1, 2 and 3.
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
                    var newDescription = r.Parameters.GetValue<string>("NewDescription");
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
                    serviceItem.NewDesc = newDescription;
                    // The item is found by customer id, and First throws if no item has that id.
                    // Assigning to an ObservableCollection index raises a Replace notification, so
                    // bound views refresh even when the slot gets the same instance.
                    ServiceItems[ServiceItems.IndexOf(ServiceItems.First(a => a.Customer.Id == serviceItem.Customer.Id))] = serviceItem;
                    ServiceItems[ServiceItems.IndexOf(ServiceItems.First(a => a.Customer.Id == serviceItem.Customer.Id))].NewDesc = newDescription;
                }
            });
        }

        /// <summary>
        /// Does nothing unless at least one filtered customer is ticked. The three service calls
        /// run one after another, and the progress value is updated after each one.
        /// </summary>
        private async void AddSelectedCustomers()
        {
            if (!FilteredCustomers.Any(a => a.IsSelected))
                return;

            FillCustomersProgress = 0;
            var personIds = FilteredCustomers.Where(a => a.IsSelected).Select(a => a.Item.Id).ToList();
            // Collects every contract whose range covers Date for the selected persons. For
            // example, ranges Jan–Jun (contract 3) and Jul–Dec (contract 4) with Date in March
            // give [3]. A missing person id simply contributes nothing.
            var contractIds = personContractDates.Where(a => personIds.Contains(a.Key)).SelectMany(a => a.Value.Where(e => e.From <= Date && e.Until >= Date)).Select(a => a.ContractId).ToList();
            var latestArticles = await service.GetLatestServiceArticles(personIds, Date);
            FillCustomersProgress = 25;
            var activeContracts = await service.GetPersonContracts(contractIds);
            FillCustomersProgress = 50;
            var personDevices = await service.GetPersonDevices(personIds);
            FillCustomersProgress = 75;
            // Each new item takes the first contract and the first latest article that match its
            // person id, plus all of that person's devices with their existing row numbers.
            ServiceItems.AddRange(FilteredCustomers.Where(a => a.IsSelected).Select(a => new ServiceItemDto()
            {
                ActiveContract = activeContracts.FirstOrDefault(x => x.PersonId == a.Item.Id),
                Customer = a.Item,
                LatestService = latestArticles.FirstOrDefault(x => x.CustomerId == a.Item.Id),
                DeviceItems = personDevices.Where(x => x.Item.PersonId == a.Item.Id).Select(x => new ServiceDeviceItemDto(x.Item, x.Row)).ToList()
            }));
            FillCustomersProgress = 100;
            // The selected items are copied to a list before removal, so removing from
            // FilteredCustomers does not change the sequence being iterated.
            var itemsToRemove = FilteredCustomers.Where(a => a.IsSelected).ToList();
            for (int i = 0; i < itemsToRemove.Count(); i++)
            {
                FilteredCustomers.RemoveAt(FilteredCustomers.IndexOf(itemsToRemove.ElementAt(i)));
            }
        }

        private void AddCustomerToList(CustomerDto dto)
        {
        }

        /// <summary>
        /// Rebuilds FilteredCustomers from scratch on each run. A filter type with no case here
        /// leaves the list empty.
        /// </summary>
        private async void FilterCustomers()
        {
            FilteredCustomers.Clear();
            var persons = new List<FloatPersons>();

            switch (CustomerFilterType)
            {
                case CustomerFilterTypes.RelatedContract:
                    // Keeps persons who have a contract range covering Date; persons with no entry
                    // in personContractDates are skipped by the ContainsKey check.
                    var contractRelatedPersons = allPersons.Where(a => personContractDates.ContainsKey(a.Id) && personContractDates[a.Id].Any(e => e.From <= Date && e.Until >= Date));
                    if (contractRelatedPersons.Any())
                        persons.AddRange(contractRelatedPersons);
                    break;
                case CustomerFilterTypes.ByGroup:

                    // With no group chosen, a warning is shown and the method returns, leaving the
                    // list empty because it was already cleared.
                    if (CustomerGroup == null)
                    {
                        dialogService.ShowMessageDialog("هشدار", "هیچ گروهی انتخاب نشده است");
                        return;
                    }

                    // A person must both belong to the chosen group and have a contract range
                    // covering Date.
                    var groupRelatedPersons = allPersons.Where(a => CustomerGroup.Items.Any(x => x.PersonId == a.Id) && personContractDates.ContainsKey(a.Id) && personContractDates[a.Id].Any(e => e.From <= Date && e.Until >= Date));
                    if (groupRelatedPersons.Any())
                        persons.AddRange(groupRelatedPersons);
                    break;
                case CustomerFilterTypes.CustomersWithoutService:
                    // The only branch that asks the service instead of the cached lists, so its
                    // results do not depend on personContractDates.
                    var customersWithoutService = await service.GetUndoneCustomers(Date);
                    if (customersWithoutService.Any())
                        persons.AddRange(customersWithoutService);
                    break;
            }

            // Customers already in ServiceItems are left out before numbering, so rows stay
            // consecutive. For example, five persons with two already added give rows 1 to 3.
            if (persons.Any())
                FilteredCustomers.AddRange(persons.Where(a => !ServiceItems.Any(x => x.Customer.Id == a.Id)).Select((a, i) => new CustomerDto(a, i + 1)));
        }

        /// <summary>
        /// Requires at least one service item, a positive UId and a chosen serviceman, and
        /// otherwise shows a warning and stops.
        /// </summary>
        private async void Submit()
        {
            if (!ServiceItems.Any() || UId <= 0 || Serviceman == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }

            // This local hides the injected field of the same name, which is why the calls below
            // use this.service.
            ElService service;

            // Edit mode updates Date, Description and serviceman on the loaded entity. New mode
            // builds an entity with status Init and the UId currently shown.
            if (IsEdit)
            {
                if (editedService is null)
                {
                    dialogService.ShowMessageDialog("هشدار", "خطا در ویرایش، سرویس یافت نشد");
                    return;
                }

                editedService.Date = Date;
                editedService.Description = Description;
                editedService.ServicemanId = Serviceman.Id;
                editedService.Serviceman = Serviceman;
                service = editedService;
            }
            else
            {
                service = new ElService
                {
                    Date = Date,
                    Description = Description,
                    ServicemanId = Serviceman.Id,
                    Status = Models.Enums.Elevator.ElServiceStatuses.Init,
                    UId = UId,
                    Serviceman = Serviceman,
                };
            }

            // Builds one article per service item. Devices are reduced to their id and
            // description, and products are passed as their underlying entities; a null
            // DeviceItems or Products list gives a null list on the article.
            var articles = new List<ElServiceArticles>();

            foreach (var item in ServiceItems)
            {
                articles.Add(new ElServiceArticles()
                {
                    ArticleDevices = item.DeviceItems?.Select(a => a.Item).Select(a => new ElServiceArticleDevices
                    {
                        DeviceId = a.Id,
                        Description = a.Description
                    }).ToList(),
                    Description = item.NewDesc,
                    Price = item.Price,
                    ArticleProducts = item.Products?.Select(a => a.Item).ToList(),
                    Customer = item.Customer,
                    CustomerId = item.Customer.Id,
                });
            }

            service.Articles = articles;
            // The document is generated after Articles is set, so it covers the articles built
            // above, and before the save so it is stored with the record.
            service.Doc = await this.service.GenerateServiceDoc(service);

            if (IsEdit)
                service = await this.service.UpdateService(service);
            else service = await this.service.InsertService(service);

            // After an edit, the view's tab is closed by publishing its view name. After an
            // insert, the form is reset for the next record with a fresh UId, while Date and the
            // filter settings are kept.
            if (IsEdit)
            {
                dialogService.ShowMessageDialog("پیغام", "ویرایش سرویس با موفقیت انجام شد");

                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("ElAddServiceView");
            }
            else
            {
                dialogService.ShowMessageDialog("پیغام", "ثبت سرویس جدید با موفقیت انجام شد");
                UId = await this.service.GetNextServiceUId();

                Serviceman = null;
                Description = null;
                ServiceItems.Clear();
                FilteredCustomers.Clear();
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// The lookups are loaded before the mode branch because edit mode needs
        /// personContractDates and the Servicemen list. Servicemen and CustomerGroups are appended
        /// to, not cleared.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            allPersons = await service.GetFullPersons();

            Servicemen.AddRange(await service.GetSimpleServicemen());
            CustomerGroups.AddRange(await service.GetSimplePersonGroups());

            personContractDates = await service.GetPersonContractDates();

            // Edit mode starts whenever the isEdit key is present, whatever its value;
            // editedServiceId must then give the id of the stored service.
            if (navigationContext.Parameters.ContainsKey("isEdit"))
            {
                isEdit = true;
                var id = navigationContext.Parameters.GetValue<int>("editedServiceId");
                editedService = await service.GetService(id);
                Title = $"ویرایش سرویس {editedService.UId}";

                // Rebuilds the screen's items from the stored articles, numbering each article's
                // devices and products from 1.
                var items = editedService.Articles.Select((a, i) => new ServiceItemDto()
                {
                    Customer = a.Customer,
                    DeviceItems = a.ArticleDevices.Select((x, z) => new ServiceDeviceItemDto(x.Device, z + 1)).ToList(),
                    Products = a.ArticleProducts.Select((x, z) => new ServiceItemProductDto(x, z + 1)).ToList(),
                    NewDesc = a.Description,
                }).ToList();

                var personIds = items.Select(a => a.Customer.Id).ToList();
                // Contracts and latest articles are matched against the stored service's date,
                // because the Date property is only set from it at the end of this branch.
                var contractIds = personContractDates.Where(a => personIds.Contains(a.Key)).SelectMany(a => a.Value.Where(e => e.From <= editedService.Date && e.Until >= editedService.Date)).Select(a => a.ContractId).ToList();
                var latestArticles = await service.GetLatestServiceArticles(personIds, editedService.Date);
                var activeContracts = await service.GetPersonContracts(contractIds);

                items.ForEach(a =>
                {
                    a.ActiveContract = activeContracts.FirstOrDefault(x => x.PersonId == a.Customer.Id);
                    a.LatestService = latestArticles.FirstOrDefault(x => x.CustomerId == a.Customer.Id);
                });

                ServiceItems.AddRange(items);

                UId = editedService.UId;
                // Picks the serviceman from the loaded Servicemen by id so the selection is one of
                // the bound instances; it is null if no id matches.
                Serviceman = Servicemen.FirstOrDefault(a => a.Id == editedService.ServicemanId);
                Description = editedService.Description;
                Date = editedService.Date;
            }
            else
            {
                Title = "ثبت سرویس جدید";
                UId = await service.GetNextServiceUId();

                // Customers passed in from another view are marked as selected and sent through
                // the add command. Because AddSelectedCustomers is async void, Execute returns at
                // its first await, before the items appear.
                if (navigationContext.Parameters.ContainsKey("selectedCustomers"))
                {
                    Date = navigationContext.Parameters.GetValue<DateTime>("date");
                    var selectedCustomers = navigationContext.Parameters.GetValue<List<CustomerDto>>("selectedCustomers");

                    FilteredCustomers.AddRange(selectedCustomers);
                    FilteredCustomers.ForEach(a => a.IsSelected = true);
                    AddSelectedCustomersCommand.Execute();
                }
            }
        }
    }
}
