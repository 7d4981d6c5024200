using System.Collections.ObjectModel;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Solratix.Main.ViewModels;

/// <summary>
/// Records the arrival of the patient of a confirmed turn ("turnId"): the money received is added
/// to the turn, the turn becomes Done and the receiving personnel becomes its counter.
/// </summary>
internal class TurnComingDViewModel : BindableBase, IDialogAware
{
    public record CheckoutModel(string Name, CheckoutTypes CheckoutType);
    public record ReceiveReasonModel(string Name, ReceiveReasons Reason);

    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    private TurnDto turn;
    private string patientName;
    private string patientMobile;
    private string patientNationalCode;
    private string doctorName;
    private string turnDate;
    private decimal totalPrice;
    private CheckoutModel checkoutType;
    private ReceiveReasonModel reason;
    private decimal receiveAmount;
    private string cardNumber;
    private TimeSpan? cardToCardTime = DateTime.Now.TimeOfDay;
    private string payDesc;
    private bool isCardToCard;

    public TurnComingDViewModel(ISolratixRepo repo, IDialogService dialogService)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        CheckoutTypes = Enum.GetValues<CheckoutTypes>().Distinct().Select(a => new CheckoutModel(a.GetDescription(), a)).ToList();
        ReceiveReasons = Enum.GetValues<ReceiveReasons>().Distinct().Select(a => new ReceiveReasonModel(a.GetDescription(), a)).ToList();
        AddReceiveCommand = new DelegateCommand(AddReceive);
        RemoveReceiveCommand = new DelegateCommand<TurnReceiveDto>(RemoveReceive);
        SubmitCommand = new DelegateCommand(Submit);
    }

    public string Title => "پذیرش بیمار";
    public event Action<IDialogResult> RequestClose;

    public List<CheckoutModel> CheckoutTypes { get; }
    public List<ReceiveReasonModel> ReceiveReasons { get; }
    public ObservableCollection<SkinServiceDto> TurnServices { get; } = new();
    public ObservableCollection<TurnReceiveDto> TurnReceives { get; } = new();

    public DelegateCommand AddReceiveCommand { get; }
    public DelegateCommand<TurnReceiveDto> RemoveReceiveCommand { get; }
    public DelegateCommand SubmitCommand { get; }

    public string PatientName { get => patientName; set => SetProperty(ref patientName, value); }
    public string PatientMobile { get => patientMobile; set => SetProperty(ref patientMobile, value); }
    public string PatientNationalCode { get => patientNationalCode; set => SetProperty(ref patientNationalCode, value); }
    public string DoctorName { get => doctorName; set => SetProperty(ref doctorName, value); }
    public string TurnDate { get => turnDate; set => SetProperty(ref turnDate, value); }
    public decimal TotalPrice { get => totalPrice; set => SetProperty(ref totalPrice, value); }
    public decimal TotalReceived => TurnReceives.Sum(a => a.Amount);
    public decimal ReceiveAmount { get => receiveAmount; set => SetProperty(ref receiveAmount, value); }
    public ReceiveReasonModel Reason { get => reason; set => SetProperty(ref reason, value); }
    public string CardNumber { get => cardNumber; set => SetProperty(ref cardNumber, value); }
    public TimeSpan? CardToCardTime { get => cardToCardTime; set => SetProperty(ref cardToCardTime, value); }
    public string PayDesc { get => payDesc; set => SetProperty(ref payDesc, value); }
    public bool IsCardToCard { get => isCardToCard; set => SetProperty(ref isCardToCard, value); }

    public CheckoutModel CheckoutType
    {
        get => checkoutType;
        set
        {
            SetProperty(ref checkoutType, value);
            IsCardToCard = value?.CheckoutType == Velviria.Models.Enums.Solratix.CheckoutTypes.CardToCard;
        }
    }

    private void AddReceive()
    {
        if (CheckoutType == null || Reason == null || ReceiveAmount <= 0)
        {
            dialogService.ShowMessageDialog("هشدار", "نوع پرداخت، علت دریافت و مبلغ را وارد کنید");
            return;
        }
        if (IsCardToCard && (!CardToCardTime.HasValue || string.IsNullOrEmpty(CardNumber)))
        {
            dialogService.ShowMessageDialog("هشدار", "شماره کارت و ساعت واریزی انتخاب نشده است");
            return;
        }
        TurnReceives.Add(new TurnReceiveDto
        {
            Row = TurnReceives.Count + 1,
            Receive = new AkTurnReceives
            {
                TurnId = turn.Turn.Id,
                Amount = ReceiveAmount,
                CheckoutType = CheckoutType.CheckoutType,
                Reason = Reason.Reason,
                Date = DateTime.Now,
                UserId = ConstValues.User.Id,
                CardNumber = IsCardToCard ? CardNumber : null,
                DepositDate = IsCardToCard ? DateTime.Now.Date.Add(CardToCardTime.Value) : null,
                Desc = PayDesc
            }
        });
        RaisePropertyChanged(nameof(TotalReceived));
        ReceiveAmount = 0;
        CheckoutType = null;
        Reason = null;
    }

    private void RemoveReceive(TurnReceiveDto receive)
    {
        // Only the receipts added in this dialog can be taken back here.
        if (receive == null || receive.Receive.Id != 0)
            return;
        TurnReceives.Remove(receive);
        RaisePropertyChanged(nameof(TotalReceived));
    }

    private async void Submit()
    {
        if (turn.Turn.TurnStatus != AkTurnStatuses.Confirmed)
        {
            dialogService.ShowMessageDialog("هشدار", "وضعیت نوبت باید تایید شده باشد");
            return;
        }
        // The counter is the personnel record of the user, as SendCounter checks it.
        var personel = await repo.GetPersonel(ConstValues.User.Id);
        if (personel == null)
        {
            dialogService.ShowMessageDialog("هشدار", "کاربر جاری در لیست پرسنل ثبت نشده است");
            return;
        }
        var now = DateTime.Now;
        turn.Turn.TurnStatus = AkTurnStatuses.Done;
        turn.Turn.CounterId = personel.Id;
        turn.Turn.CounterDate = now;
        turn.Turn.CounterTime = now.TimeOfDay;
        turn.Turn.Receives = TurnReceives.Select(a => a.Receive).ToList();
        await repo.UpdateTurn(turn.Turn);
        RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed() { }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        turn = await repo.GetTurn(parameters.GetValue<int>("turnId"));
        if (turn == null)
        {
            await Application.Current.Dispatcher.BeginInvoke(() => RequestClose?.Invoke(new DialogResult(ButtonResult.No)));
            return;
        }
        PatientName = turn.PatientFullName;
        PatientMobile = turn.Turn.Patient?.Mobile;
        PatientNationalCode = turn.Turn.Patient?.NationalCode;
        DoctorName = turn.Turn.Doctor?.Name;
        TurnDate = turn.Date;
        TotalPrice = turn.TotalPrice;
        TurnServices.AddRange(turn.Services ?? new());
        TurnReceives.AddRange(turn.Receives ?? new());
        RaisePropertyChanged(nameof(TotalReceived));
    }
}
