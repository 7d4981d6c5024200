/*
 * Loads a contract report. RefreshCommand asks the elevator service for contracts between
 * StartDate and EndDate and puts them in Result. SetSummariesCommand fills the grid's unbound
 * summary row from that same Result, so the summary always reflects what Refresh loaded last.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Commands;
using Prism.Regions;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Elevator.Main.ViewModels;

internal class ElContractListViewModel : ViewModelBase, INavigationAware
{
    private readonly IElevatorService elService;

    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    /// <summary>
    /// Both dates default to the current date and time at construction, time of day included.
    /// </summary>
    public DateTime StartDate { get; set; } = DateTime.Now;
    public DateTime EndDate { get; set; } = DateTime.Now;
    /// <summary>
    /// Refresh clears and refills this instance instead of replacing it, so the grid's binding
    /// keeps the same collection.
    /// </summary>
    public ObservableCollection<ContractDto> Result { get; set; } = new ObservableCollection<ContractDto>();

    public ElContractListViewModel(IElevatorService elService)
    {
        this.elService = elService;
        this.Title = "گزارش قراردادها";

        RefreshCommand = new DelegateCommand(Refresh);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
    }

    void SetSummaries(object obj)
    {

        // The cast assumes the command is bound to the grid's unbound-row event, and any other
        // argument throws InvalidCastException. Columns other than Item.Price are left with
        // Handled false.
        var e = (GridUnBoundRowEventsArgs)obj;
        if (e.Column.MappingName == "Item.Price")
        {
            // Rounds the summed prices toward negative infinity and formats with thousands
            // separators and no decimals, e.g. 1234.7 becomes 1234 and shows as "1,234".
            e.Value = string.Format("{0:n0}", Math.Round(Result.Sum(a => a.Item.Price), 0, MidpointRounding.ToNegativeInfinity));
            e.Handled = true;
        }
    }

    async void Refresh()
    {
        // Clearing before the await leaves the grid empty while the service call runs.
        Result.Clear();
        Result.AddRange(await this.elService.GetContracts(StartDate, EndDate));
        Result.Refresh();
    }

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
