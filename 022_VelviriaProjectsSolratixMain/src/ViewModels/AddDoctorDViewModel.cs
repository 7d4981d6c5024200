/*
 * Backs a Prism dialog that creates or edits a doctor, with their services and weekly schedules.
 * On opening, it loads every service from the repository, derives the section list from them, and
 * builds a week-day checklist from the WorkingDays enum; if an "isEdit" parameter is passed, it
 * also fills the fields from the doctor that was passed in. Choosing a section lists that
 * section's services not yet assigned, AddService moves the selected ones into DoctorServices, and
 * AddSchedule turns a time range and the checked days into one schedule. Submit writes the name,
 * schedules and services into either the edited entity or a new AkDoctors, saves it through the
 * repository, and closes the dialog with the saved doctor under the "doctor" key.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class AddDoctorDViewModel : BindableBase, IDialogAware
{
    #region Ctor

    public AddDoctorDViewModel(ISolratixRepo repo, IDialogService dialogService)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        AddServiceCommand = new DelegateCommand(AddService);
        RemoveDoctorServiceCommand = new DelegateCommand(RemoveDoctorService);
        AddScheduleCommand = new DelegateCommand(AddSchedule);
        RemoveScheduleCommand = new DelegateCommand(RemoveSchedule);
        SubmitCommand = new DelegateCommand(Submit);
    }

    #endregion

    #region Services

    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;

    #endregion

    #region Variables

    private AkServiceSections section;
    private DoctorServiceDto doctorService;
    private TimeSpan from;
    private TimeSpan until;
    private DoctorScheduleDto doctorSchedule;

    #endregion

    #region Commands

    public DelegateCommand AddServiceCommand { get; set; }

    public DelegateCommand RemoveDoctorServiceCommand { get; set; }

    public DelegateCommand AddScheduleCommand { get; set; }

    public DelegateCommand RemoveScheduleCommand { get; set; }

    public DelegateCommand SubmitCommand { get; set; }

    #endregion

    #region Properties

    public DoctorScheduleDto DoctorSchedule
    {
        get => doctorSchedule;
        set => SetProperty(ref doctorSchedule, value);
    }

    public TimeSpan From
    {
        get => from;
        set => SetProperty(ref from, value);
    }

    public TimeSpan Until
    {
        get => until;
        set => SetProperty(ref until, value);
    }

    public DoctorServiceDto DoctorService
    {
        get => doctorService;
        set => SetProperty(ref doctorService, value);
    }

    public AkServiceSections Section
    {
        get => section;
        set
        {
            // Rebuilds Services from allServices, keeping only services in the chosen section that
            // no DoctorServices entry references by ServiceId. A null section leaves the list
            // empty. For example, if section 3 has services 10, 11 and 12 and service 11 is
            // already assigned, the list shows 10 and 12. This relies on allServices having been
            // loaded in OnDialogOpened.
            SetProperty(ref section, value);
            Services.Clear();
            if (value != null)
                Services.AddRange(
                    allServices.Where(a => a.SectionId == value.Id && DoctorServices.All(x =>
                        x.DoctorService.ServiceId != a.Id)));
        }
    }

    public ObservableCollection<AkServiceSections> Sections { get; set; } = new();
    public ObservableCollection<AkServices> Services { get; set; } = new();
    public ObservableCollection<DoctorServiceDto> DoctorServices { get; set; } = new();
    public ObservableCollection<WeekDayModel> WeekDays { get; set; } = new();
    public ObservableCollection<DoctorScheduleDto> DoctorSchedules { get; set; } = new();
    public ObservableCollection<AkServices> SelectedServices { get; set; } = new();

    private int doctorUId;

    public int DoctorUId
    {
        get => doctorUId;
        set => SetProperty(ref doctorUId, value);
    }

    private string doctorName;

    public string DoctorName
    {
        get => doctorName;
        set => SetProperty(ref doctorName, value);
    }

    /// <summary>
    /// Holds every WorkingDays value, so AddSchedule can map the checked day names back to enum
    /// values.
    /// </summary>
    private List<WorkingDays> enumList;
    private List<AkServices> allServices;
    private bool isEdit;

    #endregion

    #region CommandMethods

    private async void Submit()
    {
        if (string.IsNullOrEmpty(DoctorName))
        {
            dialogService.ShowMessageDialog("هشدار", "نام پزشک وارد نشده است");
            return;
        }

        if (isEdit)
        {
            editedDoctor.Name = DoctorName;
            // The entity's collections are replaced with the current dialog rows, so rows removed
            // in the dialog are absent from what UpdateDoctor receives.
            editedDoctor.DoctorSchedules = DoctorSchedules.Select(a => a.Schedule).ToList();
            editedDoctor.DoctorServices = DoctorServices.Select(a => a.DoctorService).ToList();
            // Replaced with the instance the repository returns, and that instance is what goes
            // back to the caller.
            editedDoctor = await repo.UpdateDoctor(editedDoctor);
            var dt = new DialogParameters { { "doctor", editedDoctor } };
            RequestClose.Invoke(new DialogResult(ButtonResult.OK, dt));
        }
        else
        {
            var doctor = new AkDoctors
            {
                DoctorSchedules = DoctorSchedules.Select(a => a.Schedule).ToList(),
                DoctorServices = DoctorServices.Select(a => a.DoctorService).ToList(),
                Name = DoctorName,
                UId = DoctorUId
            };
            // The repository's returned doctor, not the local object built above, is what goes
            // back to the caller.
            doctor = await repo.InsertDoctor(doctor);
            var dt = new DialogParameters { { "doctor", doctor } };
            RequestClose.Invoke(new DialogResult(ButtonResult.OK, dt));
        }
    }

    private void RemoveSchedule()
    {
        if (DoctorSchedule == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ برنامه زمانی انتخاب نشده است");
            return;
        }

        DoctorSchedules.Remove(DoctorSchedule);
    }

    private void AddSchedule()
    {
        if (WeekDays.All(a => !a.IsSelected))
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ روزی انتخاب نشده است");
            return;
        }

        // Keeps the enum values whose description equals the Name of a checked WeekDayModel, then
        // folds them into one flagged WorkingDays value. For example, checking two days gives a
        // single schedule carrying both day flags.
        var wds = enumList.Where(a => WeekDays.Where(x => x.IsSelected).Select(x => x.Name).Contains(a.GetDescription()))
            .ToList();
        DoctorSchedules.Add(new DoctorScheduleDto
        {
            Schedule = new AkDoctorSchedules
            {
                FromTime = From,
                UntilTime = Until,
                WorkingDays = wds.ConvertListToFlaggedEnum()
            }
        });
        // Unchecks every day so the next schedule starts from an empty selection. Refresh is
        // called because WeekDayModel raises no change notifications, so the view would not
        // otherwise see the reset.
        WeekDays.ForEach(a => { a.IsSelected = false; });
        WeekDays.Refresh();
    }

    private void RemoveDoctorService()
    {
        if (DoctorService == null)
        {
            dialogService.ShowMessageDialog("هشدار", "خدمت انتخاب نشده است");
            return;
        }

        // The service goes back into the visible Services list only if it belongs to the currently
        // chosen section. Otherwise it shows up again the next time its section is chosen, through
        // the Section setter's filter.
        if (Section != null && Section.Id == DoctorService.DoctorService.Service.SectionId)
            Services.Add(DoctorService.DoctorService.Service);
        DoctorServices.Remove(DoctorService);
    }

    private void AddService()
    {
        if (Section == null || !SelectedServices.Any())
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را وارد کنید");
            return;
        }

        // Except skips services that are already assigned, and ToList takes a snapshot before the
        // loop removes items from Services. Row is the 1-based position at the time of adding:
        // with two rows present, the next one gets Row 3.
        foreach (var a in SelectedServices.Except(DoctorServices.Select(a => a.DoctorService.Service)).ToList())
        {
            DoctorServices.Add(new DoctorServiceDto
                { DoctorService = new AkDoctorServices { ServiceId = a.Id, Service = a }, Row = DoctorServices.Count + 1 });
            Services.Remove(a);
        }

        // The selection is cleared so that the same services are not offered for adding a second
        // time.
        SelectedServices.Clear();
    }

    #endregion

    #region IDialogAware

    public string Title => "مدیریت پزشک";
    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        // A user who is not a super admin gets a warning, and no data is loaded. The close request
        // goes through the dispatcher, so it runs after the open call has finished rather than
        // while it is still in progress.
        if (!ConstValues.User.IsSuperAdmin)
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            await Application.Current.Dispatcher.BeginInvoke(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
            });
            return;
        }

        var services = await repo.GetServices();
        allServices = services;
        // Sections come from the services' Section navigation, deduplicated by Id, so only
        // sections that have at least one service appear.
        Sections.AddRange(services.Select(a => a.Section).DistinctBy(a => a.Id));
        enumList = Enum.GetValues(typeof(WorkingDays)).Cast<WorkingDays>().ToList();
        WeekDays.AddRange(enumList.Select(a => new WeekDayModel
        {
            Name = a.GetDescription(),
            IsSelected = false,
            WorkingDay = a
        }));

        // Edit mode is chosen by the presence of the "isEdit" key, not by its value. In that case
        // the "doctor" parameter is read as the AkDoctors to edit.
        if (parameters.ContainsKey("isEdit"))
        {
            isEdit = true;
            editedDoctor = parameters.GetValue<AkDoctors>("doctor");
            DoctorUId = editedDoctor.UId;
            DoctorName = editedDoctor.Name;
            DoctorSchedules.AddRange(editedDoctor.DoctorSchedules.Select(a => new DoctorScheduleDto { Schedule = a }));
            DoctorServices.AddRange(
                editedDoctor.DoctorServices.Select(a => new DoctorServiceDto { DoctorService = a }));
        }
        else
        {
            // A new doctor takes its UId from the repository's GetLatestDoctorUId.
            DoctorUId = await repo.GetLatestDoctorUId();
        }
    }

    #endregion

    #region Classes

    /// <summary>
    /// Pairs each WorkingDays value with its description for the day checklist. Name is the field
    /// AddSchedule matches on.
    /// </summary>
    public class WeekDayModel
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public WorkingDays WorkingDay { get; set; }
    }

    #endregion

    /// <summary>
    /// Set only in edit mode, and Submit's edit branch reads and updates it.
    /// </summary>
    private AkDoctors editedDoctor;
}
