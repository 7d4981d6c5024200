/*
 * Splits customers into those reserved in the service plan for the chosen Date and all others, and
 * keeps the two bound lists in step with the plan. Refresh loads every customer and the plan's
 * customer ids for Date, flags each reserved customer that already has a service that day, and
 * fills both collections. The add and remove commands update the plan through the service first
 * and only then move the customer between the lists. Changing Date empties both lists until
 * Refresh runs again, and submit hands the selected customers and Date to the ElAddServiceView
 * navigation.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Commands;
using Prism.Regions;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Velviria.Projects.Elevator.Main.ViewModels
{
    internal class ElServicePlanViewModel : ViewModelBase, INavigationAware
    {
        public DateTime Date { get { return date; } set { SetProperty(ref date, value); } }

        public ObservableCollection<CustomerDto> Customers { get; set; } = new ObservableCollection<CustomerDto>();
        public ObservableCollection<CustomerDto> ReservedCustomers { get; set; } = new ObservableCollection<CustomerDto>();

        private readonly IElevatorService service;
        private readonly IRegionManager regionManager;

        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand<CustomerDto> AddReservedCustomerCommand { get; set; }
        public DelegateCommand<CustomerDto> RemoveReservedCustomerCommand { get; set; }
        public DelegateCommand<ObservableCollection<object>> SubmitServiceCommand { get; set; }

        /// <summary>
        /// Every customer from the last Refresh, kept so both bound lists can be rebuilt from one
        /// source.
        /// </summary>
        List<CustomerDto> allCustomers = new List<CustomerDto>();
        private DateTime date = DateTime.Now;

        public ElServicePlanViewModel(IElevatorService service, IRegionManager regionManager)
        {
            Title = "برنامه ریزی سرویس ها";
            RefreshCommand = new DelegateCommand(Refresh);
            AddReservedCustomerCommand = new DelegateCommand<CustomerDto>(AddReservedCustomer);
            RemoveReservedCustomerCommand = new DelegateCommand<CustomerDto>(RemoveReservedCustomer);
            SubmitServiceCommand = new DelegateCommand<ObservableCollection<object>>(SubmitService);
            this.service = service;
            this.regionManager = regionManager;

            // Handler is attached here so Date changes are seen for the whole life of the view
            // model.
            this.PropertyChanged += ElServicePlanViewModel_PropertyChanged;
        }

        private void SubmitService(ObservableCollection<object> collection)
        {
            // A null or empty selection sends no navigation at all.
            if (collection == null || collection.Count == 0)
                return;

            // Every selected item must be a CustomerDto, or Cast throws InvalidCastException when
            // ToList runs.
            var values = collection.Cast<CustomerDto>().ToList();
            var param = new NavigationParameters();
            param.Add("selectedCustomers", values);
            param.Add("date", Date);
            regionManager.RequestNavigate("ContentRegion", "ElAddServiceView", param);
        }

        private void ElServicePlanViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both lists belong to the previous date, so they are emptied; nothing reloads them
            // until Refresh is run.
            if (e.PropertyName == nameof(Date))
            {
                ReservedCustomers.Clear();
                Customers.Clear();
            }
        }

        private async void RemoveReservedCustomer(CustomerDto customer)
        {
            if (customer == null)
                return;
            // The plan is changed before the lists move, so if the call throws, the customer stays
            // in its current list.
            await service.RemoveCustomerFromPlan(customer.Item.Id, Date);

            Customers.Add(customer);
            ReservedCustomers.Remove(customer);
        }

        private async void AddReservedCustomer(CustomerDto customer)
        {
            if (customer == null)
                return;
            await service.AddCustomerToPlan(customer.Item.Id, Date);

            ReservedCustomers.Add(customer);
            Customers.Remove(customer);
        }

        private async void Refresh()
        {
            allCustomers.Clear();
            allCustomers.AddRange(await service.GetCustomers());

            Customers.Clear();
            ReservedCustomers.Clear();

            var customersInDate = await service.GetCustomerIdsInPlan(Date);
            // Deferred query over allCustomers: with plan ids {2, 5}, customers 2 and 5 go here
            // and all others go to Customers below.
            var reservedCustomers = allCustomers.Where(a => customersInDate.Contains(a.Item.Id));
            var customersHasServiceInDate = await service.GetCustomersThatHasServiceInDate(Date, reservedCustomers.Select(a => a.Item.Id));
            // The flag is set on the same instances held in allCustomers, so it is still set when
            // the query is enumerated again for ReservedCustomers.
            reservedCustomers.ForEach(a => a.IsServiceAdded = customersHasServiceInDate.Contains(a.Item.Id));

            ReservedCustomers.AddRange(reservedCustomers);
            Customers.AddRange(allCustomers.Where(a => !customersInDate.Contains(a.Item.Id))); // reject reserved from users
        }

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
}
