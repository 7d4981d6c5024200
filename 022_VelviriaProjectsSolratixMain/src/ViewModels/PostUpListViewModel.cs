/*
 * Backs a list screen of post-up turns. Filter properties bound by the view feed one
 * TurnFindRequest, and every path that builds or sends it sets the turn type to PostUp. Filter
 * edits go through one PropertyChanged handler on the view model itself, which triggers Refresh,
 * keeps the service list in step with the chosen section and enables actions for the selected
 * turn. Refresh rebuilds the request and page count, then raises a RefreshFactors notification,
 * and later calls to GetAllTurnsCount and GetTurns reuse that stored request. OnNavigatedTo checks
 * permission and loads the lookup lists before the first refresh.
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
using System.Collections.ObjectModel;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    /// <summary>
    /// Implements INavigationAware so that Prism calls OnNavigatedTo when the screen is shown.
    /// Lookup lists and the first query are loaded there, not in the constructor.
    /// </summary>
    internal class PostUpListViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// While true, Refresh returns at once. ClearFilters sets it because each of its
        /// assignments can trigger Refresh through the PropertyChanged handler, and it wants them
        /// to end in one refresh.
        /// </summary>
        bool isLock;
        readonly IDialogService dialogService;
        readonly ISolratixRepo repo;
        readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Last filter built by Refresh. GetAllTurnsCount and GetTurns read and modify this same
        /// object. It is null until the first refresh, and then both build a request that carries
        /// only the PostUp type.
        /// </summary>
        TurnFindRequest request;
        /// <summary>
        /// Full patient list, loaded on first navigation. Patients is a subset of it, rebuilt by
        /// GetFilteredPersons.
        /// </summary>
        List<PatientFindDto> allPatients = new();
        /// <summary>
        /// Every service from the repository. On a Section change the handler copies either all of
        /// these or one section's services into Services.
        /// </summary>
        List<AkServices> allServices = new();
        /// <summary>
        /// Result buffer that GetTurns clears, refills and returns on every page fetch.
        /// </summary>
        List<TurnDto> turns = new();

        /// <summary>
        /// All grid Columns
        /// </summary>
        public Columns? AllColumns { get; set; }

        /// <summary>
        /// Active columns
        /// </summary>
        public Columns? ActiveColumns { get; set; }

        /// <summary>
        /// Set directly or resolved from SectionName in the PropertyChanged handler. Each change
        /// rebuilds Services.
        /// </summary>
        AkServiceSections? section;

        /// <summary>
        /// بخش انتخاب شده
        /// </summary>
        public AkServiceSections? Section
        {
            get => section;
            set => SetProperty(ref section, value);
        }

        PatientFindDto? patientFindItem;

        /// <summary>
        /// پر شده با نام بیمار جستجو
        /// </summary>
        public PatientFindDto? PatientFindItem
        {
            get => patientFindItem;
            set => SetProperty(ref patientFindItem, value);
        }

        string? patientInfo;

        /// <summary>
        /// بیمار
        /// </summary>
        public string? PatientInfo
        {
            get => patientInfo;
            set => SetProperty(ref patientInfo, value);
        }

        int totalCount;

        /// <summary>
        /// عدد قبل صفحه بندی
        /// </summary>
        public int TotalCount
        {
            get => totalCount;
            set => SetProperty(ref totalCount, value);
        }

        bool isBusy;

        /// <summary>
        /// آیا در حال انجام عمل مجازی سازی است
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        string? sectionName;

        /// <summary>
        /// بخش
        /// </summary>
        public string? SectionName
        {
            get => sectionName;
            set
            {
                SetProperty(ref sectionName, value);
            }
        }

        string? serviceName;

        /// <summary>
        /// نام شرح خدمت
        /// </summary>
        public string? ServiceName
        {
            get => serviceName;
            set
            {
                SetProperty(ref serviceName, value);
            }
        }

        string? doctorName;

        /// <summary>
        /// جراح
        /// </summary>
        public string? DoctorName
        {
            get => doctorName;
            set
            {
                SetProperty(ref doctorName, value);
            }
        }

        string? userName;

        /// <summary>
        /// کاربر ثبت کننده
        /// </summary>
        public string? UserName
        {
            get => userName;
            set
            {
                SetProperty(ref userName, value);
            }
        }

        /// <summary>
        /// False from the start of each Refresh until the next GetTurns has filled a page.
        /// </summary>
        public bool NewDataRetrieved { get; set; }

        int totalPages;

        /// <summary>
        /// کل صفحات
        /// </summary>
        public int TotalPages
        {
            get => totalPages;
            set => SetProperty(ref totalPages, value);
        }

        bool isTurnDone;

        public bool IsTurnDone
        {
            get => isTurnDone;
            set => SetProperty(ref isTurnDone, value);
        }


        bool isCounterEnabled;

        /// <summary>
        /// آیا قابل ارسال شماره گیر است
        /// </summary>
        public bool IsCounterEnabled
        {
            get => isCounterEnabled;
            set => SetProperty(ref isCounterEnabled, value);
        }

        /// <summary>
        /// Refresh switches this to Extended only when the status filter is Done, so that several
        /// rows can be selected for SendCounter. Any other filter gives Single.
        /// </summary>
        GridSelectionMode selectionMode = GridSelectionMode.Single;
        /// <summary>
        /// نوع انتخاب سطر جدول
        /// </summary>
        public GridSelectionMode SelectionMode
        {
            get { return selectionMode; }
            set { SetProperty(ref selectionMode, value); }
        }

        /// <summary>
        /// بخش ها
        /// </summary>
        public ObservableCollection<AkServiceSections> Sections { get; set; } = new();

        /// <summary>
        /// شرح خدمت
        /// </summary>
        public ObservableCollection<AkServices> Services { get; set; } = new();

        /// <summary>
        /// جراحان
        /// </summary>
        public ObservableCollection<DoctorDto> Doctors { get; set; } = new();

        /// <summary>
        /// کاربران
        /// </summary>
        public ObservableCollection<MainUsers> Users { get; set; } = new();

        /// <summary>
        /// لیست نوبت های انتخاب شده
        /// </summary>
        public ObservableCollection<object> SelectedTurns { get; set; } = new();

        /// <summary>
        /// بیماران
        /// </summary>
        public ObservableCollection<PatientFindDto> Patients { get; set; } = new();

        /// <summary>
        /// Selected status filter. Null means no status filter and makes Refresh choose single-row
        /// selection.
        /// </summary>
        TurnStatusModel? turnStatus;

        /// <summary>
        /// وضعیت نوبت
        /// </summary>
        public TurnStatusModel? TurnStatus
        {
            get => turnStatus;
            set => SetProperty(ref turnStatus, value);
        }

        TurnTypeModel? turnType;

        /// <summary>
        /// نوع نوبت
        /// </summary>
        public TurnTypeModel? TurnType
        {
            get => turnType;
            set => SetProperty(ref turnType, value);
        }


        bool isPatientComingEnabled;

        /// <summary>
        /// فعال بودن بیمار حاضر شده
        /// </summary>
        public bool IsPatientComingEnabled
        {
            get => isPatientComingEnabled;
            set => SetProperty(ref isPatientComingEnabled, value);
        }

        bool isFollowUpEnabled;

        /// <summary>
        /// فعال بودن ثبت پیگیری
        /// </summary>
        public bool IsFollowUpEnabled
        {
            get => isFollowUpEnabled;
            set => SetProperty(ref isFollowUpEnabled, value);
        }

        string? desc;

        /// <summary>
        /// شرح
        /// </summary>
        public string? Desc
        {
            get => desc;
            set => SetProperty(ref desc, value);
        }

        string? fromDate;

        /// <summary>
        /// از تاریخ
        /// </summary>
        public string? FromDate
        {
            get => fromDate;
            set => SetProperty(ref fromDate, value);
        }

        string? untilDate;

        /// <summary>
        /// تا تاریخ
        /// </summary>
        public string? UntilDate
        {
            get => untilDate;
            set => SetProperty(ref untilDate, value);
        }


        MainUsers? user;

        /// <summary>
        /// کاربر
        /// </summary>
        public MainUsers? User
        {
            get => user;
            set => SetProperty(ref user, value);
        }

        AkServices? service;

        /// <summary>
        /// شرح خدمت
        /// </summary>
        public AkServices? Service
        {
            get => service;
            set => SetProperty(ref service, value);
        }

        DoctorDto? doctor;

        /// <summary>
        /// جراح 
        /// </summary>
        public DoctorDto? Doctor
        {
            get => doctor;
            set => SetProperty(ref doctor, value);
        }

        TurnDto? turn;

        /// <summary>
        /// نوبت انتخاب شده
        /// </summary>
        public TurnDto? Turn
        {
            get => turn;
            set => SetProperty(ref turn, value);
        }

        /// <summary>
        /// وضعیت های نوبت
        /// </summary>
        public List<TurnStatusModel> TurnStatuses { get; set; }

        /// <summary>
        /// نواع نوبت
        /// </summary>
        public List<TurnTypeModel> TurnTypes { get; set; }

        /// <summary>
        /// تنظیمات ستون های جدول
        /// </summary>
        public DelegateCommand GridSettingCommand { get; set; }

        /// <summary>
        /// خروجی جدول
        /// </summary>
        public DelegateCommand GridExportCommand { get; set; }

        /// <summary>
        /// نوبت های امروز
        /// </summary>
        public DelegateCommand TodayCommand { get; set; }

        /// <summary>
        /// نوبت های فردا
        /// </summary>
        public DelegateCommand TomorrowCommand { get; set; }

        /// <summary>
        /// نوبت های هفته جاری
        /// </summary>
        public DelegateCommand WeekCommand { get; set; }

        /// <summary>
        /// نوبت های ماه جاری
        /// </summary>
        public DelegateCommand MonthCommand { get; set; }

        /// <summary>
        /// ثبت پیگیری
        /// </summary>
        public DelegateCommand FollowUpCommand { get; set; }

        /// <summary>
        /// بیمار حاضر شده
        /// </summary>
        public DelegateCommand PatientComingCommand { get; set; }

        /// <summary>
        /// تایید مراجعه
        /// </summary>
        public DelegateCommand TurnConfirmCommand { get; set; }

        /// <summary>
        /// افزودن جراخی
        /// </summary>
        public DelegateCommand AddSurgeryCommand { get; set; }

        /// <summary>
        /// نمایش مشخصات پرونده بیمار
        /// </summary>
        public DelegateCommand TurnProfileCommand { get; set; }

        /// <summary>
        /// ویرایش نوبت 
        /// </summary>
        public DelegateCommand EditTurnCommand { get; set; }

        /// <summary>
        /// افزودن نوبت
        /// </summary>
        public DelegateCommand AddTurnCommand { get; set; }

        /// <summary>
        /// تازه سازی
        /// </summary>
        public DelegateCommand RefreshCommand { get; set; }

        /// <summary>
        /// پاک کردن فیلترها
        /// </summary>
        public DelegateCommand ClearFiltersCommand { get; set; }

        /// <summary>
        /// ارسال شماره گیر
        /// </summary>
        public DelegateCommand SendCounterCommand { get; set; }

        /// <summary>
        /// پرونده مشاوره
        /// </summary>
        public DelegateCommand ShowProfileCommand { get; set; }

        /// <summary>
        /// چک لیست پست آپ
        /// </summary>
        public DelegateCommand SubmitCheckListCommand { get; set; }

        public DelegateCommand<TurnDto> TurnDoubleClickedCommand { get; set; }
        public PostUpListViewModel(IDialogService dialogService, ISolratixRepo repo, IEventAggregator eventAggregator)
        {
            Title = "مدیریت پست آپ ها";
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
            FollowUpCommand = new(FollowUp);
            TurnConfirmCommand = new(TurnConfirm);
            PatientComingCommand = new(PatientComing);
            SendCounterCommand = new(SendCounter);
            ShowProfileCommand = new(ShowProfile);
            AddSurgeryCommand = new(AddSurgery);
            SubmitCheckListCommand = new(SubmitCheckList);
            TurnProfileCommand = new(TurnProfile);
            TurnDoubleClickedCommand = new(TurnDoubleClicked);
            GridExportCommand = new(GridExport);
            GridSettingCommand = new(GridSettings);
            // Builds one display item per AkTurnStatuses value, in the order Enum.GetValues
            // returns them, each named by its description. TurnTypes below is built the same way.
            TurnStatuses = Enum.GetValues(typeof(AkTurnStatuses)).Cast<AkTurnStatuses>().ToList()
                .Select(a => new TurnStatusModel(a.GetDescription(), a)).ToList();


            TurnTypes = Enum.GetValues(typeof(AkTurnTypes)).Cast<AkTurnTypes>().ToList()
                .Select(a => new TurnTypeModel(a.GetDescription(), a)).ToList();
            // Subscribes to its own change notifications, so every setter above also runs
            // PostUpListViewModel_PropertyChanged. That is how filter edits turn into refreshes.
            PropertyChanged += PostUpListViewModel_PropertyChanged;
        }

        void GridExport()
        {
            // Raises a notification under a name that matches no property here, as a signal to
            // listeners. The view model's own handler treats it as an unlisted name, which only
            // sets isPatientFiltered to false.
            this.RaisePropertyChanged("ExportGrid");
        }


        /// <summary>
        /// تنظیمات ستونهایی که باید در جدول نمایش داده شود
        /// </summary>

        void GridSettings()
        {
            // Hands both column sets to the selector dialog. Only ActiveColumns can change, and
            // only when the dialog returns Yes.
            DialogParameters p = new()
            {
                {"title","لیست نوبت ها" },
                {"allColumns",AllColumns },
                {"activeColumns",ActiveColumns }
            };

            dialogService.ShowDialog("GridColumnSelectorDView", p, (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    ActiveColumns = r.Parameters.GetValue<Columns>("activeColumns");
                    // Raised separately after ActiveColumns is replaced. It is a signal name, not
                    // a property, and the handler only resets isPatientFiltered for it.
                    RaisePropertyChanged("ActiveColumnsChanged");
                }
            });
        }

        /// <summary>
        /// دابل کلیک روی نوبت
        /// </summary>
        /// <param name="turn"></param>
        void TurnDoubleClicked(TurnDto? turn)
        {
            // A null turn does nothing. AddTurn also lands here, so AddTurn with no selected row
            // opens nothing.
            if (turn == null) return;

            // The post-up dialog is keyed by the surgery the turn refers to, not by the turn id
            // that the other dialogs receive.
            DialogParameters p = new()
            {
                {"surgeryId",turn.Turn.RefSurgeryId }
            };

            dialogService.ShowDialog("AddPostUpDView", p, (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // A Yes result means the dialog changed data, so the list is queried again.
                    // Any other result leaves the grid as it is. The other dialog actions below
                    // follow the same rule.
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// نمایش مشخصات پرونده بیمار
        /// </summary>
        void TurnProfile()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }

            DialogParameters p = new()
            {
                {"turnId",Turn.Turn.Id}
            };

            dialogService.ShowDialog("TurnProfileDView", p);
        }


        /// <summary>
        /// ثبت چک لیست پست آپ
        /// </summary>
        void SubmitCheckList()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت پست آپ انتخاب نشده است");
                return;
            }

            DialogParameters p = new()
            {
                {"turnId",Turn.Turn.Id}
            };

            dialogService.ShowDialog("PostUpCheckListDView", p, (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// افزودن جراحی به نوبت مشخص شده
        /// </summary>
        async void AddSurgery()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }

            // Surgery can only be added to a Done turn, and only once. HasSurgery is awaited
            // against the repository before the dialog opens.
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

            DialogParameters p = new()
            {
                {"turnId",Turn.Turn.Id }
            };

            dialogService.ShowDialog("AddSurgeryDView", p, (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        void ShowProfile()
        {
            // Unlike the other actions, a missing selection returns here without any warning.
            if (Turn == null) return;
            // Keyed by the patient id, so the dialog shows the patient behind the turn rather than
            // the turn itself.
            var parameters = new DialogParameters
            {
                { "patientId",Turn.Turn.Patient.Id}
            };

            dialogService.ShowDialog("PatientProfileDView", parameters, (r) =>
            {
                if (r.Result == ButtonResult.Yes) RefreshCommand.Execute();
            });
        }

        /// <summary>
        /// تایید نوبت
        /// </summary>
        void TurnConfirm()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }

            // Confirmation is allowed only from InWaiting or NoAnswer. These are the same two
            // states that set IsFollowUpEnabled in the PropertyChanged handler.
            if (Turn.Turn.TurnStatus != AkTurnStatuses.InWaiting && Turn.Turn.TurnStatus != AkTurnStatuses.NoAnswer)
            {
                dialogService.ShowMessageDialog("هشدار", "وضعیت نوبت باید در انتظار تایید یا عدم پاسخ باشد");
                return;
            }

            DialogParameters p = new()
            {
                {"turnId",Turn.Turn.Id }
            };

            dialogService.ShowDialog("TurnConfirmDView", p, (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                    RefreshCommand.Execute();
            });
        }

        /// <summary>
        /// ارسال شماره گیرنده
        /// </summary>
        async void SendCounter()
        {
            // Works on the multi-row selection rather than Turn. SelectedTurns holds plain
            // objects, so each one is cast to TurnDto below.
            if (!SelectedTurns.Any())
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ نوبتی انتخاب نشده است");
                return;
            }

            var turns = SelectedTurns.Cast<TurnDto>().ToList();
            // Every selected turn must still be Unsent. A single sent turn blocks the whole batch.
            if (turns.Any(a => a.Turn.TurnMode != AkTurnModes.Unsent))
            {
                dialogService.ShowMessageDialog("هشدار", "تمامی نوبت ها باید در وضعیت ارسال نشده باشند");
                return;
            }
            // Looks up the personnel record of the signed-in user, and its Id, not the user id, is
            // compared with each turn's CounterId. Example: personnel Id 12 with turns whose
            // CounterId is 12 and 15 is refused because of the second turn.
            var personel = await repo.GetPersonel(ConstValues.User.Id);

            int personelId = personel.Id;
            if (turns.Any(a => a.Turn.CounterId != personelId))
            {
                dialogService.ShowMessageDialog("هشدار", "فقط می توانید نوبت هایی که توسط خودتان دریافت شده اند را ارسال کنید");
                return;
            }

            var p = new DialogParameters
            {
                {"turns",turns }
            };

            dialogService.ShowDialog("SendCounterDView", p, (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// ثبت بیمار حاضر شده
        /// </summary>
        void PatientComing()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }

            // Arrival is recorded only for Confirmed turns, the same state that sets
            // IsPatientComingEnabled.
            if (Turn.Turn.TurnStatus != AkTurnStatuses.Confirmed)
            {
                dialogService.ShowMessageDialog("هشدار", "وضعیت نوبت باید تایید شده باشد");
                return;
            }

            DialogParameters p = new()
            {
                 {"turnId",Turn.Turn.Id }
            };

            dialogService.ShowDialog("TurnComingDView", p, (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                    RefreshCommand.Execute();
            });
        }


        /// <summary>
        /// Central reaction to property changes. Several changes made inside it (Section,
        /// UntilDate, the enable flags) raise PropertyChanged again and re-enter it before it
        /// returns.
        /// </summary>
        void PostUpListViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // IsBusy and the RefreshFactors signal are raised during Refresh and paging. Returning
            // early keeps them from triggering Refresh again or touching isPatientFiltered.
            if (e.PropertyName == "IsBusy") return;
            if (e.PropertyName == "RefreshFactors") return;
            // Also set by Refresh itself; they must not reset isPatientFiltered below.
            if (e.PropertyName == nameof(TotalCount) || e.PropertyName == nameof(TotalPages) || e.PropertyName == nameof(SelectionMode) || e.PropertyName == nameof(IsCounterEnabled)) return;

            // True only when the change just handled was the patient selection. GetFilteredPersons
            // then leaves Patients untouched. Any later handled change resets it, nested ones
            // included: resolving Section from SectionName re-enters this handler and sets it to
            // false.
            isPatientFiltered = e.PropertyName == nameof(PatientFindItem);
            // Text filters and the patient selection refresh at once. FromDate, UntilDate, Desc,
            // TurnStatus and the Doctor, User and Service selections do not, and only take effect
            // on an explicit refresh such as RefreshCommand or a date shortcut.
            if (new List<string> { nameof(ServiceName), nameof(DoctorName), nameof(UserName), nameof(PatientInfo), nameof(PatientFindItem) }.Contains(e.PropertyName))
            {
                RefreshCommand.Execute();
            }
            else if (e.PropertyName == nameof(SectionName))
            {
                // Maps the typed name to a section by exact name match, or null if none matches.
                // That change re-enters this handler and rebuilds Services before the refresh
                // runs.
                Section = Sections.FirstOrDefault(a => a.Name == SectionName);
                RefreshCommand.Execute();
            }

            if (e.PropertyName == nameof(Section))
            {
                // Rebuilds Services from allServices: the chosen section's entries, or all of
                // allServices when Section is null.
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

            if (e.PropertyName == nameof(Turn))
            {
                // Action flags follow the selected turn's status. A null Turn, or a null
                // Turn.Turn, makes all three false through the null-conditional comparisons.
                IsFollowUpEnabled = Turn?.Turn?.TurnStatus == AkTurnStatuses.InWaiting || Turn?.Turn?.TurnStatus == AkTurnStatuses.NoAnswer;
                IsPatientComingEnabled = Turn?.Turn?.TurnStatus == AkTurnStatuses.Confirmed;
                IsTurnDone = Turn?.Turn?.TurnStatus == AkTurnStatuses.Done;
            }

            if (e.PropertyName == nameof(FromDate))
            {
                // Choosing a start date copies it into the end date, giving a one-day range by
                // default. Commands that set both dates must therefore assign FromDate first. Week
                // sets FromDate, this line makes UntilDate equal to it, and Week then overwrites
                // UntilDate with today plus seven days.
                UntilDate = FromDate;
            }
        }

        /// <summary>
        /// ثبت پیگیری
        /// </summary>
        void FollowUp()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوبت انتخاب نشده است");
                return;
            }

            if (Turn.Turn.TurnStatus != AkTurnStatuses.InWaiting && Turn.Turn.TurnStatus != AkTurnStatuses.NoAnswer)
            {
                dialogService.ShowMessageDialog("هشدار", "وضعیت نوبت باید در انتظار تایید یا عدم پاسخ باشد");
                return;
            }

            DialogParameters p = new()
            {
                {"turnId",Turn.Turn.Id }
            };

            dialogService.ShowDialog("TurnFollowUpDView", p, (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                    RefreshCommand.Execute();
            });
        }

        /// <summary>
        /// پاک کردن فیلترهای جستجو
        /// </summary>

        void ClearFilters()
        {
            // Locks Refresh so the refreshes triggered by the assignments below are skipped. One
            // refresh runs after unlocking.
            isLock = true;
            Service = null;
            Section = null;
            Doctor = null;
            User = null;
            Doctor = null;
            Desc = string.Empty;
            // Assigns UntilDate first and then FromDate. The FromDate handler copies null into
            // UntilDate again, so both end up null.
            FromDate = UntilDate = null;
            TurnStatus = null;

            // Refresh recomputes this from TurnStatus anyway, and with TurnStatus now null it also
            // yields Single.
            SelectionMode = GridSelectionMode.Single;
            PatientInfo = null;
            PatientFindItem = null;
            SectionName = string.Empty;
            ServiceName = string.Empty;
            DoctorName = string.Empty;
            UserName = string.Empty;
            // The last assignment before unlocking is UserName, which leaves isPatientFiltered
            // false. The refresh below therefore narrows Patients again on the next page fetch.
            isLock = false;
            RefreshCommand?.Execute();
        }

        /// <summary>
        /// Range runs from today to today plus 30 days rather than a calendar month. Both dates are
        /// converted with ConvertMiladiToShamsi, the form Refresh later parses with
        /// PersianDateTime. Date properties do not refresh on their own, which is why Execute is
        /// called explicitly.
        /// </summary>
        void Month()
        {
            FromDate = DateTime.Now.ConvertMiladiToShamsi();
            UntilDate = DateTime.Now.AddDays(30).ConvertMiladiToShamsi();
            RefreshCommand?.Execute();
        }

        /// <summary>
        /// Today plus seven days, with FromDate assigned before UntilDate for the reason given in
        /// the FromDate case of the handler.
        /// </summary>
        void Week()
        {
            FromDate = DateTime.Now.ConvertMiladiToShamsi();
            UntilDate = DateTime.Now.AddDays(7).ConvertMiladiToShamsi();
            RefreshCommand?.Execute();
        }

        /// <summary>
        /// Both bounds are tomorrow, a one-day range. Today below does the same for the current
        /// day.
        /// </summary>
        void Tomorrow()
        {
            FromDate = DateTime.Now.AddDays(1).ConvertMiladiToShamsi();
            UntilDate = DateTime.Now.AddDays(1).ConvertMiladiToShamsi();
            RefreshCommand?.Execute();
        }

        void Today()
        {
            FromDate = DateTime.Now.ConvertMiladiToShamsi();
            UntilDate = DateTime.Now.ConvertMiladiToShamsi();
            RefreshCommand?.Execute();
        }


        /// <summary>
        /// ویرایش نوبت
        /// </summary>
        void EditTurn()
        {
            if (Turn == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ نوبتی انتخاب نشده است");
                return;
            }

            var parameters = new DialogParameters
            {
                {"turnId",Turn.Turn.Id }
            };

            dialogService.ShowDialog("AddTurnDView", parameters, (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        void Refresh()
        {
            // Does nothing while ClearFilters holds the lock.
            if (isLock) return;
            // Marks the current page data as stale until GetTurns runs again.
            NewDataRetrieved = false;
            DateTime? fromDate = null;
            DateTime? untilDate = null;

            // A date string that is empty, or that PersianDateTime.Parse rejects, becomes null,
            // which means no bound on that side. The parse error is swallowed, and nothing is
            // shown to the user.
            if (!string.IsNullOrEmpty(FromDate))
            {
                try
                {
                    fromDate = PersianDateTime.Parse(FromDate).ToDateTime();
                }
                catch
                {

                }
            }

            if (!string.IsNullOrEmpty(UntilDate))
            {
                try
                {
                    untilDate = PersianDateTime.Parse(UntilDate).ToDateTime();
                }
                catch
                {

                }
            }

            // Filters go out as names and text, not as the selected Doctor, User or Service
            // objects, and an empty PatientInfo is sent as null. Skip and Take are left for
            // GetTurns to fill.
            request = new TurnFindRequest
            {
                FromTime = fromDate,
                UntilTime = untilDate,
                DoctorName = DoctorName,
                ServiceName = ServiceName,
                UserName = UserName,
                Desc = Desc,
                Status = TurnStatus?.Status,
                TurnType = AkTurnTypes.PostUp,
                SectionName = SectionName,
                PatientId = PatientFindItem?.PatientId,
                PatientInfo = string.IsNullOrEmpty(PatientInfo) ? null : PatientInfo,
            };

            // Only the Done status filter allows multi-row selection and the counter action. Any
            // other status, or none, resets to single selection.
            SelectionMode = TurnStatus?.Status == AkTurnStatuses.Done ? GridSelectionMode.Extended : GridSelectionMode.Single;
            IsCounterEnabled = TurnStatus?.Status == AkTurnStatuses.Done;
            // Page count for 50 rows per page, computed in decimal so integer division does not
            // drop the ceiling. 101 turns give 3 pages, 100 give 2 and 0 give 0. GetAllTurnsCount
            // also stores TotalCount on the way.
            TotalPages = (int)Math.Ceiling((decimal)GetAllTurnsCount() / 50);
            // Raised after the request is rebuilt, as a signal to listeners. The handler ignores
            // it, so it does not loop back into Refresh.
            RaisePropertyChanged("RefreshFactors");
        }

        /// <summary>
        /// افزودن یک نوبت جدیض
        /// </summary>
        private void AddTurn()
        {
            // Passes on the current selection, so with no selected turn nothing opens.
            TurnDoubleClicked(Turn);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a new view and view model for each navigation
            // instead of reusing this one.
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        bool isLoaded;
        /// <summary>
        /// isLoaded makes the loading below run once per instance. It is set only after the first
        /// refresh, and it stays false when permission is denied, so the check runs again on the
        /// next navigation.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (isLoaded) return;

            // A user without permission is warned and the tab is closed; nothing is loaded.
            if (!PermissionChecker.HasPermission(typeof(PostUpListView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(PostUpListView));
                return;
            }


            //get search items

            allPatients.AddRange(await repo.GetPatientsForSearch());
            Patients.AddRange(allPatients);

            var sections = await repo.GetSections();
            // Only PostUp sections are offered. The first Services list is limited to services
            // that belong to those sections.
            Sections.AddRange(sections.Where(a => a.Category == AkCategories.PostUp));

            allServices = await repo.GetServices();
            Services.AddRange(allServices.Where(a => Sections.Any(x => x.Id == a.SectionId)));

            Doctors.AddRange(await repo.GetFullDoctors());
            Users.AddRange(await repo.GetUsers());

            // Runs only after every lookup list is filled, since page fetches narrow Patients
            // against allPatients.
            this.RefreshCommand.Execute();
            isLoaded = true;
        }

        /// <summary>
        /// گرفتن تعداد تمامی نوبت ها
        /// </summary>
        /// <returns>تعدادی نوبت</returns>
        internal int GetAllTurnsCount()
        {
            // IsBusy is set here and cleared only at the end of GetTurns.
            IsBusy = true;
            if (request != null)
            {
                // The turn type is set to PostUp on every count, whatever the request held before.
                request.TurnType = AkTurnTypes.PostUp;
            }
            else
            {
                request = new TurnFindRequest { TurnType = AkTurnTypes.PostUp };
            }

            // Synchronous repository call. Setting TotalCount raises a change that the handler
            // ignores.
            this.TotalCount = repo.GetAllTurnsCount(request);
            return TotalCount;
        }

        /// <summary>
        /// گرفتن لیست نوبت ها
        /// </summary>
        /// <param name="skip">رد کردن</param>
        /// <param name="take">گرفتن</param>
        /// <returns></returns>
        internal IEnumerable<TurnDto> GetTurns(int skip, int take)
        {
            IsBusy = true;
            TurnFindRequest req;
            if (request != null)
            {
                // The shared request is modified in place rather than copied, so each page call
                // overwrites the previous Skip and Take on it.
                req = request;
                req.Skip = skip;
                req.Take = take;
                req.TurnType = AkTurnTypes.PostUp;
            }
            else
            {
                req = new TurnFindRequest
                {
                    Skip = skip,
                    Take = take,
                    TurnType = AkTurnTypes.PostUp
                };
            }
            // Runs the async repository query through AsyncHelpers.RunSync and keeps its list
            // result.
            List<TurnDto> res = AsyncHelpers.RunSync(() => repo.GetTurns(req));
            turns.Clear();
            res.ForEach(a =>
            {
                // Row numbers are 1-based within the fetched page, not across pages. A fetch with
                // skip 50 and take 50 numbers its rows 1 to 50 again.
                a.Row = res.IndexOf(a) + 1;
            });

            turns.AddRange(res);
            NewDataRetrieved = true;
            // Patients are narrowed against the same request, so the patient list shows only
            // patients present under the current filters.
            GetFilteredPersons(req);
            IsBusy = false;
            return turns;
        }

        bool isPatientFiltered;
        private void GetFilteredPersons(TurnFindRequest req)
        {
            // When the refresh came from choosing a patient, Patients keeps its current entries
            // instead of being narrowed to that patient's turns.
            if (isPatientFiltered) return;
            var patients = repo.GetTurnPatients(req);
            Patients.Clear();
            // Keeps the allPatients entries whose PatientId is among the ids the repository
            // returned for this request, sorted by FullName.
            Patients.AddRange(allPatients.Where(x => patients.Contains(x.PatientId)).OrderBy(a => a.FullName));
        }


        /// <summary>
        /// Display pairs for the status and type pickers: a description text and the enum value it
        /// stands for, built in the constructor.
        /// </summary>
        public record TurnStatusModel(string Name, AkTurnStatuses Status);
        public record TurnTypeModel(string Name, AkTurnTypes TurnType);
    }
}
