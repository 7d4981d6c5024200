/*
 * Backs a dialog that shows one stored turn and lets the user edit its date, time, status and
 * note, and manage its service and payment rows. `OnDialogOpened` loads the turn from the
 * repository by the `turnId` parameter, checks the user's permission for the turn's category, and
 * then fills the bound properties and the two grids. The add and remove commands change only the
 * local `TurnServices` and `TurnReceives` collections. `SubmitServices`, `SubmitReceives` and
 * `EditTurn` then copy that state onto `turn.Turn` and save it through `repo.UpdateTurn`. A
 * `PropertyChanged` handler links the section, service and amount pickers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
namespace Velviria.Projects.Solratix.Main.ViewModels;
/// <summary>
/// Prism drives this as a dialog view model: `OnDialogOpened` must finish loading `turn` before any
/// command runs, because each command reads `turn.Turn`.
/// </summary>
internal class TurnProfileDViewModel: BindableBase, IDialogAware
{
    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;

    /// <summary>
    /// Null until `OnDialogOpened` loads it. After each save it holds the entity that
    /// `repo.UpdateTurn` returned.
    /// </summary>
    private TurnDto turn;

    private string patientName;

    public bool HasChangeStatusPermission
    {
        get => hasChangeStatusPermission;
        set => SetProperty(ref hasChangeStatusPermission, value);
    }

    public string PayDesc
    {
        get => payDesc;
        set => SetProperty(ref payDesc, value);
    }

    public bool IsCardToCard
    {
        get => isCardToCard;
        set => SetProperty(ref isCardToCard, value);
    }

    public string CardNumber
    {
        get => cardNumber;
        set => SetProperty(ref cardNumber, value);
    }

    public List<TurnComingDViewModel.CheckoutModel> CheckoutTypes { get; set; }

    public DelegateCommand<object> SetServiceSummariesCommand { get; set; }
    public DelegateCommand<object> SetReceiveSummariesCommand { get; set; }

    public DelegateCommand AddServiceCommand { get; set; }
    public DelegateCommand SubmitServicesCommand { get; set; }
    public DelegateCommand<SkinServiceDto> RemoveServiceCommand { get; set; }

    public DelegateCommand AddReceiveCommand { get; set; }
    public DelegateCommand<TurnReceiveDto> RemoveReceiveCommand { get; set; }
    public DelegateCommand SubmitReceivesCommand { get; set; }

    public DelegateCommand EditTurnCommand { get; set; }

    public TimeSpan? CardToCardTime
    {
        get => cardToCardTime;
        set => SetProperty(ref cardToCardTime, value);
    }

    /// <summary>
    /// Builds one picker entry per `ReceiveReasons` value, labelled with that value's description.
    /// </summary>
    public List<TurnComingDViewModel.ReceiveReasonModel> ReceiveReasons { get; set; } = new List<TurnComingDViewModel.ReceiveReasonModel>(
        new List<ReceiveReasons>((ReceiveReasons[])Enum.GetValues(typeof(ReceiveReasons))).Select(a => new TurnComingDViewModel.ReceiveReasonModel(a.GetDescription(), a)));

    public ObservableCollection<TurnReceiveDto> TurnReceives { get; set; } = new ObservableCollection<TurnReceiveDto>();
    public ObservableCollection<SkinServiceDto> TurnServices { get; set; } = new ObservableCollection<SkinServiceDto>();
    public ObservableCollection<AkServiceSections> Sections { get; set; } = new ObservableCollection<AkServiceSections>();
    public ObservableCollection<AkServices> Services { get; set; } = new ObservableCollection<AkServices>();

    private readonly List<AkServices> allServices = new List<AkServices>();

    /// <summary>
    /// Starts as today's short date string in the current culture. `AddReceive` parses it with
    /// `PersianDateTime.Parse`, and any parse exception makes it reject the row.
    /// </summary>
    private string receiveDate = DateTime.Now.ToShortDateString();

    /// <summary>
    /// Offers only statuses whose underlying number is below 6. A stored status at 6 or above
    /// matches no entry, so `SetInitValues` leaves `TurnStatus` null.
    /// </summary>
    public List<TurnListViewModel.TurnStatusModel> TurnStatuses { get; set; } = new List<AkTurnStatuses>(new List<AkTurnStatuses>((AkTurnStatuses[])Enum.GetValues(typeof(AkTurnStatuses))).Where(a => (int)a < 6)).Select(a => new TurnListViewModel.TurnStatusModel(a.GetDescription(), a)).ToList();

    public TurnListViewModel.TurnStatusModel TurnStatus
    {
        get => turnStatus;
        set => SetProperty(ref turnStatus, value);
    }

    public TimeSpan TurnTime
    {
        get => turnTime;
        set => SetProperty(ref turnTime, value);
    }

    public TurnReceiveDto TurnReceive
    {
        get => turnReceive;
        set => SetProperty(ref turnReceive, value);
    }

    public TurnComingDViewModel.ReceiveReasonModel Reason
    {
        get => reason;
        set => SetProperty(ref reason, value);
    }

    public TurnComingDViewModel.CheckoutModel CheckoutType
    {
        get => checkoutType;
        set
        {
            SetProperty(ref checkoutType, value);
            // Keeps `IsCardToCard` in step with the chosen payment type. Setting this to null, as
            // `AddReceive` does after adding a row, also clears the flag.
            IsCardToCard = value != null && value.CheckoutType == Velviria.Models.Enums.Solratix.CheckoutTypes.CardToCard;
        }
    }

    private TimeSpan turnTime = TimeSpan.Zero;
    /// <summary>
    /// Defaults to the time of day when the view model was created. In a new row it becomes the
    /// time part of `DepositDate`.
    /// </summary>
    private TimeSpan? cardToCardTime = DateTime.Now.TimeOfDay;

    public string ReceiveDate
    {
        get => receiveDate;
        set => SetProperty(ref receiveDate, value);
    }

    public decimal ReceiveAmount
    {
        get => receiveAmount;
        set => SetProperty(ref receiveAmount, value);
    }

    public SkinServiceDto TurnService
    {
        get => turnService;
        set => SetProperty(ref turnService, value);
    }

    public AkServices Service
    {
        get => service;
        set => SetProperty(ref service, value);
    }

    public AkServiceSections Section
    {
        get => section;
        set => SetProperty(ref section, value);
    }


    public bool IsSkinTurn
    {
        get => isSkinTurn;
        set => SetProperty(ref isSkinTurn, value);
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

    public string PatientMobile
    {
        get => patientMobile;
        set => SetProperty(ref patientMobile, value);
    }

    public string PatientTell
    {
        get => patientTell;
        set => SetProperty(ref patientTell, value);
    }

    public string DoctorName
    {
        get => doctorName;
        set => SetProperty(ref doctorName, value);
    }

    public string TurnDate
    {
        get => turnDate;
        set => SetProperty(ref turnDate, value);
    }

    public string TurnDesc
    {
        get => turnDesc;
        set => SetProperty(ref turnDesc, value);
    }

    public string TurnType
    {
        get => turnType;
        set => SetProperty(ref turnType, value);
    }
    public decimal Amount
    {
        get => amount;
        set => SetProperty(ref amount, value);
    }

    private bool isSkinTurn;
    private AkServiceSections section;
    private AkServices service;
    private decimal amount;
    private string patientLastName;
    private string patientNationalCode;
    private string patientMobile;
    private string patientTell;
    private string doctorName;
    private string turnDate;
    private string turnDesc;
    private string turnType;
    private decimal receiveAmount;
    private SkinServiceDto turnService;
    private TurnComingDViewModel.ReceiveReasonModel reason;
    private TurnComingDViewModel.CheckoutModel checkoutType;
    private TurnReceiveDto turnReceive;
    private TurnListViewModel.TurnStatusModel turnStatus;
    private string cardNumber;
    private string payDesc;
    private bool isCardToCard;
    private bool hasChangeStatusPermission;

    /// <summary>
    /// Wires each command to its private handler and lists every `CheckoutTypes` value with its
    /// description. It also subscribes to its own `PropertyChanged` so that the section and service
    /// pickers drive each other.
    /// </summary>
    public TurnProfileDViewModel(ISolratixRepo solratixRepo, IDialogService dialogService)
    {
        AddServiceCommand = new DelegateCommand(AddService);
        SetServiceSummariesCommand = new DelegateCommand<object>(SetServiceSummaries);
        SetReceiveSummariesCommand = new DelegateCommand<object>(SetReceiveSummaries);
        SubmitServicesCommand = new DelegateCommand(SubmitServices);
        RemoveServiceCommand = new DelegateCommand<SkinServiceDto>(RemoveService);
        AddReceiveCommand = new DelegateCommand(AddReceive);
        RemoveReceiveCommand = new DelegateCommand<TurnReceiveDto>(RemoveReceive);
        SubmitReceivesCommand = new DelegateCommand(SubmitReceives);
        EditTurnCommand = new DelegateCommand(EditTurn);

        CheckoutTypes = new List<CheckoutTypes>((CheckoutTypes[])Enum.GetValues(typeof(CheckoutTypes))).Select(a => new TurnComingDViewModel.CheckoutModel(a.GetDescription(), a)).ToList();

        PropertyChanged += TurnProfileDViewModel_PropertyChanged;
        repo = solratixRepo;
        this.dialogService = dialogService;
    }

    /// <summary>
    /// Saves the header fields only. Service and receive rows go through their own submit commands.
    /// </summary>
    private async void EditTurn()
    {
        DateTime turnDate;

        try
        {
            // Any parse exception ends the method with an error dialog, so nothing on the turn has
            // been changed yet.
            turnDate = PersianDateTime.Parse(TurnDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد", MessageTypes.Error);
            return;
        }

        if (TurnStatus == null)
        {
            dialogService.ShowMessageDialog("هشدار", "وضعیت نوبت انتخاب نشده است", MessageTypes.Error);
            return;
        }

        // The date, time and status are written onto the loaded entity only after both checks
        // pass.
        turn.Turn.Date = turnDate;
        turn.Turn.Time = TurnTime;
        turn.Turn.TurnStatus = TurnStatus.Status;
        var descs = new List<AkTurnDescs>();
        if (!string.IsNullOrEmpty(TurnDesc))
        {
            descs.Add(new AkTurnDescs
            {
                Desc = TurnDesc,
                Date = DateTime.Now,
                UserId = ConstValues.User.Id
            });
        }

        // Descs holds at most the newly typed note. An empty box sends an empty list; an unchanged
        // box keeps the stored notes.
        if (TurnDesc != turn.AllDescs)
            turn.Turn.Descs = descs;
        // The returned entity replaces `turn.Turn`, and later saves build on it. The note box is
        // then reloaded from `turn.AllDescs`.
        turn.Turn = await repo.UpdateTurn(turn.Turn);
        TurnDesc = turn.AllDescs;
    }

    /// <summary>
    /// Needs the receive permission. The local collection is sent as is, so rows removed with
    /// `RemoveReceive` disappear from the turn only once this runs.
    /// </summary>
    private async void SubmitReceives()
    {
        if (!PermissionChecker.HasPermission(AkPermissions.AkTReceivePermission))
        {
            dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید", MessageTypes.Error);
            return;
        }
        // Replaces the whole `Receives` list with the grid's rows, in the grid's order.
        turn.Turn.Receives = TurnReceives.Select(a => a.Receive).ToList();
        turn.Turn = await repo.UpdateTurn(turn.Turn);
    }

    /// <summary>
    /// Only super admins may remove a row. A null argument returns before any dialog is shown.
    /// </summary>
    private void RemoveReceive(TurnReceiveDto receive)
    {
        if (receive == null)
        {
            return;
        }

        if (!ConstValues.User.IsSuperAdmin)
        {
            dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید", MessageTypes.Error);
            return;
        }

        // The row is removed inside the dialog callback, and only when the answer is Yes. Any
        // other result leaves the collection untouched.
        dialogService.ShowMessageDialog("هشدار", "آیا از حذف این ردیف دریافت اطمینان دارید؟", MessageTypes.Question, r =>
        {
            if (r.Result != ButtonResult.Yes)
            {
                return;
            }
            TurnReceives.Remove(receive);
        });
    }

    /// <summary>
    /// The checks run in this order: permission, payment type, duplicate type, reason, card-to-card
    /// details, then date. The first failure shows its message and stops.
    /// </summary>
    private void AddReceive()
    {
        if (!PermissionChecker.HasPermission(AkPermissions.AkTReceivePermission))
        {
            dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید", MessageTypes.Error);
            return;
        }

        if (CheckoutType == null)
        {
            dialogService.ShowMessageDialog("هشدار", "نوع پرداخت انتخاب نشده است", MessageTypes.Error);
            return;
        }

        // Allows at most one row per payment type. To change an amount, the user removes the old
        // row and adds a new one.
        if (TurnReceives.Any(a => a.Receive.CheckoutType == CheckoutType.CheckoutType))
        {
            dialogService.ShowMessageDialog("هشدار", "این نوع دریافت قبلا افزوده شده است. در صورت نیاز، ابتدا دریافت قبلی را حذف نموده و مجددا تلاش کنید ", MessageTypes.Error);
            return;
        }

        if (Reason == null)
        {
            dialogService.ShowMessageDialog("هشدار", "علت دریافت مشخص نشده است", MessageTypes.Error);
            return;
        }

        // A card-to-card payment needs both a deposit time and a non-empty card number. Other
        // payment types skip this check.
        if ((CheckoutType.CheckoutType == Velviria.Models.Enums.Solratix.CheckoutTypes.CardToCard) && (!CardToCardTime.HasValue || string.IsNullOrEmpty(CardNumber)))
        {
            dialogService.ShowMessageDialog("هشدار", "شماره کارت و ساعت واریزی انتخاب نشده است", MessageTypes.Error);
            return;

        }

        // Declared nullable, but after the try block it always holds a value, which `.Value` below
        // relies on.
        DateTime? receiveDate = null;
        try
        {
            receiveDate = PersianDateTime.Parse(ReceiveDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "تاریخ دریافت انتخاب نشده یا معتبر نیست", MessageTypes.Error);
            return;
        }

        // `Row` is computed from the count before the add, so the first row added to an empty grid
        // gets 1.
        TurnReceives.Add(new TurnReceiveDto
        {
            Receive = new AkTurnReceives
            {
                Amount = ReceiveAmount,
                CheckoutType = CheckoutType.CheckoutType,
                TurnId = turn.Turn.Id,
                Date = receiveDate.Value.AddTicks(DateTime.Now.TimeOfDay.Ticks),
                UserId = ConstValues.User.Id,
                Reason = Reason.Reason,
                User = ConstValues.User,
                CardNumber = CardNumber,
                DepositDate = DateTime.Now.Date.AddTicks(CardToCardTime.GetValueOrDefault().Ticks),
                Desc = PayDesc
            },
            Row = TurnReceives.Count + 1
        });
        // Resets the amount, payment type and reason for the next row. The card number, deposit
        // time, description and date are kept.
        ReceiveAmount = 0;
        CheckoutType = null;
        Reason = null;

    }

    /// <summary>
    /// Asks for confirmation and removes the row only on Yes. This change stays local until
    /// `SubmitServices` saves it.
    /// </summary>
    private void RemoveService(SkinServiceDto service)
    {
        if (service == null)
        {
            return;
        }

        dialogService.ShowMessageDialog("هشدار", "آیا از حذف این خدمت از این نوبت اطمینان دارید؟", MessageTypes.Question, r =>
        {
            if (r.Result != ButtonResult.Yes)
            {
                return;
            }

            TurnServices.Remove(service);
        });

    }

    /// <summary>
    /// Replaces the turn's whole `Services` list with the grid's rows and stores the entity that
    /// `UpdateTurn` returns.
    /// </summary>
    private async void SubmitServices()
    {
        turn.Turn.Services = TurnServices.Select(a => a.Service).ToList();
        turn.Turn = await repo.UpdateTurn(turn.Turn);

    }

    /// <summary>
    /// Handles the receive grid's unbound summary row. The argument must be a Syncfusion
    /// `GridUnBoundRowEventsArgs`; any other non-null type makes the cast throw.
    /// </summary>
    private void SetReceiveSummaries(object obj)
    {
        if (obj == null)
        {
            return;
        }

        var arg = (Syncfusion.UI.Xaml.Grid.GridUnBoundRowEventsArgs)obj;

        if (arg.Column.MappingName == "Amount")
        {
            // `n0` formats with group separators and no decimals, so 1500000 shows as 1,500,000
            // where the culture uses commas. `Handled` marks the value as supplied here.
            arg.Value = string.Format("{0:n0}", TurnReceives.Sum(x => x.Amount));
            arg.Handled = true;
        }
    }

    /// <summary>
    /// Does the same for the service grid, summing the `Service.Price` column.
    /// </summary>
    private void SetServiceSummaries(object obj)
    {
        if (obj == null)
        {
            return;
        }

        var arg = (Syncfusion.UI.Xaml.Grid.GridUnBoundRowEventsArgs)obj;
        if (arg.Column.MappingName == "Service.Price")
        {
            arg.Value = string.Format("{0:n0}", TurnServices.Sum(x => x.Service.Price));
            arg.Handled = true;
        }
    }

    /// <summary>
    /// Reacts to this view model's own property changes by name, so renaming `Section` or `Service`
    /// would silently break this link.
    /// </summary>
    private void TurnProfileDViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Section")
        {
            Services.Clear();
            // Setting `Service` to null raises this handler again with "Service", which resets
            // `Amount` to 0.
            Service = null;
            if (Section != null)
            {
                Services.AddRange(Section.Services);
            }
        }
        else if (e.PropertyName == "Service")
        {

            // Prefills the editable amount with the service's base price, or 0 when the service is
            // cleared.
            Amount = Service?.BasePrice ?? 0;
        }
    }

    private void AddService()
    {
        // Blocks changes to services once the turn is done, approved or canceled. This status is
        // the one last loaded or saved, not the value currently in the status picker.
        if (turn.Turn.TurnStatus == AkTurnStatuses.Done || turn.Turn.TurnStatus == AkTurnStatuses.Approved || turn.Turn.TurnStatus == AkTurnStatuses.Canceled)
        {
            dialogService.ShowMessageDialog("هشدار",
                    "فقط خدمت های نوبت های رزرو شده یا تایید شده می توانند تغییر کنند ",
                    MessageTypes.Error);
            return;
        }

        if ((Section == null) || (Service == null))
        {
            dialogService.ShowMessageDialog("هشدار",
                "لطفا بخش و خدمت را انتخاب کنید",
                MessageTypes.Error);
            return;
        }

        // Two rows are duplicates when they have the same `ServiceId`; a service can appear only
        // once.
        if (TurnServices.Any(a => a.Service.ServiceId == Service.Id))
        {
            dialogService.ShowMessageDialog("هشدار",
                "این خدمت از قبل در لیست خدمت های نوبت موجود است",
                MessageTypes.Error);
            return;
        }

        // The row's price comes from `Amount`, which the user may have edited away from the base
        // price. `Row` is the count before the add, plus one.
        TurnServices.Add(new SkinServiceDto(TurnServices.Count + 1,
            new AkTurnServices
            {
                Price = Amount,
                ServiceId = Service.Id,
                Service = Service,
                Status = SurgeryServiceStatus.New,
                TurnId = turn.Turn.Id
            }));
        // Clearing `Section` last also empties the `Services` list through the `PropertyChanged`
        // handler.
        Amount = 0;
        Service = null;
        Section = null;

    }

    public string Title => "پروفایل نوبت";

    /// <summary>
    /// In this code it is raised only when a permission check in `OnDialogOpened` fails.
    /// </summary>
    public event Action<IDialogResult> RequestClose;

    /// <summary>
    /// The dialog can always be closed, even with unsaved local rows.
    /// </summary>
    public bool CanCloseDialog()
    {
        return true;

    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// This is `async void`, so exceptions from the repository calls are not returned to the
    /// caller; they surface on the UI synchronization context.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        // Expects an `int` parameter named `turnId`.
        turn = await repo.GetTurn(parameters.GetValue<int>("turnId"));
        AkCategories category;
        if (turn.Turn.TurnType == AkTurnTypes.Coming)
        {
            category = AkCategories.SkinComing;
        }
        else if (turn.Turn.TurnType == AkTurnTypes.FollowUp)
        {
            category = AkCategories.SkinFollowup;
        }
        else if (turn.Turn.TurnType == AkTurnTypes.Skin)
        {
            category = AkCategories.Skin;
        }
        else
        {
            // Any turn type other than coming, follow-up or skin is treated as laser skin.
            category = AkCategories.LaserSkin;
        }

        if (category == AkCategories.SkinComing)
        {
            if (!PermissionChecker.HasPermission(AkPermissions.AkSkinTurnPermission))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید", MessageTypes.Error);
                // The close is posted through the dispatcher, and the method returns before any
                // fields are filled in.
                await Application.Current.Dispatcher.BeginInvoke(() => RequestClose?.Invoke(new DialogResult(ButtonResult.No)));
                return;
            }

            HasChangeStatusPermission = PermissionChecker.HasPermission(AkPermissions.AkSkinTurnChangeStatusPermission);
        }
        else if (category == AkCategories.SkinFollowup)
        {
            if (!PermissionChecker.HasPermission(AkPermissions.AkSkinFollowupPermission))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید", MessageTypes.Error);
                await Application.Current.Dispatcher.BeginInvoke(() => RequestClose?.Invoke(new DialogResult(ButtonResult.No)));
                return;
            }

            HasChangeStatusPermission = PermissionChecker.HasPermission(AkPermissions.AkSkinFollowupChangeStatusPermission);
        }
        else if (category == AkCategories.Skin)
        {
            if (!PermissionChecker.HasPermission(AkPermissions.AkSkinPermission))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید", MessageTypes.Error);
                await Application.Current.Dispatcher.BeginInvoke(() => RequestClose?.Invoke(new DialogResult(ButtonResult.No)));
                return;
            }

            HasChangeStatusPermission = PermissionChecker.HasPermission(AkPermissions.AkSkinChangeStatusPermission);
        }
        else if (category == AkCategories.LaserSkin)
        {
            // The laser-skin branch never sets `HasChangeStatusPermission`, so it keeps its
            // default of false.
            if (!PermissionChecker.HasPermission(AkPermissions.AkLaserPermission))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید", MessageTypes.Error);
                await Application.Current.Dispatcher.BeginInvoke(() => RequestClose?.Invoke(new DialogResult(ButtonResult.No)));
                return;
            }
        }

        // `Sections` is filtered to the skin category for every turn type.
        IsSkinTurn = turn.Turn.TurnType == AkTurnTypes.Skin;
        allServices.AddRange(await repo.GetServices());
        Sections.AddRange((await repo.GetSections()).Where(a => a.Category == AkCategories.Skin));

        // Fills the header fields first, then replaces the grid rows with the loaded turn's
        // receives and services.
        SetInitValues(turn);

        TurnReceives.Clear();
        TurnReceives.AddRange(turn.Receives);
        TurnReceives.Refresh();

        TurnServices.Clear();
        TurnServices.AddRange(turn.Services);
        TurnServices.Refresh();
    }

    /// <summary>
    /// Copies the loaded turn into the bound properties. `Patient` and `Doctor` are dereferenced
    /// directly.
    /// </summary>
    private void SetInitValues(TurnDto turn)
    {
        PatientName = turn.Turn.Patient.Name;
        PatientLastName = turn.Turn.Patient.LastName;
        PatientNationalCode = turn.Turn.Patient.NationalCode;
        PatientMobile = turn.Turn.Patient.Mobile;
        PatientTell = turn.Turn.Patient.Phone;
        DoctorName = turn.Turn.Doctor.Name;
        // This is null when the stored status is missing from `TurnStatuses`, and then `EditTurn`
        // refuses to save until the user picks a status.
        TurnStatus = TurnStatuses.FirstOrDefault(a => a.Status == turn.Turn.TurnStatus);
        TurnDate = turn.Date;
        TurnDesc = turn.AllDescs;
        TurnType = turn.Turn.TurnType.GetDescription();
        // A turn with no stored time shows 00:00.
        TurnTime = turn.Turn.Time ?? TimeSpan.Zero;
    }
}
