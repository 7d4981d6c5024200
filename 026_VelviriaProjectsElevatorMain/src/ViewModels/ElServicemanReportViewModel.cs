/*
 * A navigation view model for a per-serviceman performance report over a date range. OnNavigatedTo
 * loads the servicemen to choose from. RefreshCommand clears Result, sends the chosen serviceman
 * and dates to GetServicemanReport, and shows the rows returned.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Models.Inputs;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Commands;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Velviria.Projects.Elevator.Main.ViewModels
{
    class ElServicemanReportViewModel : ViewModelBase, INavigationAware
    {
        private readonly IElevatorService elService;

        public DateTime StartDate { get; set; } = DateTime.Now;
        public DateTime EndDate { get; set; } = DateTime.Now;
        public ElServiceman? Serviceman { get; set; }
        public ObservableCollection<ElServiceman> Servicemen { get; set; } = new();
        public ObservableCollection<ServicemanReportDto> Result { get; set; } = new();
        public DelegateCommand RefreshCommand { get; set; }

        public ElServicemanReportViewModel( IElevatorService elService )
        {
            this.Title = "گزارش عملکرد";
            RefreshCommand = new DelegateCommand( async () =>
            {
                await Refresh();
            } );
            this.elService = elService;
        }

        private async Task Refresh()
        {
            this.Result.Clear();
            // Only the serviceman and the dates are set on the request. With no serviceman chosen,
            // ServicemanId is null.
            var request = new ServiceFindRequest()
            {
                ServicemanId = this.Serviceman?.Id ,
                From = this.StartDate ,
                Until = this.EndDate ,
            };
            var r = await elService.GetServicemanReport( request );
            // A null reply leaves Result empty, because it was cleared at the start.
            if ( r != null)
            {
                this.Result.AddRange( r );
            }
        }

        public bool IsNavigationTarget( NavigationContext navigationContext )
        {
            // Returning true lets Prism reuse the same instance, so the dates and the last report
            // persist between visits.
            return true;
        }

        public void OnNavigatedFrom( NavigationContext navigationContext )
        {
            return;
        }

        /// <summary>
        /// The servicemen list is cleared and reloaded on every navigation to this instance.
        /// </summary>
        public async void OnNavigatedTo( NavigationContext navigationContext )
        {
            // The list is fetched before clearing, so the existing entries stay visible while the
            // call is pending.
            var servicemen = await elService.GetSimpleServicemen();
            Servicemen.Clear();
            Servicemen.AddRange( servicemen );
        }
    }
}
