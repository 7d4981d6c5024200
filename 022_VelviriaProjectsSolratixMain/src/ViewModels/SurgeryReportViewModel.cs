/*
 * Runs a surgery report screen. Filter properties bound to the view are packed by Refresh into a
 * SurgeryReportFindRequest. GetResult then loads the matching surgeries, their services and their
 * receipts from the repository and turns each surgery into one row per service, with its payment
 * split across those rows. OnNavigatedTo fills the lookup lists once, and only for super admins.
 * The request field is shared state: Refresh writes it and then awaits GetResult, which reads it.
 * Column settings, export and footer totals are handled through commands, and column settings and
 * export are signalled by raising change notifications named ExportGrid and ActiveColumnsChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Dtos.Common;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class SurgeryReportViewModel : ViewModelBase, INavigationAware
{
    #region Private Fields

    /// <summary>
    /// While true, Refresh returns at once without querying; ClearFilters sets it for the length of
    /// its resets.
    /// </summary>
    private bool isLock;
    private readonly IDialogService dialogService;
    private readonly ISolratixRepo repo;
    private readonly IEventAggregator eventAggregator;
    /// <summary>
    /// Holds the last filter set built by Refresh; GetResult copies its fields into the repository
    /// query, so Refresh must assign it before calling GetResult.
    /// </summary>
    private SurgeryReportFindRequest request;
    private string? fromDate;
    private string? untilDate;
    private AkClinics? clinic;
    private AkServices? service;
    private DoctorDto? doctor;
    private MainUsers? user;
    /// <summary>
    /// Keeps every service returned by the repository, while Services holds only the ones in the
    /// Surgery category.
    /// </summary>
    private List<AkServices> allServices = new();

    #endregion

    #region Public Properties

    /// <summary>
    /// False while a refresh is in progress and set to true only after rows were loaded, so it
    /// stays false when the query returns nothing or throws.
    /// </summary>
    public bool NewDataRetrieved { get; set; }
    public ObservableCollection<SurgeryReportItem> SurgeryResult { get; set; } = new();
    public Columns? AllColumns { get; set; }
    public Columns? ActiveColumns { get; set; }

    public string? FromDate
    {
        get => fromDate;
        set => SetProperty(ref fromDate, value);
    }

    public string? UntilDate
    {
        get => untilDate;
        set => SetProperty(ref untilDate, value);
    }

    public ObservableCollection<AkClinics> Clinics { get; set; } = new();
    public ObservableCollection<AkServices> Services { get; set; } = new();
    public ObservableCollection<DoctorDto> Doctors { get; set; } = new();
    public ObservableCollection<MainUsers> Users { get; set; } = new();

    public MainUsers? User
    {
        get => user;
        set => SetProperty(ref user, value);
    }

    public AkClinics? Clinic
    {
        get => clinic;
        set => SetProperty(ref clinic, value);
    }

    public AkServices? Service
    {
        get => service;
        set => SetProperty(ref service, value);
    }

    public DoctorDto? Doctor
    {
        get => doctor;
        set => SetProperty(ref doctor, value);
    }
    #endregion

    #region Private Properties

    /// <summary>
    /// Set only after every lookup list has loaded; if it were unset, later navigations to this
    /// view would add the same items to the lists again.
    /// </summary>
    private bool isLoaded;

    #endregion

    public string? ServiceName
    {
        get => serviceName;
        set => SetProperty(ref serviceName, value);
    }

    public string? DoctorName
    {
        get => doctorName;
        set => SetProperty(ref doctorName, value);
    }

    public string? UserName
    {
        get => userName;
        set => SetProperty(ref userName, value);
    }

    public List<EnumModel<SurgeryStatuses>> TurnStatuses { get; set; } = EnumModel<SurgeryStatuses>.Items;
    public ObservableCollection<object> SelectedTurns { get; set; } = new();
    /// <summary>
    /// Holds the status items picked in the view; when it is empty, Refresh sends every
    /// SurgeryStatuses value, so no status filter applies.
    /// </summary>
    public ObservableCollection<object> SelectedStatuses { get; set; } = new();
    private string? serviceName;
    private string? doctorName;
    private string? userName;

    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }

    private bool isBusy;


    public PatientFindDto? PatientFindItem
    {
        get => patientFindItem;
        set => SetProperty(ref patientFindItem, value);
    }

    public ObservableCollection<PatientFindDto> Patients { get; set; } = new();
    private PatientFindDto? patientFindItem;

    #region Commands

    public DelegateCommand GridExportCommand { get; set; }
    public DelegateCommand GridSettingCommand { get; set; }
    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand ClearFiltersCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    public DelegateCommand<SurgeryReportItem> PaymentDetailCommand { get; set; }

    #endregion

    #region Ctor

    /// <summary>
    /// Wires each command to its private handler and listens to this instance's own PropertyChanged
    /// so that a change to FromDate can be copied into UntilDate.
    /// </summary>
    public SurgeryReportViewModel(IDialogService dialogService, ISolratixRepo repo, IEventAggregator eventAggregator)
    {
        Title = "گزارش جراحی";
        this.dialogService = dialogService;
        this.repo = repo;
        this.eventAggregator = eventAggregator;
        RefreshCommand = new DelegateCommand(Refresh);
        ClearFiltersCommand = new DelegateCommand(ClearFilters);
        GridSettingCommand = new DelegateCommand(GridSettings);
        GridExportCommand = new DelegateCommand(GridExport);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        PaymentDetailCommand = new DelegateCommand<SurgeryReportItem>(PaymentDetail);
        PropertyChanged += SurgeryReportViewModel_PropertyChanged;
    }

    #endregion

    #region Commands Execution

    /// <summary>
    /// Does nothing for a null row; otherwise opens the payment details dialog for that row's
    /// surgery.
    /// </summary>
    private void PaymentDetail(SurgeryReportItem? item)
    {
        if (item is null) return;
        DialogParameters paramer = new()
        {
            { "surgeryId", item.SurgeryId }
        };
        dialogService.ShowDialog("SurgeryPaymentDetailsDView", paramer);
    }

    /// <summary>
    /// Provides footer totals for the grid's unbound summary row: for the four money columns it
    /// sums the whole result set and marks the event handled, and any other column is left
    /// untouched.
    /// </summary>
    private void SetSummaries(object obj)
    {
        if (obj == null) return;
        var args = (GridUnBoundRowEventsArgs)obj;
        if (args.Column.MappingName == "ServicePrice")
        {
            // The n0 format uses group separators and no decimals in the current culture, so a sum
            // of 1234567.6 shows as 1,234,568 under an English culture.
            args.Value = $"{SurgeryResult.Sum(x => x.ServicePrice):n0}";
            args.Handled = true;
        }

        if (args.Column.MappingName == "Paid")
        {
            args.Value = $"{SurgeryResult.Sum(x => x.Paid):n0}";
            args.Handled = true;
        }

        if (args.Column.MappingName == "Remain")
        {
            args.Value = $"{SurgeryResult.Sum(a => a.Remain):n0}";
            args.Handled = true;
        }

        if (args.Column.MappingName == "Cashback")
        {
            args.Value = $"{SurgeryResult.Sum(a => a.Cashback):n0}";
            args.Handled = true;
        }
    }

    private void GridExport()
    {
        // ExportGrid is not a property; raising it lets anything listening to PropertyChanged
        // start the export.
        RaisePropertyChanged("ExportGrid");
    }

    /// <summary>
    /// Passes the full and current column sets to the selector dialog, and ActiveColumns changes
    /// only when the user answers Yes.
    /// </summary>
    private void GridSettings()
    {
        DialogParameters parameters = new()
        {
            { "title", "لیست نوبت ها" },
            { "allColumns", AllColumns },
            { "activeColumns", ActiveColumns }
        };
        dialogService.ShowDialog("GridColumnSelectorDView", parameters, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                ActiveColumns = r.Parameters.GetValue<Columns?>("activeColumns");
                // Like ExportGrid, this name exists only as a signal that the visible columns were
                // replaced.
                RaisePropertyChanged("ActiveColumnsChanged");
            }
        });
    }

    #endregion

    #region Private Methods
    
    /// <summary>
    /// Whenever FromDate changes, UntilDate is set to the same value, so choosing a start date also
    /// presets a one-day range.
    /// </summary>
    private void SurgeryReportViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(FromDate))
        {
            try
            {
                UntilDate = FromDate;
            }
            catch
            {
            }
        }
    }

    #region Filter Methods

    /// <summary>
    /// Resets every filter, including the status selection and the chosen patient, to its empty
    /// state.
    /// </summary>
    private void ClearFilters()
    {
        isLock = true;
        ServiceName = string.Empty;
        DoctorName = string.Empty;
        UserName = string.Empty;
        Service = null;
        Doctor = null;
        User = null;
        Doctor = null;
        Clinic = null;
        // UntilDate is cleared first, and then clearing FromDate fires the handler that copies
        // null into UntilDate again.
        FromDate = UntilDate = null;
        SelectedStatuses.Clear();
        PatientFindItem = null;
        RefreshCommand.Execute();
        isLock = false;
    }

    private async void Refresh()
    {
        if (isLock) return;

        // Marks the current rows as stale until GetResult finishes successfully.
        NewDataRetrieved = false;
        DateTime? fromDate = null;
        DateTime? untilDate = null;
        // Dates are Persian calendar strings; text that fails to parse is ignored, which leaves
        // that end of the range open.
        if (!string.IsNullOrEmpty(FromDate))
            try
            {
                fromDate = PersianDateTime.Parse(FromDate).ToDateTime();
            }
            catch
            {
            }

        if (!string.IsNullOrEmpty(UntilDate))
            try
            {
                untilDate = PersianDateTime.Parse(UntilDate).ToDateTime();
            }
            catch
            {
            }

        // The selected objects are cast back to EnumModel items; the status values are sent as
        // ints, for example statuses 1 and 3 become [1, 3].
        var types = SelectedStatuses?.Cast<EnumModel<SurgeryStatuses>>().Select(a => a.Value).ToList();
        request = new SurgeryReportFindRequest
        {
            FromTime = fromDate,
            UntilTime = untilDate,
            ClinicId = Clinic?.Id,
            DoctorName = DoctorName,
            ServiceName = ServiceName,
            UserName = UserName,
            Statuses = types != null && types.Any() ? types.Select(a => (int)a).ToList() :
                Enum.GetValues<SurgeryStatuses>().Select(a => (int)a).ToList(),
            PatientId = PatientFindItem?.PatientId,
        };
        // Any failure during the query clears the busy flag and shows the exception message
        // instead of leaving the screen in the busy state.
        try
        {
            await GetResult();
        }
        catch (Exception ex)
        {
            IsBusy = false;
            dialogService.ShowMessageDialog("هشدار", ex.Message);
        }
    }

    #endregion
    #endregion

    #region INavigationAware Members

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Runs its loading only until the first successful load. A user who is not a super admin sees
    /// a warning and the view's tab is closed by name through the event aggregator; isLoaded stays
    /// false in that case, so the check repeats on the next navigation.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (isLoaded) return;
        if (!ConstValues.User.IsSuperAdmin)
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("SurgeryReportView");
            return;
        }

        Patients.AddRange(await repo.GetPatientsForSearch());
        Clinics.AddRange(await repo.GetClinics());
        await repo.GetSections();
        var res = await repo.GetServices();
        allServices = res;
        // Only services whose section belongs to the Surgery category are offered in the service
        // filter.
        Services.AddRange(allServices!.Where(a => a.Section.Category == AkCategories.Surgery));
        Doctors.AddRange(await repo.GetFullDoctors());
        Users.AddRange(await repo.GetUsers());
        isLoaded = true;
    }

    /// <summary>
    /// Loads surgeries matching the shared request and rebuilds SurgeryResult from scratch.
    /// </summary>
    private async Task GetResult(int skip = 0, int take = 0)
    {
        IsBusy = true;
        var res = await repo.GetSurgeries(new TurnFindRequest
        {
            ClinicId = request.ClinicId,
            DoctorName = request.DoctorName,
            FromTime = request.FromTime,
            PatientId = request.PatientId,
            ServiceName = request.ServiceName,
            Statuses = request.Statuses,
            UserName = request.UserName,
            UntilTime = request.UntilTime,
        });
        // The old rows are cleared before the empty check, so a query with no matches leaves the
        // grid empty.
        SurgeryResult.Clear();
        if (res is null || !res.Any())
        {
            IsBusy = false;
            return;
        }
        // Services and receipts for all surgeries found are fetched in two batch calls and then
        // matched to each surgery by SurgeryId.
        var surgeryServices = await repo.GetSurgeryServices(res.Select(a => a.Surgery.Id));
        var surgeryReceives = await repo.GetSurgeryReceives(res.Select(a => a.Surgery.Id));
        res.ForEach(a =>
        {
            // Surgery services are attached only when at least one of them is Done, and then only
            // those in the Surgery category are kept.
            if (surgeryServices.Any(x => x.SurgeryId == a.Surgery.Id && x.Status == SurgeryServiceStatus.Done))
                a.Surgery.SurgeryServices = surgeryServices.Where(x =>
                    x.SurgeryId == a.Surgery.Id && x.Service.Section.Category == AkCategories.Surgery).ToList();
            if (surgeryReceives.Any(x => x.SurgeryId == a.Surgery.Id))
                a.Surgery.SurgeryReceives = surgeryReceives.Where(x => x.SurgeryId == a.Surgery.Id).ToList();
        });
        var reportItems = new List<SurgeryReportItem>();
        foreach (var surgery in res)
        {
            // A surgery with no Services collection produces no rows at all.
            if (surgery.Services is null) continue;
            var totalServices = surgery.Services.Sum(a => a.Price);
            var paid = surgery.Receives?.Sum(a => a.Amount) ?? 0;
            // Cashback is whatever was paid beyond the total service price; for services of 500
            // and 300 with 900 received, it is 100.
            var cashback = 0m;
            if (totalServices < paid)
                cashback = Math.Abs(totalServices - paid);
            var i = 0;
            // Payment is spent on the most expensive services first: each row takes the smaller of
            // its price and the amount still unspent. With 900 paid, the 500 row gets 500, leaving
            // 400, and the 300 row gets 300 with 0 remaining; only the last row carries the
            // cashback of 100.
            foreach (var service in surgery.Services.OrderByDescending(a => a.SurgeryService.Price))
            {
                service.Paid = paid > service.Price ? service.Price : paid;
                var serviceReport = new SurgeryReportItem
                {
                    SurgeryId = surgery.Surgery.Id,
                    Date = surgery.Date,
                    Doctor = surgery.Surgery.Doctor.Name,
                    Patient = surgery.Surgery.Patient.Name + " " + surgery.Surgery.Patient.LastName,
                    Row = reportItems.Count + 1,
                    TurnStatus = surgery.SurgeryStatus,
                    Clinic = surgery.Surgery.Clinic.Name,
                    Paid = service.Paid,
                    Remain = service.Price - service.Paid,
                    Service = service.Service,
                    ServicePrice = service.Price,
                    Cashback = i == surgery.Services.Count - 1 ? cashback : 0

                };
                reportItems.Add(serviceReport);
                // Reduces the unspent amount so the next, cheaper service gets only what is left.
                paid -= service.Paid;
                i++;
            }
        }

        // Rows are numbered in the order they were built and then shown newest date first, so Row
        // values follow build order rather than display order.
        SurgeryResult.AddRange(reportItems.OrderByDescending(a => a.Date));
        SurgeryResult.Refresh();
        NewDataRetrieved = true;
        IsBusy = false;
    }
    #endregion
}
