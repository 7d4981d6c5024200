/*
 * A navigation view model that shows a filterable list of services. OnNavigatedTo fills the
 * serviceman and customer lookup lists. RefreshCommand builds a ServiceFindRequest from the
 * selected filters and replaces Result with the reply from IElevatorService. The edit and submit
 * commands navigate ContentRegion to other views, passing the service id. Editing is refused for
 * services already in Submitted status.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos.Common;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Elevator;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Models.Inputs;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Models.Base;

namespace Velviria.Projects.Elevator.Main.ViewModels
{
    class ElServiceListViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Holds the last filter built by Refresh. It is replaced on every refresh.
        /// </summary>
        private ServiceFindRequest request;
        private readonly IElevatorService service;
        private readonly IRegionManager regionManager;
        private readonly IDialogService dialogService;

        public ElServiceman? Serviceman { get; set; }
        public CustomerDto? Customer { get; set; }
        /// <summary>
        /// Both dates default to the moment the view model was constructed, so the first refresh
        /// covers only the current day and time unless the user changes them.
        /// </summary>
        public DateTime FromDate { get; set; } = DateTime.Now;
        public DateTime UntilDate { get; set; } = DateTime.Now;
        public EnumModel<ElServiceStatuses>? ServiceStatus { get; set; }
        public ObservableCollection<ElServiceman> Servicemen { get; set; } = new();
        public ObservableCollection<CustomerDto> Customers { get; set; } = new();
        public List<EnumModel<ElServiceStatuses>> ServiceStatuses { get; set; } = EnumModel<ElServiceStatuses>.Items;
        public ObservableCollection<ServiceListDto> Result { get; set; } = new();
        public DelegateCommand? RefreshCommand { get; set; }
        public DelegateCommand<ServiceListDto>? EditServiceCommand { get; set; }
        public DelegateCommand<ServiceListDto>? SubmitServiceCommand { get; set; }


        public ElServiceListViewModel( IElevatorService service , IRegionManager regionManager , IDialogService dialogService )
        {
            this.Title = "لیست سرویس ها";
            // DelegateCommand takes a plain Action, so the async lambda runs Refresh without the
            // command waiting for it.
            RefreshCommand = new DelegateCommand( async () =>
            {
                await Refresh();
            } );
            EditServiceCommand = new DelegateCommand<ServiceListDto>( EditService );
            SubmitServiceCommand = new DelegateCommand<ServiceListDto>( SubmitService );
            this.service = service;
            this.regionManager = regionManager;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// A null row is ignored. Otherwise the submit view receives the service id under
        /// "serviceId".
        /// </summary>
        private void SubmitService( ServiceListDto? service )
        {
            if ( service == null )
            {
                return;
            }
            var parameters = new NavigationParameters
            {
                { "serviceId" , service.Item.Id },
            };
            regionManager.RequestNavigate( "ContentRegion" , "ElSubmitServiceView" , parameters );
        }
        private void EditService( ServiceListDto? editedService )
        {
            if ( editedService == null )
            {
                return;
            }
            // Submitted services cannot be edited, and a warning dialog is shown instead. Any
            // other status opens ElAddServiceView with "editedServiceId" and "isEdit" set to true.
            if ( editedService.Item.Status == ElServiceStatuses.Submitted )
            {
                dialogService.ShowMessageDialog( "هشدار" , "امکان ویرایش سرویس های ثبت شده وجود ندارد" );
            }
            else
            {
                var parameters = new NavigationParameters
                {
                    { "editedServiceId" , editedService.Item.Id },
                    { "isEdit" , true },
                };
                regionManager.RequestNavigate( "ContentRegion" , "ElAddServiceView" , parameters );
            }
        }

        private async Task Refresh()
        {
            // Result is cleared before querying, so a null reply leaves an empty list rather than
            // the previous results.
            this.Result.Clear();
            // Filters the user left unselected become null ids or a null status. The two dates are
            // always sent.
            request = new ServiceFindRequest
            {
                CustomerId = this.Customer?.Item?.Id ,
                ServicemanId = this.Serviceman?.Id ,
                From = FromDate ,
                ServiceStatus = ServiceStatus?.Value ,
                Until = UntilDate
            };
            var r = await service.GetServiceList( request );
            if ( r != null)
            {
                this.Result.AddRange( r );
            }
        }

        public bool IsNavigationTarget( NavigationContext navigationContext )
        {
            // Returning true makes Prism reuse this instance on later navigations, so filters and
            // results survive between visits.
            return true;
        }

        public void OnNavigatedFrom( NavigationContext navigationContext )
        {
            return;
        }

        /// <summary>
        /// Lookup lists are cleared and refilled on each navigation to this instance. A null
        /// persons reply adds nothing.
        /// </summary>
        public async void OnNavigatedTo( NavigationContext navigationContext )
        {
            Servicemen.Clear();
            Customers.Clear();
            Servicemen.AddRange( await service.GetSimpleServicemen() );
            Customers.AddRange( ( await service.GetPersons() )?.Select( a => new CustomerDto( a ) ) ?? Enumerable.Empty<CustomerDto>() );
        }
    }
}
