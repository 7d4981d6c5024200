/*
 * Backs the surgery list screen: it loads lookup lists once on first navigation, keeps the filter
 * values the user sets, and turns them into a search request for the repository. The view model
 * subscribes to its own PropertyChanged, so setting some filter properties triggers Refresh on its
 * own, while date and dropdown changes rely on the explicit commands. Refresh builds the shared
 * request field, counts matches to get a page count of 50 rows per page, and raises
 * RefreshFactors. GetAllSurgeriesCount and GetSurgeries then read that same request to fetch one
 * page and narrow the patient list. Row commands open Prism dialogs keyed by the selected Surgery
 * and refresh when a dialog returns Yes.
 */
#region

using Velviria.Core.Events;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Dtos.Common;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using PersianDateTime;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using System.Collections.ObjectModel;
using System.ComponentModel;

#endregion

namespace Velviria.Projects.Solratix.Main.ViewModels;

/// <summary>
/// Most row actions read the selected Surgery and go through its inner Surgery record for Id,
/// TurnId, Status and the checklist and payment flags.
/// </summary>
internal class SurgeryListViewModel : ViewModelBase, INavigationAware
{
    private readonly IDialogService dialogService;

    private readonly ISolratixRepo repo;

    private readonly IEventAggregator eventAggregator;

    /// <summary>
    /// Refresh replaces this on each run. GetSurgeries writes Skip, Take and TurnType into this
    /// same instance, so paging values stay on it until the next Refresh. GetAllSurgeriesCount
    /// creates one holding only TurnType when Refresh has not run yet.
    /// </summary>
    private TurnFindRequest request;

    private SurgeryDto surgery;

    private string fromDate;

    private string untilDate;

    private string desc;

    private AkClinics clinic;

    private AkServiceSections section;

    private AkServices service;

    private DoctorDto doctor;

    private MainUsers user;

    private SurgeryStatusModel surgeryStatus;

    /// <summary>
    /// Set only at the end of a full load in OnNavigatedTo, so later navigations skip reloading.
    /// When the permission check fails it stays false, so the check runs again on the next
    /// navigation.
    /// </summary>
    private bool isLoaded;

    private bool isReservedSurgery;

    private bool isCompleteReservedSurgery;

    private bool isCompleteSurgery;

    private int totalPages;

    private bool isNotConfirmedSurgery;

    /// <summary>
    /// The full patient search list, loaded once. Patients is rebuilt from it whenever
    /// GetFilteredPersons narrows it.
    /// </summary>
    private List<PatientFindDto> allPatients = new List<PatientFindDto>();

    private List<SurgeryDto> retrievedValues = new List<SurgeryDto>();

    /// <summary>
    /// The same list instance is cleared and refilled by every GetSurgeries call and then returned,
    /// so a caller holding an earlier result sees it change.
    /// </summary>
    private readonly List<SurgeryDto> surgeries = new List<SurgeryDto>();

    /// <summary>
    /// The unfiltered services list. Services is refilled from it whenever Section changes.
    /// </summary>
    private List<AkServices> allServices = new List<AkServices>();

    private bool isBusy;

    private string sectionName;

    private string serviceName;

    private string doctorName;

    private string userName;

    private int totalCount;

    private string patientInfo;

    private PatientFindDto patientFindItem;

    /// <summary>
    /// This is a plain auto property that raises no notification. While it is true, Refresh returns
    /// at once, which lets ClearFilters reset many properties without one search per property.
    /// </summary>
    public bool IsLock { get; set; }

    public string PatientInfo
    {
        get => patientInfo;
        set => SetProperty(ref patientInfo, value);
    }

    public PatientFindDto PatientFindItem
    {
        get => patientFindItem;
        set => SetProperty(ref patientFindItem, value);
    }

    public string SectionName
    {
        get => sectionName;
        set => SetProperty(ref sectionName, value);
    }

    public string ServiceName
    {
        get => serviceName;
        set => SetProperty(ref serviceName, value);
    }

    public string DoctorName
    {
        get => doctorName;
        set => SetProperty(ref doctorName, value);
    }

    public string UserName
    {
        get => userName;
        set => SetProperty(ref userName, value);
    }

    public int TotalCount
    {
        get => totalCount;
        set => SetProperty(ref totalCount, value);
    }

    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }

    public bool IsCompleteSurgery
    {
        get => isCompleteSurgery;
        set => SetProperty(ref isCompleteSurgery, value);
    }

    /// <summary>
    /// Refresh resets this to false and GetSurgeries sets it to true after it loads a page.
    /// </summary>
    public bool NewDataRetrieved { get; set; }

    public bool IsNotConfirmedSurgery
    {
        get => isNotConfirmedSurgery;
        set => SetProperty(ref isNotConfirmedSurgery, value);
    }

    public int TotalPages
    {
        get => totalPages;
        set => SetProperty(ref totalPages, value);
    }

    /// <summary>
    /// Both column sets are passed to the column selector dialog, and GridSettings replaces
    /// ActiveColumns when that dialog returns Yes.
    /// </summary>
    public Columns AllColumns { get; set; }

    public Columns ActiveColumns { get; set; }

    public bool IsCompleteReservedSurgery
    {
        get => isCompleteReservedSurgery;
        set => SetProperty(ref isCompleteReservedSurgery, value);
    }

    public bool IsReservedSurgery
    {
        get => isReservedSurgery;
        set => SetProperty(ref isReservedSurgery, value);
    }

    public ObservableCollection<AkClinics> Clinics { get; set; } = new();

    public ObservableCollection<AkServiceSections> Sections { get; set; } = new();

    public ObservableCollection<AkServices> Services { get; set; } = new();

    public ObservableCollection<DoctorDto> Doctors { get; set; } = new();

    public ObservableCollection<MainUsers> Users { get; set; } = new();

    public ObservableCollection<object> SelectedTurns { get; set; } = new();

    public string Desc
    {
        get => desc;
        set => SetProperty(ref desc, value);
    }

    public string FromDate
    {
        get => fromDate;
        set => SetProperty(ref fromDate, value);
    }

    public string UntilDate
    {
        get => untilDate;
        set => SetProperty(ref untilDate, value);
    }

    public MainUsers User
    {
        get => user;
        set => SetProperty(ref user, value);
    }

    public AkClinics Clinic
    {
        get => clinic;
        set => SetProperty(ref clinic, value);
    }

    public AkServiceSections Section
    {
        get => section;
        set => SetProperty(ref section, value);
    }

    public AkServices Service
    {
        get => service;
        set => SetProperty(ref service, value);
    }

    public List<EnumModel<SurgeryStatuses>> TurnStatuses { get; set; } = EnumModel<SurgeryStatuses>.Items;

    public ObservableCollection<PatientFindDto> Patients { get; set; } = new();

    /// <summary>
    /// Refresh casts every item here to EnumModel&lt;SurgeryStatuses&gt;, so only items taken from
    /// TurnStatuses may be added. If the collection is empty, Refresh searches across all statuses.
    /// </summary>
    public ObservableCollection<object> SelectedStatuses { get; set; } = new();

    public DoctorDto Doctor
    {
        get => doctor;
        set => SetProperty(ref doctor, value);
    }

    public SurgeryDto Surgery
    {
        get => surgery;
        set => SetProperty(ref surgery, value);
    }

    public DelegateCommand TodayCommand { get; set; }

    public DelegateCommand TomorrowCommand { get; set; }

    public DelegateCommand WeekCommand { get; set; }

    public DelegateCommand MonthCommand { get; set; }

    public DelegateCommand GridSettingCommand { get; set; }

    public DelegateCommand EditSurgeryCommand { get; set; }

    public DelegateCommand AddTurnCommand { get; set; }

    public DelegateCommand RefreshCommand { get; set; }

    public DelegateCommand ClearFiltersCommand { get; set; }

    public DelegateCommand SurgeryReceiveCommand { get; set; }

    public DelegateCommand SurgeryCheckListCommand { get; set; }

    public DelegateCommand SurgeryConfirmCommand { get; set; }

    public DelegateCommand ReceivePhotographyCommand { get; set; }

    public DelegateCommand ReceiveAzmayeshCommand { get; set; }

    public DelegateCommand TurnConfirmCommand { get; set; }

    public DelegateCommand ShowProfileCommand { get; set; }
    public DelegateCommand ShowSurgeryProfileCommand { get; set; }
    public DelegateCommand SurgeryReportCommand { get; set; }
    public DelegateCommand TurnProfileCommand { get; set; }

    public DelegateCommand ShowCheckListCommand { get; set; }

    public DelegateCommand AddPostUpCommand { get; set; }

    public DelegateCommand DeleteSurgeryCommand { get; set; }

    /// <summary>
    /// Subscribing to its own PropertyChanged means the handler runs for every property set after
    /// construction, including the ones made inside the handler itself.
    /// </summary>
    public SurgeryListViewModel(
        IDialogService dialogService,
        ISolratixRepo repo,
        IEventAggregator eventAggregator)
    {
        Title = "مدیریت جراحی ها";
        AddPostUpCommand = new DelegateCommand(AddPostUp);

        this.dialogService = dialogService;
        this.repo = repo;
        this.eventAggregator = eventAggregator;
        RefreshCommand = new DelegateCommand(Refresh);
        EditSurgeryCommand = new DelegateCommand(EditSurgery);
        TodayCommand = new DelegateCommand(Today);
        TomorrowCommand = new DelegateCommand(Tomorrow);
        WeekCommand = new DelegateCommand(Week);
        MonthCommand = new DelegateCommand(Month);
        DeleteSurgeryCommand = new DelegateCommand(DeleteSurgery);
        ClearFiltersCommand = new DelegateCommand(ClearFilters);
        SurgeryReceiveCommand = new DelegateCommand(SurgeryReceive);
        SurgeryCheckListCommand = new DelegateCommand(SurgeryCheckList);
        SurgeryConfirmCommand = new DelegateCommand(SurgeryConfirm);
        ReceivePhotographyCommand = new DelegateCommand(ReceivePhotography);
        ReceiveAzmayeshCommand = new DelegateCommand(ReceiveAzmayesh);
        TurnConfirmCommand = new DelegateCommand(TurnConfirm);
        ShowProfileCommand = new DelegateCommand(ShowProfile);
        ShowSurgeryProfileCommand = new DelegateCommand(ShowSurgeryProfile);
        SurgeryReportCommand = new DelegateCommand(SurgeryReport);
        GridSettingCommand = new DelegateCommand(GridSettings);
        TurnProfileCommand = new DelegateCommand(TurnProfile);
        ShowCheckListCommand = new DelegateCommand(ShowCheckList);
        PropertyChanged += SurgeryListViewModel_PropertyChanged;
    }

    /// <summary>
    /// True only when the most recent handled property change was PatientFindItem.
    /// GetFilteredPersons then keeps the patient list as it is, so picking a patient does not
    /// shrink the list it was picked from.
    /// </summary>
    private bool isPatientFiltered;

    /// <summary>
    /// Needs a selected surgery and a super admin user. After the user confirms, the async callback
    /// asks the repository whether deletion is allowed, deletes, then refreshes.
    /// </summary>
    private void DeleteSurgery()
    {
        if (Surgery == null)
        {
            return;
        }

        if (!ConstValues.User.IsSuperAdmin)
        {
            dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید");
            return;
        }

        dialogService.ShowMessageDialog(
            "هشدار",
            "آیا از حذف این نوبت اطمینان دارید؟ " +
            $"تمام اطلاعات مربوط به این جراحی بجز اطلاعات بهجو حذف خواهند شد",
            MessageDialogButtons.YesNo,
            async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The callback reads Surgery when the user answers, not when the dialog
                    // opened.
                    if (!await repo.CanSurgeryDeleted(Surgery.Surgery.Id))
                    {
                        dialogService.ShowMessageDialog(
                            "هشدار",
                            "امکان حذف این جراحی وجود ندارد");
                        return;
                    }

                    await repo.DeleteSurgery(Surgery.Surgery.Id);

                    dialogService.ShowMessageDialog("پیغام", "حذف نوبت با موفقیت انجام شد");
                    RefreshCommand.Execute();
                }
            });
    }

    /// <summary>
    /// This is an async void handler. It asks the repository whether a post-up already exists for
    /// this surgery and refuses if one does, so at most one post-up dialog entry is made per
    /// surgery from here.
    /// </summary>
    private async void AddPostUp()
    {
        if (Surgery == null)
        {
            return;
        }

        if (await repo.SurgeryHasPostup(Surgery.Surgery.Id))
        {
            dialogService.ShowMessageDialog(
                "هشدار",
                "برای این جراحی قبلا نوبت پست آپ ثبت شده است");
            return;
        }

        var parameters = new DialogParameters
        {
            { "surgeryId", Surgery.Surgery.Id }
        };

        dialogService.ShowDialog(
            "AddPostUpDView",
            parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
    }

    private void ShowCheckList()
    {
    }

    /// <summary>
    /// This passes the TurnId of the selected surgery, not its Id, because the profile dialog works
    /// on the turn.
    /// </summary>
    private void TurnProfile()
    {
        if (Surgery == null)
        {
            dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
            return;
        }

        var parameters = new DialogParameters
        {
            { "turnId", Surgery.Surgery.TurnId }
        };

        dialogService.ShowDialog("TurnProfileDView", parameters, null);
    }

    /// <summary>
    /// The dialog gets both column sets and sends back the chosen set under the same activeColumns
    /// key.
    /// </summary>
    private void GridSettings()
    {
        var parameters = new DialogParameters
        {
            { "title", "لیست جراحی ها" },
            { "allColumns", AllColumns },
            { "activeColumns", ActiveColumns }
        };

        dialogService.ShowDialog(
            "GridColumnSelectorDView",
            parameters,
            r =>
            {
                if (r.Result != ButtonResult.Yes)
                {
                    return;
                }

                ActiveColumns = r.Parameters.GetValue<Columns>("activeColumns");
                // ActiveColumns is an auto property with no notification, so this named
                // notification is the only signal listeners get that the columns changed.
                RaisePropertyChanged("ActiveColumnsChanged");
            });
    }

    /// <summary>
    /// A report opens only for surgeries whose status is Done. Other statuses get a warning
    /// instead.
    /// </summary>
    private void SurgeryReport()
    {
        if (Surgery == null)
        {
            return;
        }

        if (Surgery.Surgery.Status != SurgeryStatuses.Done)
        {
            dialogService.ShowMessageDialog(
                "هشدار",
                "فقط جراحی های انجام شده می توانند انتخاب شوند");
            return;
        }

        var parameters = new DialogParameters
        {
            { "surgeryId", Surgery.Surgery.Id }
        };

        dialogService.ShowDialog("SurgeryReportDView", parameters, null);
    }

    private void ShowSurgeryProfile()
    {
        if (Surgery == null)
        {
            return;
        }

        var parameters = new DialogParameters
        {
            { "surgeryId", Surgery.Surgery.Id }
        };

        dialogService.ShowDialog("SurgeryProfileDView", parameters, null);
    }

    /// <summary>
    /// There are two gates in order. The first is the checklist flag already on the loaded DTO,
    /// with no call made. The second is a repository check that all receives are complete. The
    /// dialog gets the surgery time along with its id.
    /// </summary>
    private async void TurnConfirm()
    {
        if (Surgery == null)
        {
            return;
        }

        if (!Surgery.Surgery.IsCompleteCheckList)
        {
            dialogService.ShowMessageDialog(
                "هشدار",
                "چک لیست جراحی تکمیل نشده است");
            return;
        }

        if (!await repo.HasCompleteReceives(Surgery.Surgery.Id))
        {
            dialogService.ShowMessageDialog(
                "هشدار",
                "دریافت های جراحی تکمیل نشده است");
            return;
        }

        var parameters = new DialogParameters
        {
            { "time", Surgery.Surgery.Time },
            { "surgeryId", Surgery.Surgery.Id }
        };

        dialogService.ShowDialog(
            "TurnConfirmDView",
            parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
    }

    /// <summary>
    /// Shares PreSurgeryDView with ReceivePhotography. The type parameter selects which pre-surgery
    /// task the dialog handles.
    /// </summary>
    private void ReceiveAzmayesh()
    {
        if (Surgery == null)
        {
            return;
        }

        var parameters = new DialogParameters
        {
            { "type", PreSurgeryTaskTypes.Azmayesh },
            { "surgeryId", Surgery.Surgery.Id }
        };

        dialogService.ShowDialog(
            "PreSurgeryDView",
            parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
    }

    private void ReceivePhotography()
    {
        if (Surgery == null)
        {
            return;
        }

        var parameters = new DialogParameters
        {
            { "type", PreSurgeryTaskTypes.Photogaraphy },
            { "surgeryId", Surgery.Surgery.Id }
        };

        dialogService.ShowDialog(
            "PreSurgeryDView",
            parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
    }

    /// <summary>
    /// Opens the confirm dialog for the selected surgery and refreshes when it returns Yes.
    /// </summary>
    private void SurgeryConfirm()
    {
        if (Surgery == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ جراحی انتخاب نشده است");
            return;
        }

        var parameters = new DialogParameters
        {
            { "surgeryId", Surgery.Surgery.Id }
        };

        dialogService.ShowDialog(
            "SurgeryConfirmDView",
            parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
    }

    private void SurgeryCheckList()
    {
        if (Surgery == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ جراحی انتخاب نشده است");
            return;
        }

        var parameters = new DialogParameters
        {
            { "surgeryId", Surgery.Surgery.Id }
        };

        dialogService.ShowDialog(
            "SurgeryCheckListDView",
            parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
    }

    /// <summary>
    /// Only the names listed further down start a refresh. Changes to Clinic, Doctor, Service,
    /// User, Desc, FromDate, UntilDate or Section do not, so the date and clear commands call
    /// Refresh themselves.
    /// </summary>
    private void SurgeryListViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // These names are skipped so that busy toggling and the reload signal never start a
        // refresh themselves, which would loop back into this handler, and so that the counts
        // Refresh itself sets do not reset isPatientFiltered.
        if (e.PropertyName == "IsBusy" || e.PropertyName == "RefreshFactors" || e.PropertyName == nameof(TotalCount) || e.PropertyName == nameof(TotalPages))
        {
            return;
        }

        // Every handled change overwrites this flag, so any later filter change turns patient
        // narrowing back on.
        isPatientFiltered = e.PropertyName == nameof(PatientFindItem);

        if (new List<string?>
            {
                "ServiceName", "DoctorName", "UserName", "PatientInfo", "PatientFindItem"
            }.Contains(e.PropertyName))
        {
            RefreshCommand.Execute();
        }
        else if (e.PropertyName == "SectionName")
        {
            // Matches the typed section name to a loaded section. Setting Section re-enters this
            // handler under the name Section, which rebuilds Services before the refresh below
            // runs. If no section has that name, Section becomes null and all services are listed.
            Section = Sections.FirstOrDefault(a => a.Name == SectionName);
            RefreshCommand.Execute();
        }

        if (e.PropertyName == "Section")
        {
            // Services is cleared and refilled rather than filtered in place, so the bound list
            // always mirrors allServices restricted to the current section.
            Services.Clear();
            if (Section != null)
            {
                Services.AddRange(
                    allServices.Where(a => a.SectionId == Section.Id));
            }
            else
            {
                Services.AddRange(allServices);
            }
        }

        if (e.PropertyName == "FromDate")
        {
            try
            {
                // Copying FromDate into UntilDate makes a lone start date a one-day range. For
                // example, Week sets FromDate to today, this sets UntilDate to today, and Week
                // then overwrites UntilDate with today plus seven days.
                UntilDate = FromDate;
            }
            catch
            {
            }
        }

        // These flags are derived from the selected surgery's status and checklist. For example,
        // status Ready with checklist and payment complete gives IsReservedSurgery true,
        // IsCompleteReservedSurgery true, IsNotConfirmedSurgery false and IsCompleteSurgery false.
        if (e.PropertyName == "Surgery")
        {
            if (Surgery == null)
            {
                IsReservedSurgery = IsCompleteReservedSurgery = false;
                IsNotConfirmedSurgery = false;
                return;
            }

            IsReservedSurgery = Surgery.Surgery.Status is SurgeryStatuses.Waiting
                or SurgeryStatuses.Ready;
            IsCompleteReservedSurgery = Surgery.Surgery.IsCompleteCheckList &&
                                        Surgery.Surgery.IsCompletePayment &&
                                        Surgery.Surgery.Status == SurgeryStatuses.Ready;
            IsNotConfirmedSurgery = Surgery.Surgery.Status == SurgeryStatuses.Waiting;
            IsCompleteSurgery = Surgery.Surgery.Status == SurgeryStatuses.Done;
        }
    }

    /// <summary>
    /// Opens the receive dialog for the selected surgery and refreshes on Yes.
    /// </summary>
    private void SurgeryReceive()
    {
        if (Surgery == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ جراحی انتخاب نشده است");
            return;
        }

        var parameters = new DialogParameters
        {
            { "surgeryId", Surgery.Surgery.Id }
        };

        dialogService.ShowDialog(
            "SurgeryReceiveDView",
            parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
    }

    /// <summary>
    /// Opens the patient profile dialog using the patient id from the selected surgery.
    /// </summary>
    private void ShowProfile()
    {
        if (Surgery == null)
        {
            return;
        }

        var parameters = new DialogParameters
        {
            { "patientId", Surgery.Surgery.Patient.Id }
        };

        dialogService.ShowDialog(
            "PatientProfileDView",
            parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
    }

    private void ClearFilters()
    {
        // While the lock is on, each assignment still runs the property handler, which rebuilds
        // Services and copies FromDate into UntilDate, but every refresh it starts returns at
        // once. Only the final Execute searches.
        IsLock = true;
        Service = null;
        Section = null;
        Doctor = null;
        User = null;
        Doctor = null;
        Clinic = null;
        Desc = null;
        UntilDate = null;

        FromDate = null;
        // Leaving the selection empty makes Refresh search across all statuses.
        SelectedStatuses.Clear();
        PatientInfo = null;
        PatientFindItem = null;
        UserName = ServiceName = SectionName = DoctorName = string.Empty;
        IsLock = false;
        RefreshCommand.Execute();
    }

    /// <summary>
    /// Both dates are today's date and today plus 30 days, converted to Shamsi strings. Refresh
    /// parses those strings back into DateTime values.
    /// </summary>
    private void Month()
    {
        FromDate = DateTime.Now.ConvertMiladiToShamsi();
        UntilDate = DateTime.Now.AddDays(30).ConvertMiladiToShamsi();
        RefreshCommand.Execute();
    }

    private void Week()
    {
        FromDate = DateTime.Now.ConvertMiladiToShamsi();
        UntilDate = DateTime.Now.AddDays(7).ConvertMiladiToShamsi();
        RefreshCommand.Execute();
    }

    /// <summary>
    /// FromDate and UntilDate are both set to tomorrow, so the search covers a single day.
    /// </summary>
    private void Tomorrow()
    {
        FromDate = DateTime.Now.AddDays(1).ConvertMiladiToShamsi();
        UntilDate = DateTime.Now.AddDays(1).ConvertMiladiToShamsi();
        RefreshCommand.Execute();
    }

    private void Today()
    {
        FromDate = DateTime.Now.ConvertMiladiToShamsi();
        UntilDate = DateTime.Now.ConvertMiladiToShamsi();
        RefreshCommand.Execute();
    }

    private void EditSurgery()
    {
    }

    /// <summary>
    /// Builds a new request from the current filters and recomputes the page count. It does not
    /// load rows itself; it raises RefreshFactors for listeners.
    /// </summary>
    private void Refresh()
    {
        if (IsLock)
        {
            return;
        }

        NewDataRetrieved = false;

        DateTime? fromTime = null;
        DateTime? untilTime = null;

        // A date string that fails to parse is dropped silently, so that side of the range is left
        // open instead of the refresh failing.
        if (!string.IsNullOrEmpty(FromDate))
        {
            try
            {
                fromTime = PersianDateTime.Parse(FromDate).ToDateTime();
            }
            catch
            {
            }
        }

        if (!string.IsNullOrEmpty(UntilDate))
        {
            try
            {
                untilTime = PersianDateTime.Parse(UntilDate).ToDateTime();
            }
            catch
            {
            }
        }

        // Empty PatientInfo is sent as null, while the other name filters are passed through as
        // they are, which includes the empty strings ClearFilters sets.
        request = new TurnFindRequest
        {
            FromTime = fromTime,
            UntilTime = untilTime,
            ClinicId = Clinic?.Id,
            DoctorName = DoctorName,
            ServiceName = ServiceName,
            UserName = UserName,
            Desc = Desc,
            SectionName = SectionName,
            PatientId = PatientFindItem?.PatientId,
            PatientInfo = string.IsNullOrEmpty(PatientInfo) ? null : PatientInfo,
            Statuses = SelectedStatuses?.Cast<EnumModel<SurgeryStatuses>>().Select(a => a.Value)
                .ToList() is { } statuses && statuses.Any()
                ? statuses.Select(a => (int)a).ToList()
                : Enum.GetValues<SurgeryStatuses>().Select(a => (int)a).ToList()
        };

        // The decimal cast avoids integer division. With 120 matches, 120 / 50 = 2.4 rounds up to
        // 3 pages, and 0 matches gives 0 pages.
        TotalPages = (int)Math.Ceiling((decimal)GetAllSurgeriesCount() / 50);
        // The handler skips this name, so raising it cannot start another refresh.
        RaisePropertyChanged("RefreshFactors");
    }

    /// <summary>
    /// Returning false tells Prism not to reuse an existing instance of this view for a navigation
    /// request.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return false;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// This is an async void handler. Lookups load in sequence: clinics, patients, services,
    /// sections limited to category Co, services limited to those sections, and doctors with at
    /// least one service in a Co section. After that, one refresh runs.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (isLoaded)
        {
            return;
        }

        // When permission is missing, this shows the warning and asks for the tab to be closed;
        // nothing is loaded.
        if (!PermissionChecker.HasPermission(typeof(SurgeryListView)))
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(SurgeryListView));
            return;
        }

        // These collections are appended to, not replaced, so isLoaded is what keeps a second
        // navigation from adding duplicates.
        Clinics.AddRange(await repo.GetClinics());
        allPatients.AddRange(await repo.GetPatientsForSearch());
        this.Patients.AddRange(allPatients);

        allServices = await repo.GetServices();

        Sections.AddRange((await repo.GetSections()).Where(a =>
            a.Category == AkCategories.Co));

        Services.AddRange(
            allServices.Where(a => Sections.Any(x => x.Id == a.SectionId)));

        Doctors.AddRange((await repo.GetFullDoctors()).Where(a =>
            a.Services.Any(x => x.Section.Category == AkCategories.Co)));

        Users.AddRange(await repo.GetUsers());
        RefreshCommand.Execute();

        isLoaded = true;
    }

    /// <summary>
    /// Runs the count synchronously against the current request and stores it in TotalCount. IsBusy
    /// is set here and cleared only at the end of GetSurgeries.
    /// </summary>
    internal int GetAllSurgeriesCount()
    {
        IsBusy = true;
        request ??= new TurnFindRequest
        {
            TurnType = AkTurnTypes.Surgery
        };
        TotalCount = repo.GetAllSurgeriesCount(request);
        return TotalCount;
    }

    /// <summary>
    /// Fetches one page using the shared request, writing skip, take and the surgery turn type into
    /// it. The repository call is awaited synchronously through AsyncHelpers.RunSync, so the caller
    /// blocks until the page arrives.
    /// </summary>
    internal IEnumerable<SurgeryDto> GetSurgeries(int skip, int take)
    {
        IsBusy = true;
        TurnFindRequest req;
        if (request != null)
        {
            req = request;
            req.Skip = skip;
            req.Take = take;
            req.TurnType = AkTurnTypes.Surgery;
        }
        else
        {
            req = new TurnFindRequest
            {
                Skip = skip,
                Take = take,
                TurnType = AkTurnTypes.Surgery
            };
        }

        var res = AsyncHelpers.RunSync(() => repo.GetSurgeries(req));

        surgeries.Clear();
        // Row numbers restart at 1 on every page. For example, with skip 50 and take 50 the first
        // row on the page gets Row 1, not 51.
        res.ForEach(a =>
        {
            a.Row = res.IndexOf(a) + 1;
        });

        surgeries.AddRange(res);

        NewDataRetrieved = true;

        // The patient list is narrowed using the same request, including its paging values.
        GetFilteredPersons(req);

        IsBusy = false;
        return surgeries;
    }

    /// <summary>
    /// Narrows Patients to the patients the repository returns for the request, matched by
    /// PatientId and sorted by FullName. It is skipped when the current refresh came from picking a
    /// patient.
    /// </summary>
    private void GetFilteredPersons(TurnFindRequest req)
    {
        if (isPatientFiltered)
        {
            return;
        }
        var patients = repo.GetSurgeryPatients(req);
        Patients.Clear();
        Patients.AddRange(allPatients.Where(x => patients.Contains(x.PatientId))
            .OrderBy(a => a.FullName));
    }

    /// <summary>
    /// Pairs a display name with a SurgeryStatuses value.
    /// </summary>
    public record SurgeryStatusModel(string Name, SurgeryStatuses Status);
}
