/*
 * Runs a dialog that creates or edits a repair report for a chosen person. When it opens, it loads
 * persons, servicemen, repair units and repair reasons, and then either fills the form from a
 * "repair" parameter or fetches the next report number. Whenever Person changes, the person's
 * recent repairs are reloaded through a PropertyChanged handler. Submit turns the typed reason and
 * unit into existing entities or newly inserted ones. It then updates the edited repair or inserts
 * a new one and closes the dialog with a Yes result.
 */
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Enums.Elevator;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Service;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.ComponentModel;
using Velviria.Models.Entities;
using Velviria.Projects.Elevator.Main.Views;
using System.Collections.Generic;

namespace Velviria.Projects.Elevator.Main.ViewModels;

class ElFailureReportsDViewModel : ViewModelBase, IDialogAware
{

    #region ElFailureReportsDViewModel

    /// <summary>
    /// Bound to Submit; the dialog closes only after a successful save.
    /// </summary>
    public DelegateCommand SubmitCommand { get; set; }

    #region Props
    /// <summary>
    /// OnDialogOpened writes the backing field directly, so no change notification is raised for
    /// this property when editing starts.
    /// </summary>
    public bool IsEdit
    {
        get { return isEdit; }
        set { SetProperty(ref isEdit, value); }
    }

    public string? Unit
    {
        get { return unit; }
        set { SetProperty(ref unit, value); }
    }

    public ObservableCollection<PersonDto> Persons
    {
        get; set;
    } = new();

    /// <summary>
    /// Report number: taken from the edited repair, or from GetNextRepairUId for a new report.
    /// </summary>
    public int UId
    {
        get { return uid; }
        set { SetProperty(ref uid, value); }
    }

    public PersonDto Person
    {
        get { return person; }
        set { SetProperty(ref person, value); }
    }

    public DateTime Date
    {
        get { return date; }
        set { SetProperty(ref date, value); }
    }

    public string? AnnouncerName
    {
        get { return announcerName; }
        set { SetProperty(ref announcerName, value); }
    }

    public string? AnnouncerPhone
    {
        get { return announcerPhone; }
        set { SetProperty(ref announcerPhone, value); }
    }

    public int UnitNo
    {
        get { return unitNo; }
        set { SetProperty(ref unitNo, value); }
    }

    public string? PersonDescription
    {
        get { return personDescription; }
        set { SetProperty(ref personDescription, value); }
    }

    /// <summary>
    /// Lookup lists for Submit. Typed Reason and Unit text is matched against them by exact,
    /// case-sensitive string equality.
    /// </summary>
    public ObservableCollection<ElRepairReason> Reasons
    {
        get; set;
    } = new();
    public ObservableCollection<ElRepairUnit> Units
    {
        get; set;
    } = new();
    public ObservableCollection<ServicemanDto> Servicemen
    {
        get; set;
    } = new();
    public ServicemanDto Serviceman
    {
        get { return serviceman; }
        set { SetProperty(ref serviceman, value); }
    }

    /// <summary>
    /// Refilled from the service each time a non-null Person is selected.
    /// </summary>
    public ObservableCollection<RepairDto> RecentRepairs
    {
        get; set;
    } = new();



    public DateTime? RepairDate
    {
        get { return repairDate; }
        set { SetProperty(ref repairDate, value); }
    }

    /// <summary>
    /// Free text rather than an entity; Submit resolves it to an ElRepairReason.
    /// </summary>
    public string? Reason
    {
        get { return reason; }
        set { SetProperty(ref reason, value); }
    }

    public string? Description
    {
        get { return description; }
        set { SetProperty(ref description, value); }
    }

    public bool IsFixed
    {
        get { return isFixed; }
        set { SetProperty(ref isFixed, value); }
    }

    #region Priv Props 
    private DateTime date = DateTime.Now;
    private readonly IElevatorService service;
    private readonly IDialogService dialogService;
    #endregion

    #region Ctor
    public ElFailureReportsDViewModel(IElevatorService service,
     IDialogService dialogService)
    {
        this.service = service;
        this.dialogService = dialogService;
        SubmitCommand = new DelegateCommand(Submit);
        // Hooks this instance's own change notifications so that selecting a person also loads
        // that person's recent repairs.
        PropertyChanged += ElFailureReportsDViewModel_PropertyChanged;
    }

    /// <summary>
    /// A null Person leaves RecentRepairs as it was. Otherwise the list is cleared and refilled.
    /// </summary>
    private async void ElFailureReportsDViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Person))
        {
            if (Person != null)
            {
                RecentRepairs.Clear();
                RecentRepairs.AddRange(await service.GetRecentRepairs(Person.Person.Id));
            }
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns with a warning when no person is selected, and the dialog stays open.
    /// </summary>
    private async void Submit()
    {
        if (Person == null)
        {
            dialogService.ShowMessageDialog("هشدار", "مشتری انتخاب نشده است");
            return;
        }

        ElRepairReason? reason = null;

        // Empty text leaves reason null, so saving an edit clears its reason. Text that matches no
        // listed reason is inserted as a new one. That new reason is not added to Reasons, so
        // submitting the same text again inserts it again.
        if (!string.IsNullOrEmpty(Reason))
        {
            if (Reasons.Any(r => r.Description == Reason))
            {
                reason = Reasons.First(r => r.Description == Reason);
            }
            else
            {
                reason = await service.InsertRepairReason(new()
                {
                    Description = Reason
                });
            }
        }

        ElRepairUnit? unit = null;

        // Same resolution as the reason: an exact name match reuses the listed unit, other
        // non-empty text inserts a new unit, and empty text leaves null.
        if (!string.IsNullOrEmpty(Unit))
        {
            if (Units.Any(r => r.Name == Unit))
            {
                unit = Units.First(r => r.Name == Unit);
            }
            else
            {
                unit = await service.InsertRepairUnit(new()
                {
                    Name = Unit
                });
            }
        } 

        // The edit branch copies neither Person nor UId, so both keep the values the repair was
        // loaded with.
        if(IsEdit && editedRepair != null)
        {
            editedRepair.AnnouncerName = AnnouncerName;
            editedRepair.AnnouncerPhone = AnnouncerPhone;
            editedRepair.Description = Description;
            editedRepair.RepairDate = RepairDate;
            editedRepair.Reason = reason;
            editedRepair.Unit = unit;
            editedRepair.IsFixed = IsFixed;
            editedRepair.PersonDescription = PersonDescription;
            editedRepair.Serviceman = Serviceman?.Item;
            editedRepair.UnitNo = UnitNo;
            editedRepair = await service.UpdateRepair(editedRepair);
        }
        else
        { 
            var repair = new ElRepair()
            {
                Person = Person.Person,
                AnnouncerName = AnnouncerName,
                AnnouncerPhone = AnnouncerPhone,
                Description = Description,
                RepairDate = RepairDate,
                Reason = reason,
                Unit = unit,
                IsFixed = IsFixed,
                PersonDescription = PersonDescription,
                Serviceman = Serviceman?.Item,
                UId = UId,
                UnitNo = UnitNo,
            };

            // The returned entity is not kept, because the dialog closes right after.
            await service.InsertRepair(repair);
        }

        // Reached after either branch; callers can read ButtonResult.Yes to see that a save
        // happened.
        RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));
    }

    #endregion
    #endregion

    #region IDialogAware
    public event Action<IDialogResult>? RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// All four lists load before the edit check, because the edit path looks up its selections in
    /// those lists.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        Persons.AddRange((await service.GetPersons()).Select(a => new PersonDto()
        {
            Person = a
        }));

        // A null result from the service adds no servicemen. The second constructor argument is
        // 1-based, so the first serviceman gets 1.
        Servicemen.AddRange((await service.GetSimpleServicemen())?.Select((a,i) => new ServicemanDto(a, i+1)) ?? Enumerable.Empty<ServicemanDto>());

        Units.AddRange(await service.GetRepairUnits());
        Reasons.AddRange(await service.GetRepairReasons());

        // Only the presence of the "isEdit" key is checked, not its value. Without it the form
        // stays empty and takes the next UId.
        if(parameters.ContainsKey("isEdit") )
        {
            editedRepair = parameters.GetValue<ElRepair>("repair");
            isEdit = true;
            UId = editedRepair.UId;
            // Setting Person raises the PropertyChanged handler, which loads the person's recent
            // repairs. If no listed person matches, Person becomes null and nothing loads.
            Person = Persons.FirstOrDefault(a => a.Person.Id == editedRepair.Person.Id);
            PersonDescription = editedRepair.PersonDescription;
            AnnouncerName = editedRepair.AnnouncerName;
            AnnouncerPhone = editedRepair.AnnouncerPhone;
            Description = editedRepair.Description;
            RepairDate = editedRepair.RepairDate;
            IsFixed = editedRepair.IsFixed;
            // Matched by the serviceman's person Id. A repair with no serviceman leaves the
            // selection empty.
            Serviceman = Servicemen.FirstOrDefault(a => a.Item.Person.Id == editedRepair?.Serviceman?.Person?.Id);
            UnitNo = editedRepair.UnitNo;
            // Shows the stored reason only if it is also in the loaded list; otherwise the field
            // stays null.
            Reason = Reasons.FirstOrDefault(a => a.Description == editedRepair.Reason?.Description)?.Description;
            Unit = Units.FirstOrDefault(a => a.Name == editedRepair.Unit?.Name)?.Name; 
        }
        else
            UId = await service.GetNextRepairUId();
    }
    #endregion

    private string? unit;
    private bool isEdit;
    /// <summary>
    /// The repair passed in for editing. Submit changes this same object before sending it to
    /// UpdateRepair.
    /// </summary>
    private ElRepair? editedRepair;
    private int uid;
    private PersonDto? person;
    private string? announcerName;
    private string? announcerPhone;
    private int unitNo;
    private string? personDescription; 
    private ServicemanDto? serviceman;
    private DateTime? repairDate;
    private string? reason;
    private string? description;
    private bool isFixed;
    #endregion
}
