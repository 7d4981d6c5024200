/*
 * Backs a searchable list of skin appointments ("turns", always requested with type SkinMask). The
 * view binds filter properties and commands here; most filter changes run Refresh, which rebuilds
 * a shared TurnFindRequest, counts the matching turns through GetAllTurnsCount and raises a
 * RefreshFactors notification. GetTurns then serves pages from that same request and narrows the
 * Patients list to the patients in the result. Row actions check the selected Turn's status, open
 * a Prism dialog keyed by turn id and refresh on a Yes result. OnNavigatedTo loads the lookup
 * lists once, and an isLock flag lets ClearFilters reset every filter with a single refresh.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class SkinTurnListViewModel : ViewModelBase, INavigationAware
    {

        public ObservableCollection<AkClinics> Clinics { get; set; } = new ObservableCollection<AkClinics>();
        public ObservableCollection<AkServiceSections> Sections { get; set; } = new ObservableCollection<AkServiceSections>();
        public ObservableCollection<AkServices> Services { get; set; } = new ObservableCollection<AkServices>();
        public ObservableCollection<DoctorDto> Doctors { get; set; } = new ObservableCollection<DoctorDto>();
        public ObservableCollection<MainUsers> Users { get; set; } = new ObservableCollection<MainUsers>();
        /// <summary>
        /// Filled by the grid's multi-selection; SendCounter casts every item to TurnDto, so only
        /// TurnDto rows may be placed here.
        /// </summary>
        public ObservableCollection<object> SelectedTurns { get; set; } = new ObservableCollection<object>();
        public ObservableCollection<PatientFindDto> Patients { get; set; } = new ObservableCollection<PatientFindDto>();

        /// <summary>
        /// Changing this runs a refresh that filters by the chosen patient's PatientId; null
        /// removes that filter.
        /// </summary>
        public PatientFindDto PatientFindItem { get => patientFindItem; set => SetProperty(ref patientFindItem, value); }

        public string PatientInfo { get => patientInfo; set => SetProperty(ref patientInfo, value); }

        public int TotalCount { get => totalCount; set => SetProperty(ref totalCount, value); }

        public bool IsBusy { get => isBusy; set => SetProperty(ref isBusy, value); }

        public string SectionName { get => sectionName; set => SetProperty(ref sectionName, value); }

        public string ServiceName { get => serviceName; set => SetProperty(ref serviceName, value); }

        public string DoctorName { get => doctorName; set => SetProperty(ref doctorName, value); }

        public string UserName { get => userName; set => SetProperty(ref userName, value); }

        public int TotalPages { get => totalPages; set => SetProperty(ref totalPages, value); }

        /// <summary>
        /// Set to false by Refresh and back to true once GetTurns has loaded a page.
        /// </summary>
        public bool NewDataRetrieved { get; set; }

        public Columns AllColumns { get; set; }

        public Columns ActiveColumns { get; set; }

        /// <summary>
        /// IsTurnDone, IsPatientComingEnabled and IsFollowUpEnabled are recomputed from the
        /// selected Turn's status whenever Turn changes.
        /// </summary>
        public bool IsTurnDone { get => isTurnDone; set => SetProperty(ref isTurnDone, value); }

        public bool IsCounterEnabled { get => isCounterEnabled; set => SetProperty(ref isCounterEnabled, value); }

        /// <summary>
        /// Extended (multi-row) only while the status filter is Done, so several finished turns can
        /// be sent together; Single otherwise.
        /// </summary>
        public GridSelectionMode SelectionMode { get => selectionMode; set => SetProperty(ref selectionMode, value); }

        /// <summary>
        /// Null means no status filter; Refresh passes TurnStatus?.Status into the request.
        /// </summary>
        public TurnListViewModel.TurnStatusModel TurnStatus { get => turnStatus; set => SetProperty(ref turnStatus, value); }

        public bool IsPatientComingEnabled { get => isPatientComingEnabled; set => SetProperty(ref isPatientComingEnabled, value); }


        public bool IsFollowUpEnabled { get => isFollowUpEnabled; set => SetProperty(ref isFollowUpEnabled, value); }


        public string Desc { get => desc; set => SetProperty(ref desc, value); }

        /// <summary>
        /// Setting FromDate copies it into UntilDate through the property-changed handler, so any
        /// wider range must set UntilDate afterwards.
        /// </summary>
        public string FromDate { get => fromDate; set => SetProperty(ref fromDate, value); }

        public string UntilDate { get => untilDate; set => SetProperty(ref untilDate, value); }

        public MainUsers User { get => user; set => SetProperty(ref user, value); }

        public AkClinics Clinic { get => clinic; set => SetProperty(ref clinic, value); }

        public AkServiceSections Section { get => section; set => SetProperty(ref section, value); }

        public AkServices Service { get => service; set => SetProperty(ref service, value); }

        public DoctorDto Doctor { get => doctor; set => SetProperty(ref doctor, value); }

        public string PatientName { get => patientName; set => SetProperty(ref patientName, value); }

        public string PatientNationalCode { get => patientNationalCode; set => SetProperty(ref patientNationalCode, value); }

        public string PatientMobile { get => patientMobile; set => SetProperty(ref patientMobile, value); }

        /// <summary>
        /// The focused grid row; its inner Turn property carries the id, status, mode and patient
        /// that the actions read.
        /// </summary>
        public TurnDto Turn { get => turn; set => SetProperty(ref turn, value); }

        /// <summary>
        /// One entry per AkTurnStatuses value, each labelled with that value's description text.
        /// </summary>
        public List<TurnListViewModel.TurnStatusModel> TurnStatuses { get; set; }

        public DelegateCommand GridExportCommand { get; set; }
        public DelegateCommand TodayCommand { get; set; }
        public DelegateCommand TomorrowCommand { get; set; }
        public DelegateCommand WeekCommand { get; set; }
        public DelegateCommand MonthCommand { get; set; }
        public DelegateCommand FollowUpCommand { get; set; }
        public DelegateCommand PatientComingCommand { get; set; }
        public DelegateCommand TurnConfirmCommand { get; set; }
        public DelegateCommand EditTurnCommand { get; set; }
        public DelegateCommand AddTurnCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand ClearFiltersCommand { get; set; }
        public DelegateCommand SendCounterCommand { get; set; }
        public DelegateCommand ShowProfileCommand { get; set; }
        public DelegateCommand SetConsumesCommand { get; set; }
        public DelegateCommand GridSettingCommand { get; set; }
        public DelegateCommand TurnProfileCommand { get; set; }

        private readonly IDialogService dialogService;

        /// <summary>
        /// Full patient list loaded once on navigation; Patients is rebuilt from it after each page
        /// load instead of reloading from the repository.
        /// </summary>
        private List<PatientFindDto> allPatients = new List<PatientFindDto>();
        /// <summary>
        /// Every service returned by the repository; Services is refilled from this whenever
        /// Section changes.
        /// </summary>
        private List<AkServices> allServices = new List<AkServices>();
        private readonly ISolratixRepo repo;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Built by Refresh and reused by GetAllTurnsCount and GetTurns, which write TurnType, Skip
        /// and Take into this same object.
        /// </summary>
        private TurnFindRequest request;
        private TurnDto turn;
        private string fromDate;
        private string untilDate;
        private string patientName;
        private string patientNationalCode;
        private string patientMobile;
        private string desc;
        private AkClinics clinic;
        private AkServiceSections section;
        private AkServices service;
        private DoctorDto doctor;
        private MainUsers user;
        /// <summary>
        /// Reused buffer returned by GetTurns; each call clears it, so a previously returned page
        /// reference shows the new contents.
        /// </summary>
        private List<TurnDto> turns = new List<TurnDto>();
        private bool isFollowUpEnabled;
        private bool isPatientComingEnabled;
        private GridSelectionMode selectionMode = GridSelectionMode.Single;
        private TurnListViewModel.TurnStatusModel turnStatus;
        private bool isCounterEnabled;
        /// <summary>
        /// While true, Refresh returns at once; ClearFilters sets it so its many property changes
        /// trigger no reloads.
        /// </summary>
        private bool isLock;
        /// <summary>
        /// Set after the first successful load so later navigations to this instance do not add the
        /// lookup lists a second time.
        /// </summary>
        private bool isLoaded;
        private bool isTurnDone;
        private int totalPages;
        private string sectionName;
        private string serviceName;
        private string doctorName;
        private string userName;
        private bool isBusy;
        private int totalCount;
        private string patientInfo;
        private PatientFindDto patientFindItem;

        public SkinTurnListViewModel(IDialogService dialogService, ISolratixRepo repo, IEventAggregator eventAggregator)
        {
            Title = "مدیریت نوبت های پوست و مو و لیزر";
            this.dialogService = dialogService;
            this.repo = repo;
            this.eventAggregator = eventAggregator;
            AddTurnCommand = new DelegateCommand(AddTurn);
            RefreshCommand = new DelegateCommand(Refresh);
            EditTurnCommand = new DelegateCommand(EditTurn);
            TodayCommand = new DelegateCommand(Today);
            TomorrowCommand = new DelegateCommand(Tomorrow);
            WeekCommand = new DelegateCommand(Week);
            MonthCommand = new DelegateCommand(Month);
            ClearFiltersCommand = new DelegateCommand(ClearFilters);
            FollowUpCommand = new DelegateCommand(FollowUp);
            TurnConfirmCommand = new DelegateCommand(TurnConfirm);
            PatientComingCommand = new DelegateCommand(PatientComing);
            SendCounterCommand = new DelegateCommand(SendCounter);
            ShowProfileCommand = new DelegateCommand(ShowProfile);
            SetConsumesCommand = new DelegateCommand(SetConsumes);
            GridSettingCommand = new DelegateCommand(GridSettings);
            TurnProfileCommand = new DelegateCommand(TurnProfile);
            GridExportCommand = new DelegateCommand(GridExport);
            // Builds the status choices from every enum value in declaration order.
            TurnStatuses = Enum.GetValues(typeof(AkTurnStatuses)).Cast<AkTurnStatuses>().ToList()
                .Select(a => new TurnListViewModel.TurnStatusModel(a.GetDescription(), a)).ToList();

            // Listening to its own notifications is what turns filter edits into refreshes and
            // keeps Services and the action flags in step.
            PropertyChanged += SkinTurnListViewModel_PropertyChanged;
        }

        private void GridExport()
        {
            // ExportGrid is not a property of this class; the notification only signals listeners,
            // and the handler here ignores it.
            RaisePropertyChanged("ExportGrid");
        }

        private void TurnProfile()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }

            // TurnProfile requires a selected turn and sends only its id to the dialog.
            IDialogParameters parameters = new DialogParameters { { "turnId", Turn.Turn.Id } };
            dialogService.ShowDialog(nameof(TurnProfileDView), parameters, null);
        }

        private void GridSettings()
        {
            IDialogParameters parameters = new DialogParameters
            {
                { "title", "لیست نوبت ها" },
                { "allColumns", AllColumns },
                { "activeColumns", ActiveColumns }
            };
            // Only a Yes result replaces ActiveColumns; ActiveColumnsChanged is a signal name that
            // listeners react to, not a property.
            dialogService.ShowDialog("GridColumnSelectorDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    ActiveColumns = r.Parameters.GetValue<Columns>("activeColumns");
                    RaisePropertyChanged("ActiveColumnsChanged");
                }
            });
        }

        private void SetConsumes()
        {
            if (Turn == null) return;
            // Consumables can be recorded only for a finished turn; any other status returns
            // without a message.
            if (Turn.Turn.TurnStatus != AkTurnStatuses.Done) return;
            IDialogParameters parameters = new DialogParameters { { "turnId", Turn.Turn.Id } };
            dialogService.ShowDialog(nameof(SkinTurnWarehouseDView), parameters, null);
        }

        private void ShowProfile()
        {
            if (Turn == null) return;
            // Reads Turn.Turn.Patient.Id, so the selected turn must carry a loaded patient; a Yes
            // from the profile dialog refreshes the list.
            DialogParameters parameters = new DialogParameters { { "patientId", Turn.Turn.Patient.Id } };
            dialogService.ShowDialog(nameof(PatientProfileDView), parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        private void TurnConfirm()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }

            // Confirmation is allowed only from WaitForConfirm or NoResponce, the same two states
            // that enable FollowUp.
            if (Turn.Turn.TurnStatus != AkTurnStatuses.WaitForConfirm && Turn.Turn.TurnStatus != AkTurnStatuses.NoResponce)
            {
                dialogService.ShowMessageDialog("هشدار", "وضعیت نوبت باید در انتظار تایید یا عدم پاسخ باشد");
                return;
            }

            IDialogParameters parameters = new DialogParameters { { "turnId", Turn.Turn.Id } };
            dialogService.ShowDialog("TurnConfirmDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// Sending to the counter is a batch action over SelectedTurns; every selected turn must
        /// pass both checks or none is sent.
        /// </summary>
        private async void SendCounter()
        {
            if (!SelectedTurns.Any())
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ نوبتی انتخاب نشده است");
                return;
            }

            // Fails with a cast exception if any selected item is not a TurnDto.
            List<TurnDto> turns = SelectedTurns.Cast<TurnDto>().ToList();
            if (turns.Any(a => a.Turn.TurnMode != AkTurnModes.NotSend))
            {
                dialogService.ShowMessageDialog("هشدار", "تمامی نوبت ها باید در وضعیت ارسال نشده باشند");
                return;
            }
            // Looks up the personnel record of the logged-in user so it can be compared with each
            // turn's CounterId.
            AkPersonels personel = await repo.GetPersonel(ConstValues.User.Id);
            int personelId = personel.Id;
            // For example, with personelId 12 and selected turns whose CounterId values are 12 and
            // 15, the second turn blocks the whole send.
            if (turns.Any(a => a.Turn.CounterId != personelId))
            {
                dialogService.ShowMessageDialog("هشدار", "فقط می توانید نوبت هایی که توسط خودتان دریافت شده اند را ارسال کنید");
                return;
            }

            IDialogParameters parameters = new DialogParameters { { "turns", turns } };
            dialogService.ShowDialog("SendCounterDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        private void PatientComing()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }

            // Reception of the patient is allowed only for a Confirmed turn.
            if (Turn.Turn.TurnStatus != AkTurnStatuses.Confirmed)
            {
                dialogService.ShowMessageDialog("هشدار", "وضعیت نوبت باید تایید شده باشد");
                return;
            }

            IDialogParameters parameters = new DialogParameters { { "turnId", Turn.Turn.Id } };
            dialogService.ShowDialog("SkinReceiveDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// Dispatches on the changed property name; several branches set further properties, which
        /// re-enter this handler before returning.
        /// </summary>
        private void SkinTurnListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            List<string> props = new List<string>
            {
                nameof(ServiceName),
                nameof(DoctorName),
                nameof(UserName),
                nameof(PatientInfo),
                nameof(PatientFindItem)
            };
            // Text filters and the patient picker reload the list directly.
            if (props.Contains(e.PropertyName))
            {
                RefreshCommand.Execute();
            }
            else if (e.PropertyName == nameof(SectionName))
            {
                // Matches the section by its exact Name; no match sets Section to null, and the
                // Section branch below then repopulates Services before the refresh runs.
                Section = Sections.FirstOrDefault(a => a.Name == SectionName);
                RefreshCommand.Execute();
            }

            // Limits Services to the chosen section; with no section, every service in allServices
            // is listed, which can include services the initial load left out because their
            // section is not a Health one.
            if (e.PropertyName == nameof(Section))
            {
                Services.Clear();
                if (Section != null)
                {
                    Services.AddRange(allServices.Where(a => a.SectionId == Section.Id));
                }
                else
                {
                    Services.AddRange(allServices);
                }
            }

            // Null-conditional reads make all three flags false when no turn or no inner turn is
            // selected.
            if (e.PropertyName == nameof(Turn))
            {
                IsFollowUpEnabled = Turn?.Turn?.TurnStatus == AkTurnStatuses.WaitForConfirm || Turn?.Turn?.TurnStatus == AkTurnStatuses.NoResponce;
                IsPatientComingEnabled = Turn?.Turn?.TurnStatus == AkTurnStatuses.Confirmed;
                IsTurnDone = Turn?.Turn?.TurnStatus == AkTurnStatuses.Done;
            }

            if (e.PropertyName == nameof(Section))
            {
                Services.Clear();
                if (Section != null)
                {
                    Services.AddRange(allServices.Where(a => a.SectionId == Section.Id));
                }
                else
                {
                    Services.AddRange(allServices);
                }
            }

            // Makes a single-day range the default; Today, Tomorrow, Week and Month set FromDate
            // first and then overwrite UntilDate.
            if (e.PropertyName == nameof(FromDate))
            {
                UntilDate = FromDate;
            }
        }

        private void FollowUp()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }

            if (Turn.Turn.TurnStatus != AkTurnStatuses.WaitForConfirm && Turn.Turn.TurnStatus != AkTurnStatuses.NoResponce)
            {
                dialogService.ShowMessageDialog("هشدار", "وضعیت نوبت باید در انتظار تایید یا عدم پاسخ باشد");
                return;
            }

            IDialogParameters parameters = new DialogParameters { { "turnId", Turn.Turn.Id } };
            dialogService.ShowDialog("TurnFollowUpDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        private void ClearFilters()
        {
            // Without the lock, each assignment below that feeds the handler's refresh list would
            // reload the grid separately.
            isLock = true;
            Service = null;
            Section = null;
            Doctor = null;
            User = null;
            Doctor = null;
            Desc = string.Empty;
            // Assigns right to left: UntilDate becomes null, then FromDate becomes null and its
            // handler copies that null into UntilDate again.
            FromDate = UntilDate = null;
            TurnStatus = null;
            SelectionMode = GridSelectionMode.Single;
            PatientInfo = null;
            PatientFindItem = null;
            SectionName = string.Empty;
            ServiceName = string.Empty;
            DoctorName = string.Empty;
            UserName = string.Empty;
            isLock = false;
            // The lock is released before this call, because Refresh returns early while isLock is
            // true.
            RefreshCommand.Execute();
        }

        private void Month()
        {
            // For example, run on a given day, FromDate is that day in the Shamsi calendar and
            // UntilDate is 30 days later, so the refresh covers a 31-day inclusive span.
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

        private void Tomorrow()
        {
            // Both ends are the next day, giving a one-day range.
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

        private void EditTurn()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ نوبتی انتخاب نشده است");
                return;
            }

            IDialogParameters parameters = new DialogParameters { { "turnId", Turn.Turn.Id } };
            // Opens the same dialog as AddTurn, but the turnId parameter makes it load that turn
            // for editing.
            dialogService.ShowDialog("AddSkinTurnDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        private void Refresh()
        {
            // Skipped while ClearFilters is resetting filters.
            if (isLock) return;
            NewDataRetrieved = false;
            DateTime? fromTime = null, untilTime = null;
            // Unparseable dates are ignored and leave that end of the range open (null) instead of
            // failing the refresh.
            if (!String.IsNullOrEmpty(FromDate)) try { fromTime = PersianDateTime.Parse(FromDate).ToDateTime(); } catch { }
            if (!String.IsNullOrEmpty(UntilDate)) try { untilTime = PersianDateTime.Parse(UntilDate).ToDateTime(); } catch { }
            request = new TurnFindRequest()
            {
                FromTime = fromTime,
                UntilTime = untilTime,
                DoctorName = DoctorName,
                ServiceName = ServiceName,
                UserName = UserName,
                Desc = Desc,
                Status = TurnStatus?.Status,
                TurnType = AkTurnTypes.SkinMask,
                SectionName = SectionName,
                PatientId = PatientFindItem?.PatientId,
                PatientInfo = PatientInfo != null ? PatientInfo : null
            };
            // Multi-selection and the counter button are tied to filtering by Done, matching
            // SendCounter's batch rules.
            SelectionMode = TurnStatus?.Status == AkTurnStatuses.Done ? GridSelectionMode.Extended : GridSelectionMode.Single;
            IsCounterEnabled = TurnStatus?.Status == AkTurnStatuses.Done;
            // Pages hold 50 turns; for example, 120 matches give 120 / 50 = 2.4, rounded up to 3
            // pages, and 0 matches give 0 pages.
            TotalPages = (int)Math.Ceiling(GetAllTurnsCount() / (decimal)50);
            // RefreshFactors is a signal name, not a property; this handler ignores it and outside
            // listeners react to it.
            RaisePropertyChanged("RefreshFactors");
        }

        private void AddTurn()
        {
            dialogService.ShowDialog("AddSkinTurnDView", r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// Returning false tells Prism not to reuse an existing instance for a new navigation
        /// request.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Loads only once per instance.
            if (isLoaded) return;

            // Without permission the user is warned and a CloseActiveTabEvent naming this view is
            // published, and nothing is loaded.
            if (!PermissionChecker.HasPermission(typeof(SkinTurnListView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(SkinTurnListView));
                return;
            }

            Clinics.AddRange(await repo.GetClinics());
            allPatients.AddRange(await repo.GetPatientsForSearch());
            Patients.AddRange(allPatients);
            var sections = await repo.GetSections();
            // Only sections in the Health category are offered.
            Sections.AddRange(sections.Where(a => a.Category == AkCategories.Health));
            // Replaces the field's list with the repository result; the unfiltered list is kept
            // for later Section changes.
            allServices = await repo.GetServices();
            // The first service list is limited to services whose section was kept above.
            Services.AddRange(allServices.Where(a => Sections.Any(x => x.Id == a.SectionId)));
            Doctors.AddRange(await repo.GetFullDoctors());
            Users.AddRange(await repo.GetUsers());
            // Runs the first search with whatever filters are set, which after a fresh load means
            // none.
            RefreshCommand.Execute();
            isLoaded = true;
        }

        /// <summary>
        /// Count of turns matching the current request, read synchronously from the repository;
        /// also stored in TotalCount for binding.
        /// </summary>
        internal int GetAllTurnsCount()
        {
            IsBusy = true;
            if (request != null)
            {
                // Forces the SkinMask type even on a request built elsewhere, so counts never
                // include other turn types.
                request.TurnType = AkTurnTypes.SkinMask;
            }
            else
            {
                // Before any Refresh, counts every SkinMask turn.
                request = new TurnFindRequest()
                {
                    TurnType = AkTurnTypes.SkinMask,
                };
            }
            TotalCount = repo.GetAllTurnsCount(request);

            return TotalCount;
        }

        /// <summary>
        /// Fetches one page of turns for the grid, with skip and take supplied by the caller.
        /// </summary>
        internal IEnumerable<TurnDto> GetTurns(int skip, int take)
        {
            IsBusy = true;
            TurnFindRequest req;

            if (request != null)
            {
                // Aliases the shared request, so Skip and Take stay on it and are also present
                // when GetAllTurnsCount sends it later.
                req = request;
                req.Skip = skip;
                req.Take = take;
                req.TurnType = AkTurnTypes.SkinMask;
            }
            else
            {
                req = new TurnFindRequest()
                {
                    Skip = skip,
                    Take = take,
                    TurnType = AkTurnTypes.SkinMask,
                };
            }

            // Blocks the calling thread until the asynchronous repository call completes.
            var res = AsyncHelpers.RunSync(() => repo.GetTurns(req));
            turns.Clear();
            // Rows are numbered within the page only; for example, a page of three turns gets rows
            // 1, 2 and 3 whatever skip was used.
            res.ForEach(a => a.Row = res.IndexOf(a) + 1);
            turns.AddRange(res);
            NewDataRetrieved = true;

            // Uses the same request, paging included, to narrow the patient picker.
            GetFilteredPersons(req);

            IsBusy = false;
            return turns;
        }

        /// <summary>
        /// Replaces Patients with the loaded patients whose ids the repository returns for this
        /// request, sorted by FullName.
        /// </summary>
        private void GetFilteredPersons(TurnFindRequest req)
        {
            var patients = repo.GetTurnPatients(req);
            Patients.Clear();
            // Patients missing from allPatients are never shown, even if the repository returns
            // their ids.
            Patients.AddRange(allPatients.Where(x => patients.Contains(x.PatientId)).OrderBy(a => a.FullName));
        }
    }
}
