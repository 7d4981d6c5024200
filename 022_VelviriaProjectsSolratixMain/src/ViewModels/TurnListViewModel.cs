/*
 * Backs a paged, filterable list of turns with actions on the selected turn or turns. Filter
 * properties feed Refresh, which builds one shared TurnFindRequest, asks the repository for the
 * matching count, derives TotalPages at 50 rows a page and raises RefreshFactors. GetTurns then
 * serves page rows from that same request, numbers them and narrows the patient picker to patients
 * in the result. A single PropertyChanged handler on the view model re-runs Refresh for the name
 * and patient filters, rebuilds Services when Section changes and sets the action flags from the
 * selected turn's status. Action commands check the selection and status, open a named Prism
 * dialog with ids as parameters and refresh when it returns Yes.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System.Collections.ObjectModel;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Velviria.Projects.Solratix.Main.Net.Tests")]
namespace Velviria.Projects.Solratix.Main.ViewModels
{
    /// <summary>
    /// Also a Prism navigation target: OnNavigatedTo loads the lookup lists once, before the first
    /// refresh.
    /// </summary>
    internal class TurnListViewModel : ViewModelBase, INavigationAware
    {
        private readonly IDialogService dialogService;
        private readonly ISolratixRepo repo;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Shared by Refresh, GetAllTurnsCount and GetTurns. GetTurns writes Skip and Take into it
        /// in place; Refresh replaces it with a new object each time, which drops those values.
        /// </summary>
        private TurnFindRequest request;
        private TurnDto? turn;
        private string? fromDate;
        private string? untilDate;
        private string? desc;
        private AkClinics? clinic;
        private AkServiceSections? section;
        private AkServices? service;
        private DoctorDto? doctor;
        private MainUsers? user;
        private bool isFollowUpEnabled;
        private bool isPatientComingEnabled;
        private TurnStatusModel? turnStatus;
        private bool isCounterEnabled;
        /// <summary>
        /// Set at the end of OnNavigatedTo so later navigations to this instance skip the lookup
        /// loading.
        /// </summary>
        private bool isLoaded;
        private bool isTurnDone;
        private bool isReadyForSurgery;
        private int totalPages;
        private string? sectionName;
        private string? serviceName;
        private string? doctorName;
        private string? userName;
        private bool isBusy;
        private int totalCount;
        private string? patientInfo;
        private PatientFindDto? patientFindItem;
       /// <summary>
       /// Full patient list loaded once on navigation; Patients is the visible subset rebuilt from
       /// it by GetFilteredPersons.
       /// </summary>
       private List<PatientFindDto> allPatients = new List<PatientFindDto>();
       /// <summary>
       /// Buffer that GetTurns clears, refills and returns, so a caller that kept an earlier result
       /// sees the newest page in it.
       /// </summary>
       private readonly List<TurnDto> turns = new();
        /// <summary>
        /// True only when the last handled property change was PatientFindItem; while true,
        /// GetFilteredPersons leaves Patients as it is.
        /// </summary>
        private bool isPatientFiltered;
        /// <summary>
        /// Refresh switches this to Multiple only when the status filter is Default, the only case
        /// where sending several turns is allowed.
        /// </summary>
        private Syncfusion.UI.Xaml.Grid.GridSelectionMode selectionMode = Syncfusion.UI.Xaml.Grid.GridSelectionMode.Single;
        /// <summary>
        /// Every service from the repository; Services is refilled from it whenever Section
        /// changes.
        /// </summary>
        private IEnumerable<AkServices> allServices = new List<AkServices>();

        public bool IsLock { get; set; }
        public PatientFindDto? PatientFindItem
        {
            get => patientFindItem;
            set => SetProperty(ref patientFindItem, value);
        }
        public string? PatientInfo
        {
            get => patientInfo;
            set => SetProperty(ref patientInfo, value);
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
        public string? SectionName
        {
            get => sectionName;
            set => SetProperty(ref sectionName, value);
        }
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
        /// <summary>
        /// Cleared at the start of Refresh and set once GetTurns has loaded a page, so it tells
        /// whether rows match the current request.
        /// </summary>
        public bool NewDataRetrieved { get; set; } = false;
        public int TotalPages
        {
            get => totalPages;
            set => SetProperty(ref totalPages, value);
        }
        public bool IsReadyForSurgery
        {
            get => isReadyForSurgery;
            set => SetProperty(ref isReadyForSurgery, value);
        }
        public ObservableCollection<AkClinics> Clinics { get; set; } = new();
        public ObservableCollection<AkServiceSections> Sections { get; set; } = new();
        public ObservableCollection<AkServices> Services { get; set; } = new();
        public ObservableCollection<DoctorDto> Doctors { get; set; } = new();
        public ObservableCollection<MainUsers> Users { get; set; } = new();
        /// <summary>
        /// Filled from the grid's selection. SendCounter casts every item to TurnDto, so only turn
        /// rows may be put here.
        /// </summary>
        public ObservableCollection<object> SelectedTurns { get; set; } = new();
        public ObservableCollection<PatientFindDto> Patients { get; set; } = new();
        /// <summary>
        /// AllColumns and ActiveColumns are handed to the column selector dialog; ActiveColumns is
        /// replaced only when that dialog returns Yes.
        /// </summary>
        public Columns? AllColumns { get; set; }
        public Columns? ActiveColumns { get;set; }
        public bool IsTurnDone
        {
            get => isTurnDone;
            set => SetProperty(ref isTurnDone, value);
        }
        public bool IsCounterEnabled
        {
            get => isCounterEnabled;
            set => SetProperty(ref isCounterEnabled, value);
        }
        public GridSelectionMode SelectionMode
        {
            get => selectionMode;
            set => SetProperty(ref selectionMode, value);
        }
        public TurnStatusModel? TurnStatus
        {
            get => turnStatus;
            set => SetProperty(ref turnStatus, value);
        }
        /// <summary>
        /// Pairs a status value with its description text for the status filter list.
        /// </summary>
        public record TurnStatusModel(string Name, AkTurnStatuses Status);
        /// <summary>
        /// Built once in the constructor; TurnStatus is one of these entries or null for no status
        /// filter.
        /// </summary>
        public List<TurnStatusModel> TurnStatuses { get; set; }
        public bool IsPatientComingEnabled
        {
            get => isPatientComingEnabled;
            set => SetProperty(ref isPatientComingEnabled, value);
        }
        public bool IsFollowUpEnabled
        {
            get => isFollowUpEnabled;
            set => SetProperty(ref isFollowUpEnabled, value);
        }

        public string? Desc
        {
            get => desc;
            set => SetProperty(ref desc, value);
        }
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
        public AkServiceSections? Section
        {
            get => section;
            set => SetProperty(ref section, value);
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
        public TurnDto? Turn
        {
            get => turn;
            set => SetProperty(ref turn, value);
        }

        #region Commands
        public Prism.Commands.DelegateCommand GridExportCommand { set; get; }

        public Prism.Commands.DelegateCommand TodayCommand { set; get; }
        public Prism.Commands.DelegateCommand TomorrowCommand { set; get; }
        public Prism.Commands.DelegateCommand WeekCommand { set; get; }
        public Prism.Commands.DelegateCommand MonthCommand { set; get; }
        public Prism.Commands.DelegateCommand FollowUpCommand { set; get; }
        public Prism.Commands.DelegateCommand PatientComingCommand { set; get; }
        public Prism.Commands.DelegateCommand TurnConfirmCommand { set; get; }
        public Prism.Commands.DelegateCommand AddSurgeryCommand { set; get; }
        public Prism.Commands.DelegateCommand GridSettingCommand { set; get; }
        public Prism.Commands.DelegateCommand EditTurnCommand { set; get; }
        public Prism.Commands.DelegateCommand AddTurnCommand { set; get; }
        public Prism.Commands.DelegateCommand RefreshCommand { set; get; }
        public Prism.Commands.DelegateCommand ClearFiltersCommand { set; get; }
        public Prism.Commands.DelegateCommand SendCounterCommand { set; get; }
        public Prism.Commands.DelegateCommand ShowProfileCommand { set; get; }
        public Prism.Commands.DelegateCommand TurnProfileCommand { set; get; }
        public Prism.Commands.DelegateCommand<object> EditReceiveCommand { set; get; }
        public Prism.Commands.DelegateCommand<TurnDto?> TurnDoubleClickedCommand { set; get; }
        public Prism.Commands.DelegateCommand DeleteTurnCommand { set; get; }
        #endregion
        /// <summary>
        /// Binds each command to its handler and subscribes to this instance's own PropertyChanged,
        /// so that editing a filter property drives the refresh logic.
        /// </summary>
        public TurnListViewModel(IDialogService dialogService, ISolratixRepo repo, IEventAggregator eventAggregator)
        {
            Title = "مدیریت نوبت ها";
            this.dialogService = dialogService;
            this.repo = repo;
            this.eventAggregator = eventAggregator;
            AddTurnCommand = new(AddTurn);
            RefreshCommand = new(Refresh);
            EditTurnCommand = new(EditTurn);
            TodayCommand = new(Today);
            TomorrowCommand = new(Tomorrow);
            WeekCommand = new(Week);
            MonthCommand = new(Month);
            ClearFiltersCommand = new(ClearFilters);
            FollowUpCommand = new(FollowUp);
            TurnConfirmCommand = new(TurnConfirm);
            PatientComingCommand = new(PatientComing);
            SendCounterCommand = new(SendCounter);
            ShowProfileCommand = new(ShowProfile);
            AddSurgeryCommand = new(AddSurgery);
            GridSettingCommand = new(GridSettings);
            TurnProfileCommand = new(TurnProfile);
            EditReceiveCommand = new(EditReceive);
            GridExportCommand = new(GridExport);
            TurnDoubleClickedCommand = new(TurnDoubleClicked);
            DeleteTurnCommand = new(DeleteTurn);
            // Takes every AkTurnStatuses value whose numeric value is below 6 and wraps it with
            // its GetDescription text; any status numbered 6 or higher cannot be chosen as a
            // filter.
            TurnStatuses = Enum.GetValues(typeof(AkTurnStatuses)).Cast<AkTurnStatuses>().ToList().Where(a => (int)a < 6).Select(a => new TurnStatusModel(a.GetDescription(), a)).ToList();
            // The handler also runs for properties it sets itself, such as Section, UntilDate and
            // the Is…Enabled flags, so those changes pass through it again.
            PropertyChanged += TurnListViewModel_PropertyChanged;
        }

        /// <summary>
        /// Steps in order: a turn must be selected, the user must be a super admin, the user must
        /// confirm, and the repository must report the turn deletable. Only then is it deleted and
        /// the list refreshed.
        /// </summary>
        private void DeleteTurn()
        {
            if (Turn is null)
            {
                return;
            }
            if (!ConstValues.User.IsSuperAdmin)
            {
                dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید");
                return;
            }
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این نوبت اطمینان دارید؟ تمام اطلاعات مربوط به این نوبت بجز اطلاعات بهجو حذف خواهند شد", ButtonSet.YesNo, async r =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    // Turn is read when the user answers, not when the dialog opened; if
                    // CanTurnDeleted is false the method shows a message and deletes nothing.
                    if (!await repo.CanTurnDeleted(Turn.Turn.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", "امکان حذف این نوبت وجود ندارد");
                        return;
                    }
                    await repo.DeleteTurn(Turn.Turn.Id);
                    dialogService.ShowMessageDialog("پیغام", "حذف نوبت با موفقیت انجام شد");
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// Opens the add-turn dialog keyed by the patient's national code, whereas EditTurn opens
        /// the same dialog with the turn id.
        /// </summary>
        private void TurnDoubleClicked(TurnDto? turn)
        {
            if (turn is null)
            {
                return;
            }
            var p = new DialogParameters
            {
                {"NationalCode", turn.Turn.Patient.NationalCode }
            };
            dialogService.ShowDialog("AddTurnDView", p, (r) =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// "ExportGrid" is a signal name with no backing property; PropertyChanged listeners react
        /// to it. In this class's handler it matches no branch and only sets isPatientFiltered to
        /// false.
        /// </summary>
        private void GridExport() { RaisePropertyChanged("ExportGrid"); }

        private void EditReceive(object dto)
        {
        }

        /// <summary>
        /// Opens the read-only turn profile; the null callback means the list is not refreshed
        /// after it closes.
        /// </summary>
        private void TurnProfile()
        {
            if (Turn is null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }
            DialogParameters p = new()
            {
                {"turnId", Turn.Turn.Id}
            };
            dialogService.ShowDialog("TurnProfileDView", p, null);
        }

        /// <summary>
        /// Sends the current column sets to the selector. ActiveColumns is an auto-property that
        /// raises nothing, so the separate "ActiveColumnsChanged" signal tells listeners to apply
        /// the new set.
        /// </summary>
        private void GridSettings()
        {
            var p = new DialogParameters
            {
                {"title", "لیست نوبت ها" },
                {"allColumns", AllColumns },
                {"activeColumns", ActiveColumns },
            };
            dialogService.ShowDialog("GridColumnSelectorDView", p, (r =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    ActiveColumns = r.Parameters.GetValue<Columns>("activeColumns");
                    RaisePropertyChanged("ActiveColumnsChanged");
                }
            }));
        }
        /// <summary>
        /// Needs a selected turn in Done status and asks the repository whether a surgery already
        /// exists, whereas IsReadyForSurgery only looks at the Surgery reference already loaded on
        /// the row.
        /// </summary>
        private async void AddSurgery()
        {
            if (Turn is null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }
            if (Turn.Turn.TurnStatus != AkTurnStatuses.Done)
            {
                dialogService.ShowMessageDialog("هشدار", $"نوبت انتخاب شده در وضعیت {AkTurnStatuses.Done.GetDescription()} نیست ");
                return;
            }
            if (await repo.HasSurgery(Turn.Turn.Id))
            {
                dialogService.ShowMessageDialog("هشدار", $"برای نوبت انتخاب شده قبلا جراحی ثبت شده است");
                return;
            }
            var p = new DialogParameters
            {
                {"turnId", Turn.Turn.Id }
            };
            dialogService.ShowDialog("AddSurgeryDView", p, (r =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            }));
        }
        /// <summary>
        /// Returns without a message when nothing is selected and opens the patient profile by
        /// patient id.
        /// </summary>
        private void ShowProfile()
        {
            if (Turn is null)
            {
                return;
            }
            var p = new DialogParameters
            {
                {"patientId", Turn.Turn.Patient.Id }
            };
            dialogService.ShowDialog("PatientProfileDView", p, (r =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            }));
        }

        /// <summary>
        /// Same status gate as IsFollowUpEnabled: only Default or NoAnswer turns can be confirmed.
        /// </summary>
        private void TurnConfirm()
        {
            if (Turn is null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }
            if (Turn.Turn.TurnStatus is not AkTurnStatuses.Default && Turn.Turn.TurnStatus is not AkTurnStatuses.NoAnswer)
            {
                dialogService.ShowMessageDialog("هشدار", "وضعیت نوبت باید در انتظار تایید یا عدم پاسخ باشد");
                return;
            }
            var p = new DialogParameters
            {
                {"turnId", Turn.Turn.Id}
            };
            dialogService.ShowDialog("TurnConfirmDView", p, (r =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            }));
        }
        /// <summary>
        /// Works on the multi-selection rather than Turn. For example, with three turns selected,
        /// any one not in Definded mode, or any one received by another staff member, stops the
        /// whole send before the dialog opens.
        /// </summary>
        private async void SendCounter()
        {
            if (!SelectedTurns.Any())
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ نوبتی انتخاب نشده است");
                return;
            }
            var turns = SelectedTurns.Cast<TurnDto>().ToList();
            if (turns.Any(a => a.Turn.TurnMode != AkTurnModes.Definded))
            {
                dialogService.ShowMessageDialog("هشدار", "تمامی نوبت ها باید در وضعیت ارسال نشده باشند");
                return;
            }
            // CounterId is compared with the personnel record's Id for the current user, not with
            // the user Id itself.
            var p = await repo.GetPersonel(ConstValues.User.Id);
            var personelId = p.Id;
            if (turns.Any(a => a.Turn.CounterId != personelId))
            {
                dialogService.ShowMessageDialog("هشدار", "فقط می توانید نوبت هایی که توسط خودتان دریافت شده اند را ارسال کنید");
                return;
            }

            DialogParameters p2 = new()
            {
                {"turns", turns }
            };
            dialogService.ShowDialog("SendCounterDView", p2, (r =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            }));
        }
        /// <summary>
        /// Only a Confirmed turn can be marked as the patient coming, matching
        /// IsPatientComingEnabled.
        /// </summary>
        private void PatientComing()
        {
            if (Turn is null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }
            if (Turn.Turn.TurnStatus != AkTurnStatuses.Confirmed)
            {
                dialogService.ShowMessageDialog("هشدار", $"وضعیت نوبت باید تایید شده باشد");
                return;
            }
            var p = new DialogParameters
            {
                {"turnId", Turn.Turn.Id}
            };
            dialogService.ShowDialog("TurnComingDView", p, (r =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            }));
        }

        private void TurnListViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // IsBusy and RefreshFactors are raised during every refresh and fetch, and Refresh
            // itself sets TotalCount, TotalPages, SelectionMode and IsCounterEnabled. Returning
            // early keeps them from clearing isPatientFiltered and from calling Refresh again,
            // which would loop.
            if (e.PropertyName is "IsBusy" or "RefreshFactors" or "TotalCount" or "TotalPages" or "SelectionMode" or "IsCounterEnabled")
            {
                return;
            }
            // Each change that passes the early return resets this flag. Picking a patient sets it
            // to true; a later change such as ServiceName sets it back to false, so the next
            // GetTurns narrows Patients again.
            isPatientFiltered = e.PropertyName is "PatientFindItem";
            // These filters re-query immediately. Desc, Clinic, TurnStatus and the date fields do
            // not; they take effect on the next Refresh, run by the date commands or
            // RefreshCommand.
            if (new List<string> { "ServiceName", "DoctorName", "UserName", "PatientInfo", "PatientFindItem" }.Contains(e.PropertyName!))
            {
                RefreshCommand.Execute();
            }
            else if (e.PropertyName is "SectionName")
            {
                // Looks up the section by exact name, giving null when nothing matches. Setting
                // Section re-enters this handler and refills Services before the refresh on the
                // next line runs.
                Section = Sections.FirstOrDefault(a => a.Name == SectionName);
                RefreshCommand.Execute();
            }
            if (e.PropertyName is "Turn")
            {
                // With no selection, all four flags below become false because each check on a
                // null status fails.
                IsFollowUpEnabled = Turn?.Turn?.TurnStatus is AkTurnStatuses.Default or AkTurnStatuses.NoAnswer;
                IsPatientComingEnabled = Turn?.Turn?.TurnStatus is AkTurnStatuses.Confirmed;
                IsTurnDone = Turn?.Turn?.TurnStatus is AkTurnStatuses.Done;
                // Done with no Surgery attached; a Done turn that already has one stays not ready.
                IsReadyForSurgery = Turn?.Turn?.TurnStatus is AkTurnStatuses.Done && Turn?.Turn?.Surgery is null;
            }
            if (e.PropertyName is "Section")
            {
                // A null Section restores every service, which is wider than the first load, where
                // Services holds only services of the listed sections.
                Services.Clear();
                if (Section is not null)
                {
                    Services.AddRange(allServices.Where(a => a.SectionId == Section.Id));
                }
                else
                {
                    Services.AddRange(allServices);
                }
            }
            if (e.PropertyName is "FromDate")
            {
                try
                {
                    // Copying FromDate makes one chosen date filter a single day. The date
                    // commands set FromDate first and UntilDate second, so their own end date
                    // overwrites this copy. For example, Week sets FromDate to today, the handler
                    // copies today into UntilDate, and Week then sets UntilDate to today plus 7.
                    UntilDate = FromDate;
                }
                catch { }
            }

        }

        /// <summary>
        /// Same status gate as TurnConfirm; the loaded Doctors list is passed so the dialog does
        /// not have to fetch it again.
        /// </summary>
        private void FollowUp()
        {
            if (Turn is null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }
            if (Turn.Turn.TurnStatus is not AkTurnStatuses.Default && Turn.Turn.TurnStatus is not AkTurnStatuses.NoAnswer)
            {
                dialogService.ShowMessageDialog("هشدار", "وضعیت نوبت باید در انتظار تایید یا عدم پاسخ باشد");
                return;
            }
            var p = new DialogParameters
            {
                {"turnId", Turn.Turn.Id},
                {"doctors", Doctors.ToList()}
            };
            dialogService.ShowDialog("TurnFollowUpDView", p, (r =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            }));
        }
        /// <summary>
        /// Each assignment raises PropertyChanged. Changes to names in the handler's refresh list,
        /// such as SectionName, ServiceName, DoctorName, UserName, PatientInfo and PatientFindItem,
        /// each run Refresh before the final call.
        /// </summary>
        private void ClearFilters()
        {
            IsLock = true;
            SectionName = string.Empty;
            ServiceName = string.Empty;
            DoctorName = string.Empty;
            UserName = string.Empty;
            Service = null;
            Section = null;
            Doctor = null;
            User = null;
            Doctor = null;
            Clinic = null;
            Desc = string.Empty;
            // The assignment runs right to left: UntilDate becomes null first, then FromDate,
            // whose handler copies null into UntilDate again.
            FromDate = UntilDate = null;
            TurnStatus = null;
            // SelectionMode is among the names the handler ignores, so this reset triggers nothing
            // by itself; Refresh derives it again from TurnStatus.
            SelectionMode = GridSelectionMode.Single;
            PatientInfo = null;
            PatientFindItem = null;
            IsLock = false;
            RefreshCommand.Execute();
        }

        /// <summary>
        /// Dates are stored as Shamsi strings and parsed back by Refresh; this sets today to today
        /// plus 30 days.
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
        /// Both ends are set to tomorrow, so the range covers that single day.
        /// </summary>
        private void Tomorrow()
        {
            FromDate = DateTime.Now.AddDays(1).ConvertMiladiToShamsi();
            UntilDate = DateTime.Now.AddDays(1).ConvertMiladiToShamsi();
            RefreshCommand.Execute();
        }

        /// <summary>
        /// Both ends are set to today, so the range covers the current day only.
        /// </summary>
        private void Today()
        {
            FromDate = DateTime.Now.ConvertMiladiToShamsi();
            UntilDate = DateTime.Now.ConvertMiladiToShamsi();
            RefreshCommand.Execute();
        }

        /// <summary>
        /// The dialog opens in edit mode for the turn id it is given.
        /// </summary>
        private void EditTurn()
        {
            if (Turn is null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ نوبتی انتخاب نشده است");
                return;
            }
            var p = new DialogParameters
            {
                {"turnId", Turn.Turn.Id }
            };
            dialogService.ShowDialog("AddTurnDView", p, (r =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            }));
        }

        /// <summary>
        /// Turns the filter properties into a new request and recounts. Empty date text means no
        /// bound. Text that PersianDateTime cannot parse is caught and also leaves that bound null,
        /// so a bad date widens the search instead of failing.
        /// </summary>
        private async void Refresh()
        {
            NewDataRetrieved = false;
            DateTime? from = null;
            DateTime? until = null;
            if (!string.IsNullOrEmpty(FromDate))
            {
                try
                {
                    from = PersianDateTime.Parse(FromDate).ToDateTime();
                }
                catch { }
            }
            if (!string.IsNullOrEmpty(UntilDate))
            {
                try
                {
                    until = PersianDateTime.Parse(UntilDate).ToDateTime();
                }
                catch { }
            }
            // TurnType is always Header here and again in GetAllTurnsCount and GetTurns, so only
            // header turns are counted and listed.
            request = new TurnFindRequest
            {
                FromTime = from,
                UntilTime = until,
                ClinicId = Clinic?.Id,
                DoctorName = DoctorName,
                ServiceName = ServiceName,
                UserName = UserName,
                Desc = Desc,
                Status = TurnStatus?.Status,
                TurnType = AkTurnTypes.Header,
                SectionName = SectionName,
                PatientId = PatientFindItem?.PatientId,
                PatientInfo = PatientInfo != null ? PatientInfo : null,
            };
            // Multiple selection and the counter command are both tied to the Default status
            // filter, which SendCounter relies on to get several turns at once.
            SelectionMode = TurnStatus?.Status == AkTurnStatuses.Default ? Syncfusion.UI.Xaml.Grid.GridSelectionMode.Multiple : Syncfusion.UI.Xaml.Grid.GridSelectionMode.Single;
            IsCounterEnabled = TurnStatus?.Status == AkTurnStatuses.Default;
            // Fifty rows per page, rounded up: 120 turns give 120 / 50 = 2.4, so 3 pages; 100 give
            // exactly 2; 0 give 0.
            TotalPages = (int)Math.Ceiling(GetAllTurnsCount() / (decimal)50);
            // "RefreshFactors" is a signal for listeners; this class's handler ignores it.
            RaisePropertyChanged("RefreshFactors");
        }

        /// <summary>
        /// Opens the add-turn dialog without parameters, unlike EditTurn, which passes a turn id.
        /// </summary>
        private void AddTurn()
        {
            dialogService.ShowDialog("AddTurnDView", r =>
            {
                if (r.Result is ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// Creates a Header-only request if Refresh has not built one yet, then calls the
        /// repository synchronously. It sets IsBusy to true and leaves it set; GetTurns sets it
        /// back to false.
        /// </summary>
        internal int GetAllTurnsCount()
        {
            IsBusy = true;
            if (request != null)
            {
                request.TurnType = AkTurnTypes.Header;
            }
            else
            {
                request = new TurnFindRequest
                {
                    TurnType = AkTurnTypes.Header,
                };
            }
            TotalCount = repo.GetAllTurnsCount(request);
            return TotalCount;
        }
        /// <summary>
        /// Writes skip and take into the shared request and blocks on the async repository call
        /// through RunSync, so the caller gets rows synchronously.
        /// </summary>
        internal IEnumerable<TurnDto> GetTurns(int skip, int take)
        {
            TurnFindRequest req;
            IsBusy = true;
            if (request != null)
            {
                req = request;
                req.Skip = skip;
                req.Take = take;
                req.TurnType = AkTurnTypes.Header;
            }
            else
            {
                req = new TurnFindRequest
                {
                    Skip = skip,
                    Take = take,
                    TurnType = AkTurnTypes.Header,
                };
            }
            var res = AsyncHelpers.RunSync(() => repo.GetTurns(req));
            turns.Clear();
            // Row is the position within this page, found with IndexOf, so numbering starts at 1
            // on every page: skip 50 with take 50 still gives rows 1 to 50.
            res.ForEach(a => a.Row = res.IndexOf(a) + 1);
            turns.AddRange(res);
            NewDataRetrieved = true;
            // Uses the same request, with paging set, so the patient list matches the current
            // filters.
            GetFilteredPersons(req);
            IsBusy = false;
            return turns;
        }

        /// <summary>
        /// The repository returns ids of patients that have turns matching the request; Patients
        /// becomes the matching entries of allPatients, sorted by FullName. The list is left alone
        /// while a patient is the active filter, so the picked patient stays listed.
        /// </summary>
        private void GetFilteredPersons(TurnFindRequest req)
        {
            if (isPatientFiltered)
            {
                return;
            }
            var patients = repo.GetTurnPatients(req);
            Patients.Clear();
            Patients.AddRange(allPatients.Where(x => patients.Contains(x.PatientId)).OrderBy(a => a.FullName));
        }

        /// <summary>
        /// Returning false makes Prism create a new view and view model on each navigation instead
        /// of reusing this instance.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// When the permission check fails, it shows a message and publishes CloseActiveTabEvent
        /// with the view name. It then loads the lookups in sequence and ends with the first
        /// refresh.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (isLoaded)
            {
                return;
            }
            if (!PermissionChecker.HasPermission(typeof(TurnListView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(TurnListView));
            }
            allPatients.AddRange(await repo.GetPatientsForSearch());
            Patients.AddRange(allPatients);
            Clinics.AddRange(await repo.GetClinics());
            var secs = await repo.GetSections();
            // Only sections in the Tashkhisi category are offered; the services on the next lines
            // are limited to those sections.
            Sections.AddRange(secs.Where(a => a.Category == AkCategories.Tashkhisi));
            allServices = await repo.GetServices();
            // Must run after Sections is filled, because the filter checks each service's
            // SectionId against the sections already added.
            Services.AddRange(allServices.Where(a => Sections.Any(x => x.Id == a.SectionId)));
            Doctors.AddRange(await repo.GetFullDoctors());
            Users.AddRange(await repo.GetUsers());
            // The first refresh runs only after all lookups are in place, so filters such as
            // SectionName can be resolved against loaded lists.
            RefreshCommand.Execute();
            isLoaded = true;
        }
    }
}
