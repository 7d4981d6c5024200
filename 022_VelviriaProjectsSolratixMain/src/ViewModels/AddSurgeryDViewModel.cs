/*
 * Collects a surgery booking for an existing turn inside a Prism dialog. On open it loads the
 * turn, patient, clinics, services, doctors and holidays. The user then builds a list of surgery
 * services and a list of payment receives, and sees notes about holidays and existing surgeries
 * for the chosen date. On submit it builds one AkSurgery and inserts it through the repository.
 * The class's own PropertyChanged handler links the selections: a doctor filters the services and
 * refreshes the day notes, a service fills the price, and a checkout type toggles the card-to-card
 * fields. The isLoaded flag keeps that handler idle until OnDialogOpened has finished loading.
 */
using Velviria.Models.Enums.Entities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using Syncfusion.Windows.Controls;
using System.Windows;


namespace Velviria.Projects.Solratix.Main.ViewModels;
internal class AddSurgeryDViewModel : BindableBase, IDialogAware
{
    #region Properties
    public string CardNumber
    {
        get => cardNumber;
        set => SetProperty(ref cardNumber, value);
    }

    public TimeSpan DepositTime
    {
        get => depositTime;
        set => SetProperty(ref depositTime, value);
    }

    public decimal ReceiveAmount
    {
        get => receiveAmount;
        set => SetProperty(ref receiveAmount, value);
    }

    public string ReceiveDate
    {
        get => receiveDate;
        set => SetProperty(ref receiveDate, value);
    }

    public bool IsCardToCard
    {
        get => isCardToCard;
        set => SetProperty(ref isCardToCard, value);
    }
    
    /// <summary>
    /// Built once per instance from every SurgeryReceiveTypes value, each paired with its
    /// description as the display text.
    /// </summary>
    public List<SurgeryReceiveTypeModel> ReceiveTypes { get; set; } = Enum.GetValues(typeof(SurgeryReceiveTypes)).Cast<SurgeryReceiveTypes>().ToList().Select(a => new SurgeryReceiveTypeModel (a.GetDescription(),a)).ToList();


    public SurgeryServiceDto? SurgeryService
    {
        get => surgeryService;
        set => SetProperty(ref surgeryService, value);
    }

    public string TurnDate
    {
        get => turnDate;
        set => SetProperty(ref turnDate, value);
    }

    public decimal Amount
    {
        get => amount;
        set => SetProperty(ref amount, value);
    }

    public AkClinics? Clinic
    {
        get => clinic;
        set => SetProperty(ref clinic, value);
    }

    public DoctorDto? Doctor
    {
        get => doctor;
        set => SetProperty(ref doctor, value);
    }

    public string Date
    {
        get => date;
        set => SetProperty(ref date, value);
    }

    public string Desc
    {
        get => desc;
        set => SetProperty(ref desc, value);
    }

    public string PatientName
    {
        get => patientName;
        set => SetProperty(ref patientName, value);
    }

    public string PatientLastName
    {
        get => patientLastName;
        set => SetProperty(ref patientLastName, value);
    }

    public string PatientNationalCode
    {
        get => patientNationalCode;
        set => SetProperty(ref patientNationalCode, value);
    }

    public long PatientMobile
    {
        get => patientMobile;
        set => SetProperty(ref patientMobile, value);
    }

    public AkServices? Service
    {
        get => service;
        set => SetProperty(ref service, value);
    }

    /// <summary>
    /// After load, each change of this selection recomputes IsCardToCard in the PropertyChanged
    /// handler.
    /// </summary>
    public TurnComingDViewModel.CheckoutModel? CheckoutType
    {
        get => checkoutType;
        set => SetProperty(ref checkoutType, value);
    }

    public string PledgeDate
    {
        get => pledgeDate;
        set => SetProperty(ref pledgeDate, value);
    }

    public decimal TotalPrice
    {
        get => totalPrice;
        set => SetProperty(ref totalPrice, value);
    }

    public SurgeryReceiveTypeModel ReceiveType
    {
        get => receiveType;
        set => SetProperty(ref receiveType, value);
    }

    public ObservableCollection<AkClinics> Clinics { get; set; } = new ObservableCollection<AkClinics>();

    /// <summary>
    /// Filled in the constructor with every CheckoutTypes value except CardToCard.
    /// </summary>
    public List<TurnComingDViewModel.CheckoutModel> CheckoutTypes { get; set; }

    public ObservableCollection<DoctorDto> Doctors { get; set; } = new();
    public ObservableCollection<SurgeryReceiveDto> Receives { get; set; } = new();
    public ObservableCollection<AkServices> Services { get; set; } = new();
    public ObservableCollection<AddTurnDViewModel.DayLogModel> DayLogs { get; set; } = new();
    public ObservableCollection<SurgeryServiceDto> SurgeryServices { get; set; } = new();

    #endregion

    #region Commands
    public DelegateCommand AddServiceCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand<SurgeryServiceDto> RemoveServiceCommand { get; set; }
    public DelegateCommand AddReceiveCommand { get; set; }
    #endregion
    /// <summary>
    /// Defaults to today in the current culture's short date pattern; AddReceive parses it with
    /// PersianDateTime.Parse.
    /// </summary>
    private string receiveDate = DateTime.Now.ToShortDateString();
    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    private string patientName;
    private string patientLastName;
    private string patientNationalCode;
    private long patientMobile;
    /// <summary>
    /// Assigned in OnDialogOpened; Submit dereferences turn.Turn, so Submit depends on the dialog
    /// having been opened first.
    /// </summary>
    private TurnDto turn;
    private decimal receiveAmount;
    private AkClinics? clinic;
    private DoctorDto? doctor;
    private string desc;
    private AkServices? service;
    /// <summary>
    /// True while EvaluateDayLogs is awaited, so a Doctor or Date change arriving during that await
    /// skips a second evaluation instead of running alongside it.
    /// </summary>
    private bool isBusy;
    /// <summary>
    /// Set after Submit's validations and before its first await, so repeated clicks during the
    /// repository calls return early.
    /// </summary>
    private bool isSubmitting;
    private bool isCardToCard;
    /// <summary>
    /// Gates the PropertyChanged handler so the property sets made while OnDialogOpened is loading
    /// data trigger no filtering or day-log work.
    /// </summary>
    private bool isLoaded;
    private decimal amount = decimal.Zero;
    private decimal totalPrice = decimal.Zero;
    private decimal pledgeAmount = decimal.Zero;
    private TurnComingDViewModel.CheckoutModel? checkoutType;
    private List<CheckoutTypes> enumList = Enum.GetValues(typeof(CheckoutTypes)).Cast<CheckoutTypes>().ToList();
    private string date = DateTime.Now.ToShortDateString();
    private List<HolidayDto> allHolidays = new List<HolidayDto>();
    private List<AkServices> allServices = new List<AkServices>();
    private List<DoctorDto> allDoctors = new List<DoctorDto>();
    private string pledgeDate = DateTime.Now.ToShortDateString();
    private TimeSpan depositTime = TimeSpan.Zero;
    private string turnDate;
    private SurgeryServiceDto? surgeryService;
    private SurgeryReceiveTypeModel receiveType;
    private string cardNumber;

    public AddSurgeryDViewModel(ISolratixRepo repo, IDialogService dialogService)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        // Routes every property set on this instance through one handler, which is where the
        // selection-dependent behaviour lives.
        PropertyChanged += AddSurgeryDViewModel_PropertyChanged;
        AddServiceCommand = new DelegateCommand(AddService);
        SubmitCommand = new DelegateCommand(Submit);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        CheckoutTypes = enumList.Where(a => a != Models.Enums.Solratix.CheckoutTypes.CardToCard).Select(a =>
            new TurnComingDViewModel.CheckoutModel(a.GetDescription(), a)).ToList();
        RemoveServiceCommand = new DelegateCommand<SurgeryServiceDto>(RemoveService);
        AddReceiveCommand = new DelegateCommand(AddReceive);
        // Keeps TotalPrice in step with every add and remove on the service list.
        SurgeryServices.CollectionChanged += SurgeryServices_CollectionChanged;
    }
    private void AddReceive()
    {
        // Only the two type selections are checked; a zero ReceiveAmount is accepted and recorded.
        if (ReceiveType == null || CheckoutType == null)
        {
            dialogService.ShowMessageDialog("هشدار","لطفا مقادیر خواسته شده را تکمیل کنید");
            return;
        }

        DateTime? date;
        try
        {
            // ReceiveDate is read as a Persian calendar date and converted to a DateTime; any
            // parse exception shows a warning and adds nothing.
            date = PersianDateTime.Parse(ReceiveDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار","فرمت تاریخ صحیح نمی باشد");
            return;
        }
        // Deposit time and card number are stored only for card-to-card receives and left null
        // otherwise. Row is the 1-based position, so with two receives already listed the new one
        // gets Row 3.
        var item = new SurgeryReceiveDto
        {
            Receive = new AkSurgeryReceives
            {
                Amount = ReceiveAmount,
                Date = date.GetValueOrDefault(),
                ReceiveType = ReceiveType.ReceiveType,
                UserId = ConstValues.User.Id,
                User = ConstValues.User,
                CheckoutType = CheckoutType.CheckoutType,
                
                DepositDate = IsCardToCard ? DepositTime.ToDateTime() : null,
                CardNumber = IsCardToCard ? CardNumber : null
                
            },
            Row = Receives.Count + 1
        };
        Receives.Add(item);
        Receives.Refresh();

        // Clears the per-receive inputs so the next entry starts blank, while ReceiveDate and
        // DepositTime are kept. Setting CheckoutType to null also resets IsCardToCard through the
        // handler once loaded.
        ReceiveAmount = decimal.Zero;
        CheckoutType = null;
        ReceiveType = null;
        CardNumber = string.Empty;
    }
    private void RemoveService(SurgeryServiceDto service)
    {
        // Remove raises CollectionChanged, which recomputes TotalPrice.
        if(service == null) return;
        SurgeryServices.Remove(service);
    }
    private void SurgeryServices_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Sums Price over every listed entry; an empty list gives zero.
        TotalPrice = SurgeryServices.Sum(a => a.Price);
    }

    /// <summary>
    /// The checks run in a fixed order before any repository call: an empty service list, a missing
    /// doctor or clinic, then an unparsable Date. Each one shows a warning and returns without
    /// setting isSubmitting.
    /// </summary>
    private async void Submit()
    {
        if (isSubmitting)
            return;

        if (!SurgeryServices.Any())
        {
            dialogService.ShowMessageDialog("هشدار","هیچ جراحی اضافه نشده است");
            return;
        }

        if (Doctor == null || Clinic == null)
        {
            dialogService.ShowMessageDialog("هشدار","دکتر یا کلینیک انتخاب نشده اند");
            return;
        }

        DateTime dt;
        try
        {
            dt = PersianDateTime.Parse(Date).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog( "هشدار", "تاریخ انتخاب نشده است");
            return;
        }

        isSubmitting = true;
        // The personnel record of the logged-in user becomes the surgery's PersonelId.
        var personel = await repo.GetPersonel(ConstValues.User.Id);
        var personelId = personel.Id;

        bool hasPledge = Receives.Any(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Pledge);

        // Stops when the patient already has a surgery on that date. isSubmitting is reset so the
        // user can change the date and submit again.
        if (await repo.HasPatientSurgeryInDate(turn.Turn.PatientId, dt))
        {
            isSubmitting = false;
            dialogService.ShowMessageDialog( "هشدار","این بهجو در این روز یک نوبت ثبت شده دیگر نیز دارد و امکان ثبت نوبت جدید وجود ندارد");
            return;
        }


        var preSurgeryTask = new List<AkPreSurgeryTasks>();
        if (hasPledge)
        {
            // Each Pledge receive becomes a Payment pre-surgery task with Unknown status. It
            // copies the checkout type, date, amount and card number, and keeps only the
            // time-of-day part of the deposit date.
            foreach (var pledge in Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Pledge)
                         .ToList())
            {
                var add = new AkPreSurgeryTasks()
                {
                    CheckoutType = pledge.Receive.CheckoutType,
                    CounterId = ConstValues.User.Id,
                    PaymentDate = pledge.Receive.Date,
                    Price = pledge.Receive.Amount,
                    Status = PreSurgeryTaskStatuses.Unknown,
                    TaskType = PreSurgeryTaskTypes.Payment,
                    Counter = ConstValues.User,
                    CardNumber =  pledge.Receive.CardNumber,
                    DepositDate = pledge.Receive.DepositDate?.TimeOfDay,
                    
                };
                preSurgeryTask.Add(add);
            }
        }
        // One aggregate carries the services, receives and pre-surgery tasks, so a single
        // InsertSurgery call stores them together.
        var surgery = new AkSurgery()
        {
            Clinic = Clinic,
            Date = dt,
            Desc = Desc,
            PatientId = turn.Turn.PatientId,
            Patient = turn.Turn.Patient,
            TurnId = turn.Turn.Id,
            Turn = turn.Turn,
            PersonelId = personelId,
            Status = SurgeryStatuses.Waiting,
            SurgeryServices = SurgeryServices.Select(a => a.SurgeryService).ToList(),
            SurgeryReceives = Receives.Select(a => a.Receive).ToList(),
            Doctor = Doctor.Doctor,
            DoctorId = Doctor.Doctor.Id,
            PreSurgeryTasks = preSurgeryTask
        };

        // Deposits plus pledges, minus returns. Example: a 5,000,000 deposit, a 3,000,000 pledge
        // and a 1,000,000 return give 7,000,000; against services totalling 7,000,000,
        // IsCompletePayment is true. This local hides the receiveAmount field.
        var receiveAmount =  Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Deposit ||
                                   a.Receive.ReceiveType == SurgeryReceiveTypes.Pledge).Sum(a => a.Receive.Amount)- Receives.Where(a =>
            a.Receive.ReceiveType == SurgeryReceiveTypes.Return).Sum(a => a.Amount);
        surgery.IsCompletePayment = receiveAmount >= surgery.SurgeryServices.Sum(x => x.Price);

        // After the insert the dialog closes with Yes, so isSubmitting is left set.
        surgery = await repo.InsertSurgery(surgery);
        RequestClose(new DialogResult(ButtonResult.Yes));
    }

    /// <summary>
    /// Handles the grid's unbound summary row. Only the price column gets a value: the sum of
    /// service prices formatted with n0, for example 1,500,000 and 2,000,000 shown as "3,500,000"
    /// with culture-dependent separators.
    /// </summary>
    private void SetSummaries(object obj)
    {
        if (obj == null)
        {
            return;
        }

        // Any non-null argument of another type throws InvalidCastException here.
        var args = (GridUnBoundRowEventsArgs) obj;
        if (args.Column.MappingName == "SurgeryService.Price")
        {
            args.Value = $"{SurgeryServices.Sum(a => a.SurgeryService.Price):n0}";
            // Marking the event handled makes the grid use the value set here.
            args.Handled = true;
        }
    }
    
    
    private void AddService()
    {
        // Negative prices are rejected, while zero is allowed.
        if ( Service == null || Amount < decimal.Zero)
        {
            dialogService.ShowMessageDialog("هشدار","لطفا مقادیر خواسته شده را تکمیل کنید");
            return;
        }

        // A service can appear once per surgery, matched by Id.
        if (SurgeryServices.Any(a => a.SurgeryService.Service.Id == Service.Id))
        {
            dialogService.ShowMessageDialog("هشدار","این سرویس از قبل اضافه شده است");
            return;
        }
        var add = new SurgeryServiceDto ()
        {
            Row = SurgeryServices.Count + 1,
            SurgeryService = new AkSurgeryServices()
            {
                Price = Amount,
                Service = Service,
                Status = SurgeryServiceStatus.Waiting
            }
        };
        SurgeryServices.Add(add);
        SurgeryServices.Refresh();

        // Clearing Service also runs the handler, which sets Amount to zero and re-raises Date.
        Service = null;
        Amount = decimal.Zero;

    }
    /// <summary>
    /// Runs after load only. Order matters: CheckoutType sets IsCardToCard, Service and Doctor
    /// changes re-raise Date, Doctor or Date changes evaluate the day logs, and then the switch
    /// applies the per-property work.
    /// </summary>
    private async void AddSurgeryDViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (isLoaded)
        {
            if (e.PropertyName == nameof(CheckoutType))
            {
                IsCardToCard = CheckoutType?.CheckoutType == Models.Enums.Solratix.CheckoutTypes.CardToCard;
            }

            if (e.PropertyName == nameof(Service) || e.PropertyName == nameof(Doctor))
            {
                // Raising Date re-enters this handler with PropertyName Date, so the day notes are
                // recomputed with the new service or doctor included.
                RaisePropertyChanged(nameof(Date));
            }

            if (e.PropertyName == nameof(Doctor) || e.PropertyName == nameof(Date))
            {
                var cts = new CancellationTokenSource();
                // While an evaluation is pending, the new source is cancelled and no evaluation
                // starts.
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
                case nameof(Doctor):
                    // Replaces the list with the surgery-category services that the selected
                    // doctor offers.
                    Services.Clear();
                    Services.AddRange(allServices.Where(a => a.Section.Category == AkCategories.Surgery && 
                                                         Doctor.Doctor.DoctorServices.Any(x => x.ServiceId == a.Id)));
                    break;
                case nameof(Date):
                    var ctsn = new CancellationTokenSource();
                    if (isBusy)
                    {
                        ctsn.Cancel();
                        break;
                    }

                    isBusy = true;
                    await EvaluateDayLogs(ctsn);
                    isBusy = false;
                    break;
                case nameof(Service):
                    // Prefills the price from the service's BasePrice, or zero when the selection
                    // is cleared.
                    Amount = (Service is null) ? decimal.Zero : Service.BasePrice;
                    break;
            }
        }


    }

    /// <summary>
    /// Rebuilds DayLogs for Date: first holiday notes, then counts of surgeries already booked that
    /// day in total, for the selected doctor and for the selected service.
    /// </summary>
    private async Task EvaluateDayLogs(CancellationTokenSource cts)
    {
        if (cts.IsCancellationRequested)
        {
            cts.Cancel();
        }

        // Cleared first, so an empty or unparsable date leaves no notes from the previous date.
        DayLogs.Clear();
        if (string.IsNullOrEmpty(Date))
        {
            return;
        }

        DateTime? dt = null;
        try
        {
            dt = PersianDateTime.Parse(Date).ToDateTime();
        }
        catch
        {
            return;
        }
        // Both bounds are inclusive on the date part; a holiday from the 1st to the 3rd covers the
        // 3rd.
        var holidays = allHolidays.Where(a => a.Holiday.FromDate.Date <= dt.Value.Date && a.Holiday.UntilDate.Date >= dt.Value.Date).ToList();
        if (holidays.Any())
        {
            // One note is added per matching record, so two public-holiday records for the same
            // day give two identical notes.
            foreach (var publicHoliday in holidays.Where(a =>
                             a.Holiday.HolidayType == Models.Enums.Solratix.HolidayTypes.PublicHoliday).ToList())
            {
                DayLogs.Add(
                    new AddTurnDViewModel.DayLogModel("این تاریخ تعطیل رسمی است",
                        AddTurnDViewModel.DayLogTypes.PublicHoliday));
            }

            foreach (var clinicHoliday in holidays.Where(a =>
                         a.Holiday.HolidayType == HolidayTypes.ClinicHoliday).ToList())
            {
                // Clinic closures are logged with the PublicHoliday log type as well.
                DayLogs.Add(
                    new AddTurnDViewModel.DayLogModel("در این تاریخ مجموعه تعطیل است",
                        AddTurnDViewModel.DayLogTypes.PublicHoliday));
            }

            // For each absence record, a note is added if any absence on that day belongs to the
            // selected doctor. With two absence records, one of them this doctor's, the note
            // appears twice.
            foreach (var doctorHoliday in holidays.Where(a =>
                         a.Holiday.HolidayType == HolidayTypes.DoctorAbsence).ToList())
            {
                if (Doctor != null)
                {
                    if (holidays.Any(a =>
                            a.Holiday.HolidayType == HolidayTypes.DoctorAbsence &&
                            a.Holiday.DoctorId == Doctor.Doctor.Id))
                    {
                        DayLogs.Add(
                            new AddTurnDViewModel.DayLogModel("دکتر در این روز حضور ندارد",
                                AddTurnDViewModel.DayLogTypes.PublicHoliday));
                    }
                }

            }
        }

        // Fetches every surgery on the date; the notes below are added only when at least one
        // exists.
        var surgeries = await repo.GetSurgeries(dt.Value);
        if (surgeries.Any())
        {
            DayLogs.Add(new AddTurnDViewModel.DayLogModel(
                $"در این روز {surgeries.Count} نوبت جراحی داده شده است",
                AddTurnDViewModel.DayLogTypes.TotalDayTurns));
            if (Doctor != null)
            {
                // Counts this doctor's surgeries whose first service is in the Surgery category;
                // the null-conditional chain makes a surgery with no service, section or category
                // not count.
                var doctorTurns =
                    surgeries.Where(a =>
                        a.DoctorId == Doctor.Doctor.Id && a.SurgeryServices.FirstOrDefault()?.Service?.Section
                            ?.Category == AkCategories.Surgery).Count();
                DayLogs.Add(new AddTurnDViewModel.DayLogModel(
                    $"پزشک {Doctor.Doctor.Name} در این روز {doctorTurns} نوبت جراحی دارد",
                    AddTurnDViewModel.DayLogTypes.DoctorTurns));
            }

            if (Service != null)
            {
                // Counts service entries across all that day's surgeries, so a surgery holding the
                // service twice adds two.
                DayLogs.Add(new AddTurnDViewModel.DayLogModel(
                    $"در این روز {(surgeries.SelectMany(a => a.SurgeryServices)).Count(x => x.ServiceId == Service.Id)} نوبت برای {Service.Name} داده شده است",
                    AddTurnDViewModel.DayLogTypes.ServcieTurns));
            }
        }
    }
    public string Title { get; } = "ثبت جراحی جدید";
    public event Action<IDialogResult>? RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// async void, so the loading awaits run after Prism has already shown the dialog.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        isLoaded = false;
        if (!PermissionChecker.HasPermission(typeof(AddSurgeryDView)))
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            // BeginInvoke queues the close on the dispatcher so it runs after this method returns
            // rather than while the dialog is still opening.
            await Application.Current.Dispatcher.BeginInvoke(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.No));
            });
            return;
        }
        // Expects an int parameter named "turnId".
        var id = parameters.GetValue<int>("turnId");
        turn = await repo.GetTurn(id);
        TurnDate = turn.Date;
        SetPatientValues(turn.Turn.Patient);
        Clinics.AddRange(await repo.GetClinics());
        allServices.AddRange(await repo.GetServices());
        allDoctors.AddRange(await repo.GetFullDoctors());
        allHolidays.AddRange(await repo.GetHolidays());
        // Before a doctor is chosen, the list shows every surgery-category service.
        Services.AddRange(allServices.Where(a => a.Section.Category == AkCategories.Surgery));
        // isLoaded is set before Doctor is assigned, so that assignment runs the handler: it
        // filters services and evaluates the day notes. The earlier sets of TurnDate and the
        // patient fields are ignored by the handler.
        isLoaded = true;
        Doctors.AddRange(allDoctors);
        // When the turn's doctor is not in the list, Doctor stays null, SetProperty raises no
        // change, and Services remains unfiltered.
        Doctor = Doctors.FirstOrDefault(a => a.Doctor.Id == turn.Turn.DoctorId);



    }

    private void SetPatientValues(AkPatients patient)
    {
        PatientName = patient.Name;
        PatientLastName = patient.LastName;
        PatientNationalCode = patient.NationalCode;
        // A mobile that does not parse as a long is shown as 0.
        PatientMobile = long.TryParse(patient.Mobile, out var mobile) ? mobile : 0;
    }
}
