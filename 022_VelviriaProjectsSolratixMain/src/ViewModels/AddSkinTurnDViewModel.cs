/*
 * Runs a Prism dialog that books or edits a skin, hair or laser turn for a patient. On opening it
 * loads the services, doctors, holidays and sections. If a "turnId" parameter is present, it also
 * fills every field from the stored turn. A single PropertyChanged handler drives the form: it
 * looks up patients by national code or mobile, refills services when the section changes, prices
 * the chosen service and rebuilds the day notes. AddService collects priced rows in
 * SurgeryServices, whose change handler keeps TotalPrice current. Submit validates the form, saves
 * the patient and then the turn, and closes the dialog with the saved turn.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    /// <summary>
    /// The isLoaded, locked and isBusy flags guard the property-change handler, which would
    /// otherwise react to its own assignments and to the bulk loading in OnDialogOpened.
    /// </summary>
    internal class AddSkinTurnDViewModel : BindableBase, IDialogAware
    {
        private readonly ISolratixRepo repo;
        private readonly IDialogService dialogService;

        /// <summary>
        /// Holds every CheckoutTypes value; the constructor turns each one into a described
        /// CheckoutModel for CheckoutTypes.
        /// </summary>
        private readonly List<CheckoutTypes> enumList
            = new List<CheckoutTypes>((CheckoutTypes[])Enum.GetValues(typeof(CheckoutTypes)));

        private string patientName;
        private string patientLastName;
        private string patientNationalCode;
        private long patientMobile;
        private long patientTell;
        /// <summary>
        /// Starts true; it becomes false when a lookup finds a stored patient or a turn is opened
        /// for editing.
        /// </summary>
        private bool isNewPatient = true;
        public string Subject
        {
            get { return subject; }
            set { SetProperty(ref subject, value); }
        }

        public AkServiceSections Section
        {
            get { return section; }
            set { SetProperty(ref section, value); }
        }

        public AddTurnDViewModel.GenderModel Gender
        {
            get { return gender; }
            set { SetProperty(ref gender, value); }
        }

        /// <summary>
        /// Pairs each Genders value with its description; SetPatientValues picks the entry whose
        /// enum matches the stored patient.
        /// </summary>
        public List<AddTurnDViewModel.GenderModel> Genders { get; set; } = ((Genders[])Enum.GetValues(typeof(Genders))).Select(a =>
        new AddTurnDViewModel.GenderModel(a.GetDescription(), a)).ToList();
        public int MaxNationalLength
        {
            get { return maxNationalLength; }
            set { SetProperty(ref maxNationalLength, value); }
        }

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

        /// <summary>
        /// Kept independently of IsIrani; only SetPatientValues forces it to the opposite value,
        /// and Submit rejects the form when both are false.
        /// </summary>
        public bool IsNotIrani
        {
            get { return isNotIrani; }
            set
            {
                SetProperty(ref isNotIrani, value);
            }
        }
        private bool isIrani = true;
        private bool hasDescList;
        private bool hasTime;

        public string PatientDesc
        {
            get { return patientDesc; }
            set { SetProperty(ref patientDesc, value); }
        }

        public bool IsNewPatient
        {
            get { return isNewPatient; }
            set { SetProperty(ref isNewPatient, value); }
        }

        /// <summary>
        /// Switching nationality also changes the input limits: Iranian allows a ten-digit phone
        /// (max 9999999999) and a 10-character national code, otherwise long.MaxValue and 20.
        /// </summary>
        public bool IsIrani
        {
            get { return isIrani; }
            set
            {
                SetProperty(ref isIrani, value);
                PhoneMaxValue = value ? 9999999999 : long.MaxValue;
                MaxNationalLength = value ? 10 : 20;
            }
        }

        /// <summary>
        /// These defaults match the initial IsIrani value of true.
        /// </summary>
        private int maxNationalLength = 10;
        private long phoneMaxValue = 9999999999;

        public DateTime TurnDate
        {
            get { return turnDate; }
            set { SetProperty(ref turnDate, value); }
        }

        public string PatientName
        {
            get { return patientName; }
            set { SetProperty(ref patientName, value); }
        }

        public string PatientNationalCode
        {
            get { return patientNationalCode; }
            set { SetProperty(ref patientNationalCode, value); }
        }

        public long PatientMobile
        {
            get { return patientMobile; }
            set { SetProperty(ref patientMobile, value); }
        }

        public long PatientTell
        {
            get { return patientTell; }
            set { SetProperty(ref patientTell, value); }
        }
        public decimal Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }

        public DoctorDto Doctor
        {
            get { return doctor; }
            set { SetProperty(ref doctor, value); }
        }

        public ObservableCollection<DoctorDto> Doctors { get; set; } = new ObservableCollection<DoctorDto>();
        public ObservableCollection<AkServiceSections> Sections { get; set; } = new ObservableCollection<AkServiceSections>();
        public ObservableCollection<AkServices> Services { get; set; } = new ObservableCollection<AkServices>();
        /// <summary>
        /// Notes about the selected day, rebuilt from scratch by each EvaluateDayLogs call.
        /// </summary>
        public ObservableCollection<AddTurnDViewModel.DayLogModel> DayLogs { get; set; } = new ObservableCollection<AddTurnDViewModel.DayLogModel>();
        /// <summary>
        /// Priced service rows for the turn; Submit needs at least one, and each becomes an
        /// AkTurnServices row.
        /// </summary>
        public ObservableCollection<SurgeryServiceDto> SurgeryServices { get; set; } = new ObservableCollection<SurgeryServiceDto>();

        public string Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        /// <summary>
        /// EvaluateDayLogs parses this text as a Persian date, so the day notes follow Date, not
        /// TurnDate.
        /// </summary>
        private string date = DateTime.Now.ToShortDateString();
        /// <summary>
        /// These three caches are filled once in OnDialogOpened: holidays feed the day notes,
        /// doctors are filtered into Doctors, and services refill Services in edit mode.
        /// </summary>
        private readonly List<HolidayDto> allHolidays = new List<HolidayDto>();
        private readonly List<AkServices> allServices = new List<AkServices>();
        private readonly List<DoctorDto> allDoctors = new List<DoctorDto>();

        public string Desc
        {
            get { return desc; }
            set { SetProperty(ref desc, value); }
        }

        public AkServices Service
        {
            get { return service; }
            set { SetProperty(ref service, value); }
        }

        public TurnComingDViewModel.CheckoutModel CheckoutType
        {
            get { return checkoutType; }
            set { SetProperty(ref checkoutType, value); }
        }

        public decimal TotalPrice
        {
            get { return totalPrice; }
            set { SetProperty(ref totalPrice, value); }
        }

        /// <summary>
        /// Built in the constructor, one entry per CheckoutTypes value.
        /// </summary>
        public List<TurnComingDViewModel.CheckoutModel> CheckoutTypes { get; set; }
        public DelegateCommand AddServiceCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }

        private DateTime turnDate = DateTime.Now;
        private bool isBusy;
        private bool isSubmitting;
        private string patientDesc;
        private string subject;
        private bool isNotIrani;
        private AddTurnDViewModel.GenderModel gender;
        private AkServiceSections section;
        private DoctorDto doctor;
        private string desc;
        private AkServices service;
        private bool isLoaded;
        private decimal amount;
        private decimal totalPrice;
        /// <summary>
        /// When set, Submit updates this turn instead of inserting a new one.
        /// </summary>
        private AkTurns editedTurn;
        /// <summary>
        /// When set, Submit updates this patient instead of inserting one; patient lookups replace
        /// or clear it.
        /// </summary>
        private PatientDto editedPatient;
        private TurnComingDViewModel.CheckoutModel checkoutType;
        /// <summary>
        /// Set only while the national code is being rewritten, so the handler ignores that
        /// assignment.
        /// </summary>
        private bool locked;

        public AddSkinTurnDViewModel(ISolratixRepo repo, IDialogService dialogService)
        {
            this.repo = repo;
            this.dialogService = dialogService;
            PropertyChanged += AddSkinTurnDViewModel_PropertyChanged;
            AddServiceCommand = new DelegateCommand(AddService);
            SubmitCommand = new DelegateCommand(Submit);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            CheckoutTypes = enumList.Select(a => new TurnComingDViewModel.CheckoutModel(a.GetDescription(), a)).ToList();
            // Any add, remove or reset of service rows recomputes TotalPrice.
            SurgeryServices.CollectionChanged += SurgeryServices_CollectionChanged;
        }
        private void SurgeryServices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Sums the DTO's Price of every row; an empty collection gives 0.
            TotalPrice = SurgeryServices.Sum(a => a.Price);
        }

        public string Title => "ثبت جراحی جدید";

        /// <summary>
        /// Checks run in order and the first failure shows a warning and stops; nothing is saved
        /// until every check passes.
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
            // For Iranian patients, the national code must be exactly 10 characters, and the
            // mobile must be 10 digits once stored as a number. For example, 9121234567 passes,
            // because a leading zero cannot survive in a long.
            if (IsIrani)
            {
                if (PatientNationalCode.Length != 10)
                {
                    dialogService.ShowMessageDialog("هشدار", "کد ملی صحیح نیست");
                    return;
                }

                if (PatientMobile.ToString().Length != 10)
                {
                    dialogService.ShowMessageDialog("هشدار", "شماره موبایل صحیح نیست");
                    return;
                }
            }
            if (Doctor == null || !SurgeryServices.Any())
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات خواسته شده نوبت دهی را تکمیل کنید");
                return;
            }

            // Set before the first await, so repeated clicks during the saves return at the top;
            // only the two insert rejections below clear it again.
            isSubmitting = true;
            AkPatients patient;
            // An existing patient has the name, last name, phone, gender, description and
            // nationality overwritten; mobile and national code keep their stored values.
            if (editedPatient is not null)
            {
                patient = editedPatient.Patient;
                patient.Name = PatientName;
                patient.LastName = PatientLastName;
                patient.Phone = PatientTell.ToString();
                // Gender is non-null here because of the earlier check, so the fallback 0 is not
                // reached.
                patient.Gender = Gender?.Gender ?? 0;
                patient.Desc = PatientDesc;
                patient.Nationality = IsIrani ? AkNationalities.Iranian : AkNationalities.NonIranian;
                patient.IsIrani = IsIrani;
                patient = await repo.UpdatePatient(patient);
            }
            else
            {
                // A new patient gets its UId from the repository before the insert, and the
                // returned entity supplies the Id the turn needs.
                patient = new AkPatients
                {
                    Name = PatientName,
                    Mobile = PatientMobile.ToString(),
                    NationalCode = PatientNationalCode,
                    Phone = PatientTell.ToString(),
                    UId = await repo.GetLatestPatientUId(),
                    Gender = Gender?.Gender ?? 0,
                    Desc = PatientDesc,
                    Nationality = IsIrani ? AkNationalities.Iranian : AkNationalities.NonIranian,
                    IsIrani = IsIrani,
                    LastName = PatientLastName,
                };
                patient = await repo.InsertPatient(patient);
            }
            AkTurns turn;
            // Editing replaces the turn's whole service list with fresh rows marked NotDone at the
            // prices shown in the grid.
            if (editedTurn is not null)
            {
                editedTurn.Date = TurnDate;
                editedTurn.PatientId = patient.Id;
                editedTurn.Patient = patient;
                editedTurn.Services = SurgeryServices.Select(a => new AkTurnServices
                {
                    ServiceId = a.SurgeryService.Service.Id,
                    Status = SurgeryServiceStatus.NotDone,
                    Price = a.Price,
                }).ToList();
                editedTurn.Doctor = Doctor.Doctor;
                editedTurn.DoctorId = Doctor.Doctor.Id;
                turn = await repo.UpdateTurn(editedTurn);
            }
            else
            {
                // Only new turns are refused when the patient already has a skin turn on that day
                // or is blocked; both paths reset isSubmitting so the user can correct the form
                // and retry.
                if (await repo.HasPatientSkinTurnInDate(patient.Id, TurnDate))
                {
                    isSubmitting = false;
                    dialogService.ShowMessageDialog("هشدار", $"این بهجو در این روز یک نوبت پوست و مو یا لیزر ثبت شده دیگر نیز دارد و امکان ثبت نوبت جدید وجود ندارد");
                    return;
                }
                if (patient.IsBlocked)
                {
                    isSubmitting = false;
                    dialogService.ShowMessageDialog("هشدار", $"این بهجو مسدود شده است");
                    return;
                }
                // A new turn starts Waiting, typed LaserDermatology, owned by the current user,
                // and with a fresh ThreadId.
                turn = new AkTurns
                {
                    Doctor = Doctor.Doctor,
                    DoctorId = Doctor.Doctor.Id,
                    Date = TurnDate,
                    Services = SurgeryServices.Select(a => new AkTurnServices
                    {
                        ServiceId = a.SurgeryService.Service.Id,
                        Service = a.SurgeryService.Service,
                        Status = SurgeryServiceStatus.NotDone,
                        Price = a.Price,
                    }).ToList(),
                    ThreadId = Guid.NewGuid(),
                    Patient = patient,
                    PatientId = patient.Id,
                    UserId = ConstValues.User.Id,
                    TurnStatus = AkTurnStatuses.Waiting,
                    TurnType = AkTurnTypes.LaserDermatology,
                };
                turn = await repo.InsertTurn(turn);
            }
            // The caller reads the saved turn from the "turn" key of a Yes result.
            var dialogParms = new DialogParameters
            {
                { "turn", turn },
            };
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, dialogParms));
        }

        /// <summary>
        /// Handles the grid's unbound summary row, bound as a command with the event args as a
        /// plain object.
        /// </summary>
        private void SetSummaries(object obj)
        {
            if (obj == null)
                return;
            var e = (GridUnBoundRowEventsArgs)obj;
            // Only the price column gets a value; other columns are left as the grid supplies
            // them.
            if (e.Column.MappingName != "SurgeryService.Price")
                return;

            // Writes the sum of SurgeryService.Price with group separators and no decimals, for
            // example 1500000 becomes "1,500,000" under a comma-grouping culture.
            e.Value = $"{SurgeryServices.Sum(a => a.SurgeryService.Price):n0}";
            e.Handled = true;
        }

        /// <summary>
        /// Adds the chosen service with the entered Amount as a new row.
        /// </summary>
        private void AddService()
        {
            // An amount of zero is accepted; only a missing service or a negative amount is
            // refused.
            if (Service == null || Amount < 0)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }
            // Each service may appear once, compared by Service.Id.
            if (SurgeryServices.Any(a => a.SurgeryService.Service.Id == Service.Id))
            {
                dialogService.ShowMessageDialog("هشدار", "این سرویس از قبل اضافه شده است");
                return;
            }

            // Row numbers continue from the current count, so a third row gets Row 3.
            var temp = new SurgeryServiceDto
            {
                Row = SurgeryServices.Count + 1,
                SurgeryService = new AkSurgeryServices
                {
                    Price = Amount,
                    Service = Service,
                    Status = SurgeryServiceStatus.NotDone,
                },
            };
            SurgeryServices.Add(temp);
            SurgeryServices.Refresh();
            // Clearing Service goes through the handler, which also sets Amount from the now-null
            // service and re-raises Date.
            Service = null;
            Amount = 0;
        }

        /// <summary>
        /// Reacts to this view model's own property changes; it does nothing before loading
        /// finishes or while locked is set.
        /// </summary>
        private async void AddSkinTurnDViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!isLoaded || locked)
                return;

            CancellationTokenSource cts;

            // Raising Date re-enters this handler with "Date", so a Service or Doctor change
            // rebuilds the day notes through that branch. For Doctor, the outer call then finds
            // isBusy still set while that rebuild awaits, and skips.
            if(e.PropertyName is "Service" or "Doctor")
                RaisePropertyChanged("Date");

            if (e.PropertyName is "Doctor" or "Date")
            {
                // While any lookup is in progress, a new request is dropped rather than queued.
                cts = new CancellationTokenSource();
                if (isBusy)
                    cts.Cancel();
                else
                {
                    isBusy = true;
                    await EvaluateDayLogs(cts);
                    isBusy = false;
                }
            }

            switch (e.PropertyName)
            {
                // For Iranian patients every non-digit is removed, for example "123-456-7890"
                // becomes "1234567890". The reassignment happens under locked so it does not
                // re-run this case.
                case "PatientNationalCode":
                    locked = true;
                    PatientNationalCode = IsIrani ? Regex.Replace(PatientNationalCode, "[^0-9]", "") : PatientNationalCode;
                    locked = false;
                    // No lookup is made until the code has at least 10 characters, for either
                    // nationality.
                    if (PatientNationalCode.Count() < 10)
                        return;
                    if (string.IsNullOrEmpty(PatientNationalCode) || (editedPatient == null && PatientMobile < 0))
                        return;
                    cts = new CancellationTokenSource();
                    if (isBusy)
                        cts.Cancel();
                    else
                    {
                        isBusy = true;
                        // editedPatient is replaced even when nothing is found, so an unknown code
                        // makes Submit insert a new patient. isBusy also stops the assignments in
                        // SetPatientValues from starting a second lookup.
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
                    break;
                case "PatientMobile":
                    // The mobile lookup runs only while a patient is loaded or no national code
                    // has been typed.
                    if (PatientMobile < 0 || (editedPatient == null && !string.IsNullOrEmpty(PatientNationalCode)))
                        return;
                    cts = new CancellationTokenSource();
                    if (isBusy)
                        cts.Cancel();
                    else
                    {
                        isBusy = true;
                        // The stored number has no leading zero, so one is prepended, for example
                        // 9121234567 is searched as "09121234567". A miss keeps the current
                        // editedPatient.
                        var foundPatient = await GetPatient(false, $"0{PatientMobile}", cts);
                        if (foundPatient is not null)
                        {
                            editedPatient = foundPatient;
                            SetPatientValues(editedPatient);
                            IsNewPatient = false;
                        }
                        isBusy = false;
                    }
                    break;
                // Changing the section empties the service list and selection, then refills it
                // from the section's own services.
                case "Section":
                    Services.Clear();
                    Service = null;
                    if (Section == null)
                        return;
                    Services.AddRange(Section.Services);
                    break;
                case "Service":
                    // The amount defaults to the service's base price, or 0 when the service is
                    // cleared.
                    Amount = Service?.BasePrice ?? 0;
                    break;
                case "TurnDate":
                    cts = new CancellationTokenSource();
                    if (isBusy)
                        cts.Cancel();
                    else
                    {
                        isBusy = true;
                        await EvaluateDayLogs(cts);
                        isBusy = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// The flag chooses between the national-code and mobile repository lookups; the value is
        /// passed on unchanged.
        /// </summary>
        private async Task<PatientDto> GetPatient(bool byNationalCode, string value, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
                cts.Cancel();

            return byNationalCode ? 
                await repo.GetPatientByNationalCode(value) : 
                await repo.GetPatientByMobile(value);
        }

        /// <summary>
        /// Rebuilds DayLogs for the day in Date; an empty or unparsable Date leaves the list empty.
        /// </summary>
        private async Task EvaluateDayLogs(CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
                cts.Cancel();

            DayLogs.Clear();
            if (string.IsNullOrEmpty(Date))
                return;
            DateTime? dt;
            try
            {
                dt = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                return;
            }

            // Compares calendar dates only and includes both ends, so a holiday from the 1st to
            // the 3rd covers a Date on the 3rd.
            Func<HolidayDto, bool> predicate = a => dt.Value.Date >= a.Holiday.FromDate.Date && dt.Value.Date <= a.Holiday.UntilDate.Date;
            var holidays = allHolidays.Where(predicate).ToList();
            if (holidays.Any())
            {
                // Public and group holidays each add one note per matching entry, both logged as
                // PublicHoliday.
                foreach (var item in holidays.Where(a => a.Holiday.HolidayType == HolidayTypes.PublicHoliday))
                    DayLogs.Add(new AddTurnDViewModel.DayLogModel($"این تاریخ تعطیل رسمی است", AddTurnDViewModel.DayLogTypes.PublicHoliday));
                foreach (var item in holidays.Where(a => a.Holiday.HolidayType == HolidayTypes.Group))
                    DayLogs.Add(new AddTurnDViewModel.DayLogModel($"در این تاریخ مجموعه تعطیل است", AddTurnDViewModel.DayLogTypes.PublicHoliday));
                // Doctor vacations produce a note only when a doctor is selected and a vacation
                // covering the day belongs to that doctor.
                foreach (var item in holidays.Where(a => a.Holiday.HolidayType == HolidayTypes.DoctorVacation))
                {
                    if (Doctor != null)
                    {
                        Func<HolidayDto, bool> predicate2 = a =>
                        a.Holiday.HolidayType == HolidayTypes.DoctorVacation &&
                        a.Holiday.DoctorId == Doctor.Doctor.Id;
                        if (holidays.Any(predicate2))
                        {
                            DayLogs.Add(new AddTurnDViewModel.DayLogModel($"دکتر در این روز حضور ندارد", AddTurnDViewModel.DayLogTypes.PublicHoliday));
                        }
                    }
                }
            }
            // Turn counts are read whether or not the day is a holiday, and no turn notes are
            // added when the day has no turns.
            var turns = await repo.GetTurns(dt.Value);
            if (turns.Any())
            {
                DayLogs.Add(new AddTurnDViewModel.DayLogModel($"در این روز {turns.Count} نوبت داده شده است", AddTurnDViewModel.DayLogTypes.TotalDayTurns));
                if (Doctor != null)
                {
                    // A turn counts for the doctor only when its first service belongs to a
                    // SkinHair section.
                    var doctorTurns = turns.Count(a => a.DoctorId == Doctor.Doctor.Id && 
                    a.Services.FirstOrDefault()?.Service?.Section?.Category == AkCategories.SkinHair);
                    DayLogs.Add(new AddTurnDViewModel.DayLogModel($"پزشک {Doctor.Doctor.Name} در این روز {doctorTurns} نوبت دارد", AddTurnDViewModel.DayLogTypes.DoctorTurns));
                }
                if (Service != null)
                {
                    // Counts service rows across all of the day's turns, so two turns that each
                    // include the service give 2.
                    DayLogs.Add(new AddTurnDViewModel.DayLogModel($"در این روز {turns.SelectMany(a => a.Services).Count(x => x.ServiceId == Service.Id)} نوبت برای {Service.Name} داده شده است", AddTurnDViewModel.DayLogTypes.ServcieTurns));
                }
            }
        }

        /// <summary>
        /// Each defined DayOfWeek maps to the WorkingDays member of the same name; the default arm
        /// only covers values outside the enum.
        /// </summary>
        private WorkingDays GetWeekDay(DayOfWeek dayOfWeek)
        {
            return dayOfWeek switch
            {
                DayOfWeek.Monday => WorkingDays.Monday,
                DayOfWeek.Sunday => WorkingDays.Sunday,
                DayOfWeek.Wednesday => WorkingDays.Wednesday,
                DayOfWeek.Saturday => WorkingDays.Saturday,
                DayOfWeek.Friday => WorkingDays.Friday,
                DayOfWeek.Tuesday => WorkingDays.Tuesday,
                DayOfWeek.Thursday => WorkingDays.Thursday,
                _ => WorkingDays.Tuesday
            };
        }

        /// <summary>
        /// Raised by Submit with Yes and the saved turn, and with No when the permission check
        /// fails.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Closing is allowed at any time, including while a submit is awaiting.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// Loads the lookup lists. If the parameters contain "turnId", it also fills every field from
        /// the stored turn for editing.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            // Keeps the handler silent while the lookup lists are loaded.
            isLoaded = false;
            if (!PermissionChecker.HasPermission(typeof(AddSkinTurnDView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                // The No result is queued on the UI dispatcher instead of being raised directly
                // inside the opening call.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RequestClose?.Invoke(new DialogResult(ButtonResult.No));
                }));
                return;
            }

            allServices.AddRange(await repo.GetServices());
            allDoctors.AddRange(await repo.GetFullDoctors());
            allHolidays.AddRange(await repo.GetHolidays());
            // Only SkinHair sections are offered.
            Sections.AddRange((await repo.GetSections()).Where(a => a.Category == AkCategories.SkinHair));

            Subject = "ثبت نوبت پوست و مو یا لیزر";
            // Loading is marked finished before Doctors and the edit fields are set, so the
            // assignments below go through the property-change handler.
            isLoaded = true;
            // Offers only doctors with at least one service in a SkinHair section.
            Doctors.AddRange(allDoctors.Where(a => a.Services.Any(x => x.Section.Category == AkCategories.SkinHair)));

            if (parameters.ContainsKey("turnId"))
            {
                Subject = "ویرایش نوبت پوست و مو یا لیزر";
                editedTurn = (await repo.GetTurn(parameters.GetValue<int>("turnId"))).Turn;
                // The day notes are read from Date, so it holds the turn's day before the Doctor
                // and TurnDate changes below evaluate them.
                date = editedTurn.Date.ToShortDateString();
                // Wrapping the turn's patient makes Submit update it instead of inserting a new
                // one.
                editedPatient = new PatientDto { Patient = editedTurn.Patient };
                IsIrani = editedPatient.Patient.Nationality == AkNationalities.Iranian;
                PatientDesc = editedPatient.Patient.Desc;
                // The section comes from the first stored service; it stays null when the turn has
                // no services or that section is not offered.
                Section = Sections.FirstOrDefault(a => a.Id == editedTurn.Services.FirstOrDefault()?.Service?.SectionId);
                if (Section != null)
                    Services.AddRange(allServices.Where(a => a.SectionId == Section.Id));
                // Assigning Doctor goes through the handler, so the day notes are rebuilt for the
                // turn's day and doctor.
                Doctor = Doctors.FirstOrDefault(a => a.Doctor.Id == editedTurn.DoctorId);
                // Stored services become grid rows numbered from 1, keeping their prices and
                // statuses.
                if (editedTurn.Services != null && editedTurn.Services.Any())
                    SurgeryServices.AddRange(editedTurn.Services.Select((a, i) => new SurgeryServiceDto
                    {
                        IsDone = false,
                        Row = i + 1,
                        SurgeryService = new AkSurgeryServices
                        {
                            Service = a.Service,
                            ServiceId = a.ServiceId,
                            Price = a.Price,
                            Status = a.Status,
                        }
                    }));
                TurnDate = editedTurn.Date;
                IsNewPatient = false;
                SetPatientValues(editedPatient);
            }
        }

        /// <summary>
        /// Copies a stored patient into the form fields; the assignments raise change notifications
        /// that the handler may act on.
        /// </summary>
        private void SetPatientValues(PatientDto editedPatient)
        {
            PatientName = editedPatient.Patient.Name;
            // Phone and mobile fall back to 0 when missing or not numeric, and parsing drops any
            // leading zero, for example "09121234567" becomes 9121234567.
            PatientTell = long.TryParse(editedPatient.Patient.Phone, out var tell) ? tell : 0;
            PatientMobile = long.TryParse(editedPatient.Patient.Mobile, out var mobile) ? mobile : 0;
            PatientNationalCode = editedPatient.Patient.NationalCode;
            PatientDesc = editedPatient.Patient.Desc;
            IsIrani = editedPatient.Patient.Nationality == AkNationalities.Iranian;
            // Keeps the two nationality flags opposite so Submit's nationality check passes.
            IsNotIrani = !IsIrani;
            // Gender becomes null when no entry matches the stored value.
            Gender = Genders.FirstOrDefault(a => a.Gender == editedPatient.Patient.Gender);
            PatientLastName = editedPatient.Patient.LastName;
        }
    }
}
