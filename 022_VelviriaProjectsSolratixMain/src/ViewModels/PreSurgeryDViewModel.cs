/*
 * Drives a dialog that records, or edits, a pre-surgery payment of one task type for one surgery.
 * OnDialogOpened checks permission, reads the "type" and "surgeryId" parameters, loads the full
 * surgery and, if a task of that type already exists, switches to edit mode and fills the form
 * from it. Submit then validates the form, parses the date as a Persian date, updates the existing
 * task or inserts a new one, and closes the dialog with Yes. The fields type, surgery, preTask and
 * isEdit are set in OnDialogOpened and read by Submit, so Submit relies on the dialog having been
 * opened first.
 */
using Velviria.Models.Enums.Entities;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ConstValues = Velviria.Libs.Data.ConstValues;
using DialogResult = Prism.Services.Dialogs.DialogResult;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class PreSurgeryDViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// Set from the "type" dialog parameter; used to find an existing task and as the TaskType of a
    /// new one.
    /// </summary>
    private PreSurgeryTaskTypes type;
    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    private AkPatients patient;
    private SurgeryDto surgery;
    private string subject;
    public bool IsDone
    {
        get => isDone;
        set => SetProperty(ref isDone, value);
    }

    public TimeSpan? CardToCardTime
    {
        get => cardToCardTime;
        set => SetProperty(ref cardToCardTime, value);
    }


    /// <summary>
    /// Holds one entry per SurgeryReceiveTypes value, paired with its description; edit mode picks
    /// the entry whose enum value matches the stored task.
    /// </summary>
    public List<SurgeryReceiveTypeModel> ReceiveTypes { get; set; } = Enum
        .GetValues(typeof(SurgeryReceiveTypes))
        .Cast<SurgeryReceiveTypes>()
        .ToList()
        .Select(a => new SurgeryReceiveTypeModel(a.GetDescription(), a)).ToList();

    public string CardNumber
    {
        get => cardNumber;
        set => SetProperty(ref cardNumber, value);
    }

    public bool IsCardToCard
    {
        get => isCardToCard;
        set => SetProperty(ref isCardToCard, value);
    }

    public SurgeryReceiveTypeModel ReceiveType
    {
        get => receiveType;
        set => SetProperty(ref receiveType, value);
    }

    public string Subject
    {
        get => subject;
        set => SetProperty(ref subject, value);
    }


    public TurnComingDViewModel.CheckoutModel CheckoutType
    {
        get => checkoutType;
        set
        {
            SetProperty(ref checkoutType, value);
            // Keeps IsCardToCard in step with the chosen gateway; a null value gives false because
            // null?.CheckoutType never equals CardTransfer.
            IsCardToCard = value?.CheckoutType == Velviria.Models.Enums.Solratix.CheckoutTypes.CardTransfer;
        }
    }

    public string Date
    {
        get => date;
        set => SetProperty(ref date, value);
    }

    public decimal Amount
    {
        get => amount;
        set => SetProperty(ref amount, value);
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

    public List<TurnComingDViewModel.CheckoutModel> CheckoutTypes { get; set; }

    public DelegateCommand SubmitCommand { get; set; }
    private decimal amount;
    private TurnComingDViewModel.CheckoutModel checkoutType;
    private string patientName;
    private string patientLastName;
    private string patientNationalCode;
    private string patientMobile;
    private SurgeryReceiveTypeModel receiveType;
    /// <summary>
    /// Becomes true only in OnDialogOpened and is never reset, so each opening needs a fresh
    /// instance.
    /// </summary>
    private bool isEdit;
    private PreSurgeryTaskDto preTask;
    private bool isCardToCard;
    private string cardNumber;
    private bool isDone;
    private string date = DateTime.Now.ToShortDateString();

    private List<CheckoutTypes> enumList =
        new(((CheckoutTypes[])Enum.GetValues(typeof(CheckoutTypes))));

    /// <summary>
    /// Defaults to the current time of day and is saved as DepositDate in both branches of Submit,
    /// whether or not the gateway is a card transfer.
    /// </summary>
    private TimeSpan? cardToCardTime = DateTime.Now.TimeOfDay;

    public PreSurgeryDViewModel(ISolratixRepo repo, IDialogService dialogService)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        SubmitCommand = new DelegateCommand(Submit);
        // Builds one checkout option per CheckoutTypes value, labelled with its description.
        CheckoutTypes = enumList.Select(a => new TurnComingDViewModel.CheckoutModel(a.GetDescription(), a)).ToList();
    }

    /// <summary>
    /// The checks run in order; the first one that fails shows a warning and returns, leaving the
    /// dialog open and nothing saved.
    /// </summary>
    private async void Submit()
    {
    
        // Only an amount of exactly zero is rejected here.
        if (Amount == decimal.Zero)
        {
            dialogService.ShowMessageDialog("هشدار", "مقدار دریافت شده معتبر نیست");
            return;
        }

        if (ReceiveType == null)
        {
            dialogService.ShowMessageDialog("هشدار", "نوع دریافت انتخاب نشده است");
            return;
        }


        if (CheckoutType == null)
        {
            dialogService.ShowMessageDialog("هشدار", "درگاه پرداخت مشخص نشده است");
            return;
        }


        // This local shadows the date field; any exception from parsing is treated as a bad date
        // format.
        DateTime date;
        try
        {
            date = PersianDateTime.Parse(Date).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
            return;
        }

        if (isEdit)
        {
            // Edit mode writes the form values onto the loaded entity, then keeps the object
            // returned by UpdatePreSurgeryTask in its place.
            preTask.PreSurgeryTask.CheckoutType = CheckoutType.CheckoutType;
            preTask.PreSurgeryTask.PaymentDate = date;
            preTask.PreSurgeryTask.Price = Amount;
            preTask.PreSurgeryTask.ReceiveType = ReceiveType.ReceiveType;
            preTask.PreSurgeryTask.DepositDate = CardToCardTime;
            preTask.PreSurgeryTask.CardNumber = CardNumber;
            preTask.PreSurgeryTask.Status =
                IsDone ? PreSurgeryTaskStatuses.Done : PreSurgeryTaskStatuses.UnDone;
            preTask.PreSurgeryTask = await repo.UpdatePreSurgeryTask(preTask.PreSurgeryTask);
        }
        else
        {
            // A new task takes its counter from the current user in ConstValues and links to the
            // surgery loaded when the dialog opened.
            var task = new AkPreSurgeryTasks
            {
                CheckoutType = CheckoutType.CheckoutType,
                CounterId = ConstValues.User.Id,
                PaymentDate = date,
                Price = Amount,
                Status = IsDone ? PreSurgeryTaskStatuses.Done : PreSurgeryTaskStatuses.UnDone,
                SurgeryId = surgery.Surgery.Id,
                TaskType = type,
                Counter = ConstValues.User,
                ReceiveType = ReceiveType.ReceiveType,
                DepositDate = CardToCardTime,
                CardNumber = CardNumber
            };


            await repo.InsertPreSurgeryTask(task);
        }


        // Closing with Yes tells the caller that a task was saved.
        RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
    }

    public string Title => Subject;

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
        if (!PermissionChecker.HasPermission(typeof(PreSurgeryDView)))
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            // The close is queued on the dispatcher with BeginInvoke, not raised directly inside
            // this call.
            await Application.Current.Dispatcher.BeginInvoke(() => RequestClose?.Invoke(new DialogResult(ButtonResult.No)));
            return;
        }

        type = parameters.GetValue<PreSurgeryTaskTypes>("type");
        Subject = type == PreSurgeryTaskTypes.Photography ? "دریافت هزینه عکاسی پیش از جراحی" : "دریافت هزینه آزمایشگاه پیش از جراحی";
        surgery = await repo.GetFullSurgery(parameters.GetValue<int>("surgeryId"));
        // When several tasks of this type exist, only the first one is edited.
        if (surgery.PreSurgeryTasks.Any(a => a.PreSurgeryTask.TaskType == type))
        {
            preTask = surgery.PreSurgeryTasks.First(a => a.PreSurgeryTask.TaskType == type);
            isEdit = true;
        }

        patient = surgery.Surgery.Patient;

        if (isEdit)
        {
            // FirstOrDefault yields null if the stored value has no matching option; Submit then
            // warns that no gateway is set.
            CheckoutType = CheckoutTypes.FirstOrDefault(a => a.CheckoutType == preTask.PreSurgeryTask.CheckoutType);
            // Takes the date string already formatted on the DTO rather than formatting
            // PaymentDate here.
            Date = preTask.Date;
            Amount = preTask.PreSurgeryTask.Price;
            ReceiveType = ReceiveTypes.FirstOrDefault(a => a.ReceiveType == preTask.PreSurgeryTask.ReceiveType);
            IsDone = preTask.PreSurgeryTask.Status == PreSurgeryTaskStatuses.Done;
            CardNumber = preTask.PreSurgeryTask.CardNumber;
            // Restores the stored deposit time only for card transfers; any other gateway shows
            // the current time.
            CardToCardTime = preTask.PreSurgeryTask.CheckoutType == Velviria.Models.Enums.Solratix.CheckoutTypes.CardTransfer
                ? preTask.PreSurgeryTask.DepositDate
                : DateTime.Now.TimeOfDay;
        }

        // Patient details are copied for display in both new and edit mode.
        SetPatientValues(patient);
    }

    private void SetPatientValues(AkPatients patient)
    {
        PatientName = patient.Name;
        PatientLastName = patient.LastName;
        PatientNationalCode = patient.NationalCode;
        PatientMobile = patient.Mobile;
    }
}
