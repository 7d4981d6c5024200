/*
 * Runs a Prism dialog that creates a new turn for a patient or edits an existing one, and keeps a
 * live list of warnings about the chosen day. OnDialogOpened loads Visit-category sections, their
 * services, doctors and holidays from the repository, and when a "turnId" parameter is given it
 * fills the form from that turn and its patient. Once loading ends, a PropertyChanged handler
 * narrows services and doctors as selections change, looks patients up by national code or mobile,
 * and rebuilds DayLogs. Submit validates the form, updates or inserts the patient and then the
 * turn, and closes the dialog with the saved turn under the key "turn".
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Base;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static Velviria.Libs.Data.ConstValues;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    /// <summary>
    /// Prism dialog view model; the repository and the dialog service are injected, and
    /// editedPatient, editedTurn and turnType are shared between the change handler, OnDialogOpened
    /// and Submit.
    /// </summary>
    internal class AddTurnDViewModel : BindableBase, IDialogAware
    {
        readonly IDialogService dialogService;
        readonly ISolratixRepo repo;
        /// <summary>
        /// Set when a lookup finds a patient or when a turn is being edited; Submit updates this
        /// patient instead of inserting a new one.
        /// </summary>
        private PatientDto editedPatient;
        /// <summary>
        /// Guards the async lookups and day-log rebuilds; a change that arrives while one is
        /// running is dropped, not queued.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// Set before Submit's first repository call so repeated clicks are ignored; it is cleared
        /// again only on the duplicate-turn and blocked-patient rejections.
        /// </summary>
        private bool isSubmitting;
        /// <summary>
        /// False while OnDialogOpened fills the form, so the change handler ignores the property
        /// changes raised during loading.
        /// </summary>
        private bool isLoaded;
        private AkTurnTypes turnType;
        /// <summary>
        /// Set while the handler rewrites PatientNationalCode, so the change raised by that rewrite
        /// is not handled again.
        /// </summary>
        private bool locked;
        private string status;

        public string Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        public ObservableCollection<AkClinics> Clinics { get; set; } = [];
        public ObservableCollection<AkServiceSections> Sections { get; set; } = [];
        public ObservableCollection<AkServices> Services { get; set; } = [];
        public ObservableCollection<DoctorDto> Doctors { get; set; } = [];
        public ObservableCollection<DescDto> TurnDescs { get; set; } = [];
        public ObservableCollection<DayLogModel> DayLogs { get; set; } = [];

        /// <summary>
        /// One entry for each Genders value, labelled with the value's description; records compare
        /// by value, so SetPatientValues can find the matching entry by its Gender.
        /// </summary>
        public List<GenderModel> Genders { get; set; } = Enum.GetValues(typeof(Genders)).Cast<Genders>().Select(a => new GenderModel(EnumExtensions.GetDescription(a), a)).ToList();
        public GenderModel Gender
        {
            get { return gender; }
            set { SetProperty(ref gender, value); }
        }

        public int MaxNationalLength
        {
            get { return maxNationalLength; }
            set { SetProperty(ref maxNationalLength, value); }
        }

        /// <summary>
        /// Largest 10-digit number, the input limit for Iranian phone numbers; the IsIrani setter
        /// switches it to long.MaxValue for other nationalities.
        /// </summary>
        private long phoneMaxValue = 9999999999;
        public long PhoneMaxValue
        {
            get { return phoneMaxValue; }
            set { SetProperty(ref phoneMaxValue, value); }
        }

        public string PatientLastName
        {
            get { return patientLastName; }
            set { SetProperty(ref patientLastName, value); }
        }


        public bool IsNotIrani
        {
            get { return isNotIrani; }
            set { SetProperty(ref isNotIrani, value); }
        }

        public string PatientDesc
        {
            get { return patientDesc; }
            set { SetProperty(ref patientDesc, value); }
        }

        public bool IsIrani
        {
            get { return isIrani; }
            // Besides storing the flag, the setter switches the input limits: an Iranian patient
            // gets a 10-digit national code and phone, anyone else up to 20 characters and any
            // long phone.
            set
            {
                SetProperty(ref isIrani, value);
                PhoneMaxValue = value ? 9999999999 : long.MaxValue;
                MaxNationalLength = value ? 10 : 20;
            }
        }

        public bool HasTime
        {
            get { return hasTime; }
            set { SetProperty(ref hasTime, value); }
        }

        public bool IsNewPatient
        {
            get { return isNewPatient; }
            set { SetProperty(ref isNewPatient, value); }
        }


        public bool HasDescList
        {
            get { return hasDescList; }
            set { SetProperty(ref hasDescList, value); }
        }

        //نام عنوان پنجره
        public string Subject
        {
            get { return subject; }
            set { SetProperty(ref subject, value); }
        }

        //توضیحات نوبت
        public string TurnDesc
        {
            get { return turnDesc; }
            set { SetProperty(ref turnDesc, value); }
        }


        //بخش
        public AkServiceSections Section
        {
            get { return section; }
            set { SetProperty(ref section, value); }
        }

        //خدمت
        public AkServices Service
        {
            get { return service; }
            set { SetProperty(ref service, value); }
        }

        //پزشک
        public DoctorDto Doctor
        {
            get { return doctor; }
            set { SetProperty(ref doctor, value); }
        }

        //تاریخ نوبت
        private string turnDate = DateTime.Now.ToShortDateString();
        public string TurnDate
        {
            get { return turnDate; }
            set { SetProperty(ref turnDate, value); }
        }

        //زمان نوبت
        public TimeSpan TurnTime
        {
            get { return turnTime; }
            set { SetProperty(ref turnTime, value); }
        }

        //نام بیمار
        public string PatientName
        {
            get { return patientName; }
            set { SetProperty(ref patientName, value); }
        }

        //کدملی بیمار
        public string PatientNationalCode
        {
            get { return patientNationalCode; }
            set { SetProperty(ref patientNationalCode, value); }
        }

        //موبایل بیمار
        public long PatientMobile
        {
            get { return patientMobile; }
            set { SetProperty(ref patientMobile, value); }
        }

        //تلفن ثابت بیمار
        public long PatientTell
        {
            get { return patientTell; }
            set { SetProperty(ref patientTell, value); }
        }

        /// <summary>
        /// Bound to the view; the constructor points them at AddDesc, Submit and ClearGenderItem.
        /// </summary>
        public DelegateCommand AddDescCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand ClearGenderItemCommand { get; set; }

        /// <summary>
        /// Filled once in OnDialogOpened and then filtered in memory, so later selections make no
        /// repository calls for these lists.
        /// </summary>
        List<HolidayDto> allHolidays = new();
        List<AkServices> allServices = new();
        List<DoctorDto> allDoctors = new();

        //کد ملی بودن یا خارجی بودن بیمار
        bool isNewPatient = true;
        bool isIrani = true;
        int maxNationalLength = 10;
        private string patientName;
        private string patientLastName;
        private string patientNationalCode;
        private long patientMobile;
        private long patientTell;
        private AkServiceSections section;
        private AkServices service;
        private DoctorDto doctor;
        private string turnDesc;
        private TimeSpan turnTime;
        /// <summary>
        /// Non-null only when the dialog was opened with a "turnId"; Submit then changes this
        /// entity and saves it with UpdateTurn.
        /// </summary>
        private AkTurns? editedTurn;
        private string subject;
        private bool hasDescList;
        private bool hasTime;
        private string patientDesc;
        private bool isNotIrani;
        private GenderModel gender;


        public AddTurnDViewModel(IDialogService dialogService, ISolratixRepo repo)
        {
            this.dialogService = dialogService;
            this.repo = repo;

            // The view model listens to its own changes, so every bound setter can trigger the
            // cascades and lookups in AddTurnDViewModel_PropertyChanged.
            PropertyChanged += AddTurnDViewModel_PropertyChanged;

            AddDescCommand = new DelegateCommand(AddDesc);

            SubmitCommand = new DelegateCommand(Submit);

            ClearGenderItemCommand = new DelegateCommand(ClearGenderItem);
        }

        private void ClearGenderItem()
        {
            Gender = null;
        }

        /// <summary>
        /// Checks run in the order shown; each failure shows a warning and returns before
        /// isSubmitting is set, so the user can correct the field and submit again.
        /// </summary>
        private async void Submit()
        {
            if (isSubmitting)
                return;

            if (string.IsNullOrEmpty(PatientName) || string.IsNullOrEmpty(PatientLastName))
            {
                dialogService.ShowMessageDialog("هشدار", "نام یا نام خانوادگی بهجو مشخص نشده است");
                return;
            }

            if (string.IsNullOrEmpty(PatientNationalCode))
            {
                dialogService.ShowMessageDialog("هشدار", "کد ملی بهجو مشخص نشده است");
                return;
            }

            if (string.IsNullOrEmpty(PatientLastName))
            {
                dialogService.ShowMessageDialog("هشدار", "نام خانوادگی بهجو مشخص نشده است");
                return;
            }

            if (PatientMobile <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "شماره موبایل بهجو مشخص نشده است");
                return;
            }

            if (Gender == null)
            {
                dialogService.ShowMessageDialog("هشدار", "جنسیت بهجو مشخص نشده است");
                return;
            }

            if (!IsIrani && !IsNotIrani)
            {
                dialogService.ShowMessageDialog("هشدار", "ملیت بهجو مشخص نشده است");
                return;
            }

            // Length checks apply only to Iranian patients; a mobile stored as the long 9121234567
            // has 10 digits and passes, because the leading zero is lost when the number is held
            // as a long.
            if (IsIrani)
            {
                if (PatientNationalCode.Length != 10)
                {
                    dialogService.ShowMessageDialog("هشدار", "کد ملی صحیح نیست");
                    return;
                }

                if (PatientMobile.ToString().Length < 10 || (PatientTell > 0 && PatientTell.ToString().Length < 10))
                {
                    dialogService.ShowMessageDialog("هشدار", "شماره موبایل صحیح نیست");
                    return;
                }
            }

            if (Doctor == null || Service == null || Section == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات خواسته شده نوبت دهی را تکمیل کنید");
                return;
            }

            DateTime date;
            try
            {
                // A date that PersianDateTime cannot parse stops the submit with a warning instead
                // of letting the exception escape the async void method.
                date = PersianDateTime.Parse(TurnDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ نوبت صحیح نمی باشد");
                return;
            }

            // Set before the first await, so the guard at the top of Submit ignores a second click
            // while the saves are running.
            isSubmitting = true;
            var patient = editedPatient is not null ? editedPatient.Patient : new AkPatients();

        
            // For an existing patient only the fields below are updated; Mobile and NationalCode
            // are written only when a new patient is created.
            if (editedPatient is not null)
            {
                patient.Name = PatientName;
                patient.LastName=PatientLastName;
                patient.Phone = PatientTell.ToString();
                patient.Gender = (Gender?.Gender).GetValueOrDefault();
                patient.Desc = PatientDesc;
                patient.Nationality = IsIrani ? AkNationalities.Iranian : AkNationalities.NotIranian;
                patient.IsIrani = IsIrani;
                patient=await repo.UpdatePatient(patient);
            }
            else
            {
                // A new patient gets its UId from GetLatestPatientUId, awaited while the object is
                // built, before InsertPatient stores it.
                patient = new AkPatients
                {
                    Name = PatientName,
                    Mobile = PatientMobile.ToString(),
                    NationalCode=PatientNationalCode,
                    Phone = PatientTell.ToString(),
                    UId=await repo.GetLatestPatientUId(),
                    Gender = (Gender?.Gender).GetValueOrDefault(),
                    Desc = PatientDesc,
                    Nationality = IsIrani ? AkNationalities.Iranian : AkNationalities.NotIranian,
                    IsIrani = IsIrani,
                    LastName=PatientLastName
                };

                patient = await repo.InsertPatient(patient);
            }

            AkTurns turn;
            if (editedTurn is not null)
            {
                // When editing a Visit turn, the descriptions are replaced by a single entry built
                // from TurnDesc, or by none if it is empty; other turn types take every row of the
                // TurnDescs grid.
                editedTurn.Descs = editedTurn.TurnType == AkTurnTypes.Visit ?
                                    (!string.IsNullOrEmpty(TurnDesc)
                                        ? new List<AkTurnDescs> { new AkTurnDescs { Date = DateTime.Now, UserId = User.Id, Desc = TurnDesc } }
                                        : new List<AkTurnDescs>())
                                    : TurnDescs.Select(a => a.Desc).ToList();

                editedTurn.Date = date;
                editedTurn.PatientId = patient.Id;
                editedTurn.Patient = patient;
                // The edited turn's services are replaced by exactly one entry for the selected
                // service, priced at its BasePrice.
                editedTurn.Services = new List<AkTurnServices>
                    {
                        new AkTurnServices
                        {
                            ServiceId=Service.Id,
                            Price = Service.BasePrice,
                            Status=SurgeryServiceStatus.None,
                        }
                    };

                editedTurn.Doctor = Doctor.Doctor;
                editedTurn.DoctorId = Doctor.Doctor.Id;

                // The time is kept only for turn types other than Visit; this uses the turnType
                // passed to the dialog, not the stored turn's own type.
                editedTurn.Time = turnType != AkTurnTypes.Visit ? TurnTime : default(TimeSpan?);

                turn = await repo.UpdateTurn(editedTurn);
            }
            else
            {
                // New turns are refused when the patient already has a turn that day for the same
                // section and doctor, or when the saved patient is blocked; both paths clear
                // isSubmitting so the user can submit again.
                if (await repo.HasPatientTurnInDate(patient.Id, date, Service.SectionId, Doctor.Doctor.Id))
                {
                    isSubmitting = false;
                    dialogService.ShowMessageDialog("هشدار", "این بهجو در این روز یک نوبت ثبت شده دیگر نیز دارد و امکان ثبت نوبت جدید وجود ندارد");
                    return;
                }
                if (patient.IsBlocked)
                {
                    isSubmitting = false;
                    dialogService.ShowMessageDialog($"هشدار", $"این بهجو مسدود شده است");
                    return;
                }

                // A new turn gets a fresh ThreadId, the current user, the dialog's turnType and
                // the status None, and the same single-service list as an edited turn.
                turn = new AkTurns
                {
                    Doctor = Doctor.Doctor,
                    DoctorId = Doctor.Doctor.Id,
                    Date = date,
                    Descs = TurnDescs.Select(a => a.Desc).ToList(),
                    Services = new List<AkTurnServices>
                    {
                        new AkTurnServices
                        {
                            ServiceId=Service.Id,
                            Price = Service.BasePrice,
                            Status=SurgeryServiceStatus.None,
                        }
                    },
                    ThreadId = Guid.NewGuid(),
                    Patient = patient,
                    PatientId = patient.Id,
                    Time = turnType != AkTurnTypes.Visit ? TurnTime : default(TimeSpan?),

                    UserId = User.Id,
                    TurnType = turnType,

                    TurnStatus = AkTurnStatuses.None

                };

                // For Visit turns any text still in the TurnDesc editor is added after the grid
                // descriptions.
                if (turnType == AkTurnTypes.Visit)
                {
                    if (!string.IsNullOrEmpty(TurnDesc))
                    {
                        turn.Descs.Add(new AkTurnDescs
                        {
                            Date = DateTime.Now,
                            UserId = User.Id,
                            Desc = TurnDesc
                        });
                    }
                }

                turn = await repo.InsertTurn(turn);
            }

            // The saved turn is returned to the caller under the key "turn" together with
            // ButtonResult.Yes.
            var parameters = new DialogParameters
            {
                { "turn",turn }
            };

            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, parameters));

            return;
        }

        /// <summary>
        /// Moves the editor text into the description grid and clears the editor; an empty editor
        /// only shows a warning.
        /// </summary>
        private void AddDesc()
        {
            if (string.IsNullOrEmpty(TurnDesc))
            {
                dialogService.ShowMessageDialog("هشدار", "شرحی وارد نشده است");
                return;
            }

            TurnDescs.Add(new DescDto
            {
                Desc = new AkTurnDescs
                {
                    Date = DateTime.Now,
                    UserId = User.Id,
                    Desc = TurnDesc

                },
                Row = TurnDescs.Count + 1
            });

            TurnDesc = string.Empty;
        }

        /// <summary>
        /// Kinds of day-log entries; EvaluateDayLogs tags each DayLogModel with one of these
        /// values.
        /// </summary>
        public enum DayLogTypes
        {
            PublicHoliday,
            OrgHoliday,
            ClinicHoliday,
            DoctorHoliday,
            TotalDayTurns,
            DoctorTurns,
            ClinicTurns,
            ServcieTurns,
            DoctorSchedule,
        }

        public record DayLogModel(string Log, DayLogTypes LogType);

        public record GenderModel(string Name, Genders Gender);


        /// <summary>
        /// Does nothing until loading has finished or while locked is set; an IsIrani change also
        /// sets IsNotIrani to the opposite value.
        /// </summary>
        private async void AddTurnDViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {

            if (!isLoaded)
                return;

            if (locked)
                return;

            if (e.PropertyName == nameof(IsIrani))
            {
                if (IsIrani)
                {
                    IsNotIrani = false;
                }
                else
                {
                    IsNotIrani = true;
                }
            }


            // Re-raising TurnDate sends a Service or Doctor change through the TurnDate case
            // below, which rebuilds the day logs for the new selection.
            if (e.PropertyName == nameof(Service) || e.PropertyName == nameof(Doctor))
                RaisePropertyChanged(nameof(TurnDate));

            if(e.PropertyName==nameof(Doctor) || e.PropertyName == nameof(TurnDate) || e.PropertyName==nameof(TurnTime))
            {
                // A new source is made for each change; when a rebuild is already running it is
                // cancelled at once and no new rebuild starts.
                var cts = new CancellationTokenSource();

                if (isBusy)
                {
                    cts.Cancel();
                }
                else
                {
                    isBusy = true;
                    await EvaluateDayLogs(cts);
                    isBusy = false;
                }
            }
            switch (e.PropertyName)
            {

                case nameof(PatientNationalCode):
                    locked = true;
                    // For Iranian patients every non-digit is removed, so "001-234-5678" becomes
                    // "0012345678"; locked stops that assignment from being handled again.
                    PatientNationalCode = IsIrani ? Regex.Replace(PatientNationalCode, "[^0-9]", "") : PatientNationalCode;
                    locked = false;


                    // No lookup runs until the code has at least 10 characters.
                    if (PatientNationalCode.Count() < 10)
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(PatientNationalCode) && (editedPatient is not null || PatientMobile >= 0))
                    {

                        var cts = new CancellationTokenSource();
                        if (isBusy)
                        {
                            cts.Cancel();
                        }
                        else
                        {
                            isBusy = true;

                            // The result replaces editedPatient even when nothing is found, so a
                            // code with no match clears an earlier match and marks the patient as
                            // new. Setters inside SetPatientValues re-enter this handler while
                            // isBusy is still true, so they start no second lookup.
                            editedPatient = await GetPatient(true, PatientNationalCode, cts);
                            if (editedPatient is not null)
                            {
                                SetPatientValues(editedPatient);

                                IsNewPatient = false;
                            }
                            else
                            {
                                IsNewPatient = true;
                            }


                            isBusy = false;
                        }
                    }

                    break;

                case nameof(PatientMobile):

                    // Looks up by mobile only when a patient is already loaded or no national code
                    // has been typed; a miss leaves editedPatient as it was.
                    if (PatientMobile >= 0 && (editedPatient is not null || string.IsNullOrEmpty(PatientNationalCode)))
                    {

                        var cts = new CancellationTokenSource();
                        if (isBusy)
                        {
                            cts.Cancel();
                        }
                        else
                        {
                            isBusy = true;


                            // The "0" prefix puts back the leading zero lost by the long field:
                            // 9121234567 is searched as "09121234567".
                            var foundPatient = await GetPatient(false, $"0{PatientMobile}", cts);
                            if (foundPatient is not null)
                            {
                                editedPatient = foundPatient;
                                SetPatientValues(editedPatient);

                                IsNewPatient = false;
                            }

                            isBusy = false;
                        }
                    }

                    break;


                case nameof(Section):

                    // Resetting Service runs the Service case through the handler, which clears
                    // Doctors too, before the new section's services are listed.
                    Services.Clear();
                    Service = null;

                    if (Section is not null)
                    {
                        Services.AddRange(Section.Services);
                    }

                    break;
                case nameof(Service):

                    Doctors.Clear();
                    Doctor = null;

                    if (Service is not null)
                    {
                        // Only doctors whose Services include the selected service are offered;
                        // OnDialogOpened filters the same list by Doctor.DoctorServices instead.
                        Doctors.AddRange(allDoctors.Where(a => a.Services.Any(x => x.Id == Service.Id)));
                       
                    }

                    break;

   case nameof(TurnDate):
                    {
                        var cts = new CancellationTokenSource();

                        if (isBusy)
                        {
                            cts.Cancel();
                        }
                        else
                        {
                            isBusy = true;
                            await EvaluateDayLogs(cts);
                            isBusy = false;
                        }
                    }


                    break;
            }
        }

        /// <summary>
        /// Rebuilds DayLogs from scratch; an empty or unparsable TurnDate leaves the list empty,
        /// and the repository is queried only after the date parses.
        /// </summary>
        async Task EvaluateDayLogs(CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
                cts.Cancel(false);

            DayLogs.Clear();

            if (string.IsNullOrEmpty(TurnDate))
            {

                return;
            }

            DateTime? dt;

            try
            {
                 dt = PersianDateTime.Parse(TurnDate).ToDateTime();
            }
            catch 
            {
                return;
            }

            // A holiday matches when the day lies between its FromDate and UntilDate, both ends
            // included, so a holiday from the 1st to the 3rd still matches the 3rd.
            var thisDayHolidays = allHolidays.Where(a => a.Holiday.FromDate.Date <= dt.GetValueOrDefault().Date && a.Holiday.UntilDate.Date >= dt.GetValueOrDefault().Date).ToList();

            if (thisDayHolidays.Any())
            {
                foreach (var today in thisDayHolidays.Where(a=>a.Holiday.HolidayType==HolidayTypes.Public))
                    DayLogs.Add(new DayLogModel("این تاریخ تعطیل رسمی است", DayLogTypes.PublicHoliday));

                foreach (var today in thisDayHolidays.Where(a=>a.Holiday.HolidayType==HolidayTypes.Org))
                    DayLogs.Add(new DayLogModel("در این تاریخ مجموعه تعطیل است", DayLogTypes.PublicHoliday));

                foreach (var today in thisDayHolidays.Where(a => a.Holiday.HolidayType == HolidayTypes.Doctor))
                {

                           // A doctor-holiday note is added only when a doctor is selected and one
                           // of this day's holidays carries that doctor's id.
                           if(Doctor is not null)
                    {
                        if (thisDayHolidays.Any(a => a.Holiday.DoctorId == Doctor.Doctor.Id))
                            DayLogs.Add(new DayLogModel("دکتر در این روز حضور ندارد", DayLogTypes.PublicHoliday));
                    }

                }
            }


            if(Doctor is not null)
            {

            // A selected doctor whose schedules do not cover the date, or the time for timed turn
            // types, adds a schedule warning.
            if (!IsInSchedule(Doctor.Schedules, TurnDate, TurnTime))
            {
                DayLogs.Add(new DayLogModel("پزشک در این تاریخ و ساعت انتخاب شده حضور ندارد", DayLogTypes.DoctorSchedule));

            }
            }
            var turns = await repo.GetTurns(dt.Value);



            if (turns.Any())
            {
                DayLogs.Add(new DayLogModel($"در این روز {turns.Count} نوبت داده شده است", DayLogTypes.TotalDayTurns));

                if (Doctor is not null)
                {
                    // Counts the selected doctor's turns on that day whose first service belongs
                    // to a Visit-category section; the null-conditional chain counts turns without
                    // services or sections as non-matching.
                    var doctorTurns = turns.Where(a => a.DoctorId == Doctor.Doctor.Id && a.Services.FirstOrDefault()?.Service?.Section?.Category == AkCategories.Visit).Count();

                    DayLogs.Add(new DayLogModel($"پزشک {Doctor.Doctor.Name} در این روز {doctorTurns} نوبت دارد", DayLogTypes.DoctorTurns));
                }

                if (Service is not null)
                {
                    // Counts service lines across every turn of the day, so a turn that lists the
                    // selected service twice adds two to this count.
                    DayLogs.Add(new DayLogModel($"در این روز {turns.SelectMany(a => a.Services)?.Count(a => a.ServiceId == Service.Id)} نوبت برای {Service.Name} داده شده است", DayLogTypes.ServcieTurns));
                }
            }


        }

        /// <summary>
        /// Returns true when any schedule covers the date's weekday; for turn types other than
        /// Visit the time must also fall between FromTime and UntilTime, both included, so with
        /// 08:00–12:00 a 12:00 turn passes and 12:01 fails. An unparsable date or an empty schedule
        /// list gives false.
        /// </summary>
        bool IsInSchedule(List<DoctorScheduleDto> schedules, string turnDate, TimeSpan turnTime)
        {
            DateTime dt;
            try
            {
                dt = PersianDateTime.Parse(turnDate).ToDateTime();
            }
            catch
            {
                return false;
            }

            var wd = GetWeekDay(dt.DayOfWeek);

            foreach (var doctorSchedule in schedules)
            {
                if (doctorSchedule.Schedule.WorkingDays.HasFlag(wd))
                {
                    if (turnType != AkTurnTypes.Visit)
                    {
                        if (doctorSchedule.Schedule.FromTime <= turnTime && doctorSchedule.Schedule.UntilTime >= turnTime)
                        {

                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps each DayOfWeek to the WorkingDays flag of the same name; all seven days have a
        /// case, so the default branch is reached only by values outside the enum.
        /// </summary>
        WorkingDays GetWeekDay(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return WorkingDays.Monday;

                case DayOfWeek.Sunday:
                    return WorkingDays.Sunday;

                case DayOfWeek.Wednesday:
                    return WorkingDays.Wednesday;

                case DayOfWeek.Saturday:
                    return WorkingDays.Saturday;

                case DayOfWeek.Friday:
                    return WorkingDays.Friday;

                case DayOfWeek.Tuesday:
                    return WorkingDays.Tuesday;

                case DayOfWeek.Thursday:
                    return WorkingDays.Thursday;

                default:
                    return WorkingDays.Tuesday;

            }
        }

        /// <summary>
        /// Copies the stored patient into the form fields; phone strings that do not parse as long
        /// become 0, and leading zeros are dropped, so "09121234567" shows as 9121234567.
        /// </summary>
        void SetPatientValues(PatientDto editedPatient)
        {

            Status = string.Empty;

            PatientName = editedPatient.Patient.Name;
            PatientTell = long.TryParse(editedPatient.Patient.Phone, out long tell) ? tell : 0;
            PatientMobile = long.TryParse(editedPatient.Patient.Mobile, out long mobile) ? mobile : 0;
            PatientNationalCode = editedPatient.Patient.NationalCode;
            PatientDesc = editedPatient.Patient.Desc;
            IsIrani = editedPatient.Patient.Nationality == AkNationalities.Iranian;
            // IsNotIrani is set here directly because the handler that normally keeps it opposite
            // to IsIrani is off while the dialog loads.
            IsNotIrani = !IsIrani;
            Gender = Genders.FirstOrDefault(a => a.Gender == editedPatient.Patient.Gender);
            PatientLastName = editedPatient.Patient.LastName;

                // A patient with a surgery record only triggers a warning; the form values set
                // above stay in place and the turn can still be submitted.
                if (repo.PatientHasSurgery(editedPatient.Patient.Id))
                {
                    dialogService.ShowMessageDialog("هشدار", "کاربر گرامی، این بهجو جراحی شده است. \n لطفا جهت نوبت دهی با بخش ویزیت بعد از هماهنگ کنید");
                    return;
                }
            
        }

        /// <summary>
        /// Chooses the repository query from the flag; value is the national code or the mobile
        /// string with its leading zero.
        /// </summary>
        private async Task<PatientDto?> GetPatient(bool byNationalCode, string value, CancellationTokenSource cts)
        {

            if (cts.IsCancellationRequested)
                cts.Cancel(false);

            return byNationalCode ? await repo.GetPatientByNationalCode(value) : await repo.GetPatientByMobile(value);

        }

        /// <summary>
        /// RequestClose is raised by Submit on success and by OnDialogOpened when the user lacks
        /// the Visit permission.
        /// </summary>
        public string Title => "مدیریت نوبت"; public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Loads everything with isLoaded false, so the setters used here skip the change handler
        /// and the edit path must fill Services and Doctors itself.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            isLoaded = false;

            turnType = parameters.GetValue<AkTurnTypes>("turnType");

            SetVisibilities(turnType);

            // Without the Visit permission the dialog shows a warning and closes with
            // ButtonResult.No before any data is loaded; the close is posted to the dispatcher,
            // not raised directly.
            if (turnType is AkTurnTypes.Visit && !PermissionChecker.HasPermission(AkPermissions.Visit))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");

                await Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                {

                    RequestClose?.Invoke(new DialogResult(ButtonResult.No));
                }));

                return;
            }

            Clinics.AddRange(await repo.GetClinics());


            // Only sections in the Visit category are offered, and allServices keeps only services
            // whose section is one of those.
            Sections.AddRange((await repo.GetSections()).Where(s=>s.Category==AkCategories.Visit));
            allServices.AddRange((await repo.GetServices()).Where(s=>Sections.Contains(s.Section)));
            allDoctors.AddRange(await repo.GetFullDoctors());
            allHolidays.AddRange(await repo.GetHolidays());

            Subject = "ثبت نوبت";
            if (parameters.ContainsKey("turnId"))
            {
                Subject = "ویرایش نوبت";



                // GetTurn returns a wrapper; its Turn holds the entity that Submit later changes
                // and saves.
                editedTurn = (await repo.GetTurn(parameters.GetValue<int>("turnId"))).Turn;

                editedPatient = new PatientDto
                {
                    Patient = editedTurn.Patient,

                };

                // Goes through the IsIrani setter, so the length limits match the stored
                // nationality before the fields are filled.
                IsIrani = (editedPatient.Patient.Nationality == AkNationalities.Iranian);

                PatientDesc = editedPatient.Patient.Desc;

                // The section, service and doctor are taken from the turn's first service line; if
                // any of them is not found, the lists after it stay empty.
                Section = Sections.FirstOrDefault(a => a.Id == editedTurn.Services.FirstOrDefault()?.Service?.SectionId);

                if (Section is not null)
                {
                    Services.AddRange(allServices.Where(a => a.SectionId == Section.Id));
                }



                
                Service = Services.FirstOrDefault(a => a.Id == editedTurn.Services.FirstOrDefault()?.ServiceId);

                if (Service is not null)
                {
                    Doctors.AddRange(allDoctors.Where(a => a.Doctor.DoctorServices.Any(x => x.ServiceId == Service.Id)));
                }


                Doctor = Doctors.FirstOrDefault(a => a.Doctor.Id == editedTurn.DoctorId);

                // A turn without a time shows TimeSpan.Zero.
                TurnTime = editedTurn.Time ?? default(TimeSpan);

                // The stored date is turned into a Shamsi string so PersianDateTime.Parse can read
                // it back in Submit and EvaluateDayLogs.
                TurnDate = editedTurn.Date.ConvertMiladiToShamsi();



                TurnDescs.AddRange(editedTurn.Descs.Select((a, i) => new DescDto
                {
                    Desc = a,
                    Row = i + 1
                }));


                // For Visit turns the first stored description is also put into the editor,
                // matching how Submit saves a single Visit description.
                if (turnType == AkTurnTypes.Visit)
                {

                    TurnDesc = editedTurn.Descs?.FirstOrDefault()?.Desc;

                }


                IsNewPatient = false;

                // Runs last on the edit path, so the stored patient's values win over anything set
                // above and the surgery warning can appear.
                SetPatientValues(editedPatient);


            }

            // From here on the change handler is active, so a "NationalCode" parameter set next
            // starts the patient lookup once it has at least 10 characters.
            isLoaded = true;

            if(parameters.ContainsKey("NationalCode"))
            {
                PatientNationalCode = parameters.GetValue<string>("NationalCode");
            }


        }

        /// <summary>
        /// For Visit turns both the description list and the time flags are set to false; the
        /// method changes nothing for other turn types.
        /// </summary>
        void SetVisibilities(AkTurnTypes turnType)
        {
            if (turnType == AkTurnTypes.Visit)
            {
                HasDescList = HasTime = false;

            }

        }
    }
}
