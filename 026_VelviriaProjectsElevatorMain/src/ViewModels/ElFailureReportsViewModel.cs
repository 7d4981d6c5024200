/*
 * Backs a screen that lists elevator repair reports filtered by customer, serviceman and date
 * range. On navigation it loads the customer and serviceman choices from IElevatorService into
 * bound collections. Refresh reads the current selections and replaces Result with the repairs the
 * service returns. Adding and editing both open the same dialog, and each re-runs Refresh when
 * that dialog closes with Yes.
 */
using System.Collections.ObjectModel;
using Velviria.Libs.Core.Helpers;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Models.Inputs;
using Velviria.Projects.Elevator.Data.Service;
using Velviria.Projects.Elevator.Main.Views;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Elevator.Main.ViewModels;

internal sealed class ElFailureReportsViewModel : ViewModelBase, INavigationAware
{
    private readonly IDialogService dialogService;
    private readonly IElevatorService service;
    private Velviria.Projects.Elevator.Main.Views.PersonDto person = null!;
    private Velviria.Projects.Elevator.Data.Models.Dto.ServicemanDto serviceman = null!;

    public Velviria.Projects.Elevator.Main.Views.PersonDto Person
    {
        get
        {
            return this.person;
        }
        set
        {
            this.SetProperty(ref this.person, value);
        }
    }

    public ServicemanDto Serviceman
    {
        get
        {
            return this.serviceman;
        }
        set
        {
            this.SetProperty(ref this.serviceman, value);
        }
    }

    /// <summary>
    /// Both range ends start at the moment the view model is built, so the initial From and Until
    /// are the same instant.
    /// </summary>
    private DateTime startDate = DateTime.Now;
    public DateTime StartDate { get => this.startDate; set => this.SetProperty(ref this.startDate, value); }

    private DateTime endDate = DateTime.Now;
    public DateTime EndDate { get => this.endDate; set => this.SetProperty(ref this.endDate, value); }
    public ObservableCollection<ServicemanDto> Servicemen { get; set; } = new();
    public ObservableCollection<PersonDto> Persons { get; set; } = new();
    public ObservableCollection<RepairDto> Result { get; set; } = new();

    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand AddRepairCommand { get; set; }
    public DelegateCommand<RepairDto> EditRepairCommand { get; set; }

    public ElFailureReportsViewModel(IDialogService dialogService, IElevatorService service)
    {
        this.Title = "لیست گزارشات خرابی آسانسور";
        this.dialogService = dialogService;
        this.service = service;

        this.RefreshCommand = new DelegateCommand(this.Refresh);
        this.AddRepairCommand = new DelegateCommand(this.AddRepair);
        this.EditRepairCommand = new DelegateCommand<RepairDto>(this.EditRepair);
    }

    /// <summary>
    /// Passes the row's Item and isEdit = true so the dialog can tell an edit from a new report
    /// opened by AddRepair.
    /// </summary>
    private void EditRepair(RepairDto repair)
    {
        var parameters = new DialogParameters
        {
            { "repair", repair.Item },
            { "isEdit", true }
        };
        this.dialogService.ShowDialog(nameof(ElFailureReportsDView), parameters, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                // Only a Yes result reloads the list, so a cancelled dialog leaves Result
                // unchanged.
                RefreshCommand.Execute();
            }
        });
    }

    private void AddRepair()
    {
        this.dialogService.ShowDialog(nameof(ElFailureReportsDView), r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                RefreshCommand.Execute();
            }
        });
    }

    private async void Refresh()
    {
        // An unselected customer or serviceman yields a null Id through the null-conditional
        // chain, and that null is sent in the request as is.
        var req = new ServiceFindRequest()
        {
            CustomerId = Person?.Person?.Id,
            From = StartDate,
            Until = EndDate,
            ServicemanId = Serviceman?.Item?.Id,
        };
        // Result is emptied before the await, so the grid stays empty while the service call runs
        // and then gets the new rows.
        this.Result.Clear();
        var data = await this.service.GetRepairs(req);
        this.Result.AddRange(data);
    }

    /// <summary>
    /// Runs on every navigation to this view, and IsNavigationTarget always returns true, so the
    /// same instance is reused; Persons and Servicemen are cleared and refilled each time.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        var persons = await this.service.GetPersons();
        Persons.Clear();
        Persons.AddRange(persons.Select(a => new PersonDto { Person = a }));

        var servicemen = await this.service.GetSimpleServicemen();
        Servicemen.Clear();
        // A null reply from GetSimpleServicemen is replaced by an empty sequence, so Servicemen
        // just stays empty.
        Servicemen.AddRange(servicemen?.Select(a => new ServicemanDto(a)) ?? Enumerable.Empty<ServicemanDto>());
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    /// <summary>
    /// Nothing is reset on leaving, so filters and results are kept for the next visit.
    /// </summary>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }
}
