/*
 * Runs a Prism dialog that loads one turn by its "turnId", shows the patient and the turn's
 * services, and lets the user build a list of surgery receipts before saving them back onto the
 * turn. OnDialogOpened fills SurgeryServices first and then Receives. Each change to Receives
 * re-spreads the net paid total over the services' Paid values. EditReceive loads a row into the
 * shared form fields and AddReceive writes the form back, either replacing that row or appending a
 * new one. Submit converts the receipts to turn receives, marks the turn Paid when the net covers
 * the service prices, saves through the repository and closes the dialog.
 */
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Base;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Controls;
using static Velviria.Projects.Solratix.Main.ViewModels.TurnComingDViewModel;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class SkinReceiveDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Used to load the turn in OnDialogOpened and to save it in Submit.
        /// </summary>
        private readonly ISolratixRepo repo;
        /// <summary>
        /// Shows the validation warnings and the delete confirmation.
        /// </summary>
        private readonly IDialogService dialogService;

        private string patientName;

        private string patientLastName;

        private string patientNationalCode;

        private string patientMobile;

        /// <summary>
        /// Selection in the receipt form; AddReceive refuses to add while it is null.
        /// </summary>
        private SurgeryReceiveTypeModel receiveType;

        private decimal receiveAmount;

        private bool isBusy;

        /// <summary>
        /// Set to false while OnDialogOpened loads and to true once loading finishes.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Set by OnDialogOpened; Submit writes into turn.Turn, so it depends on loading having
        /// completed first.
        /// </summary>
        private TurnDto turn;

        private AkPatients patient;

        private CheckoutModel checkoutType;

        private string cardNumber;

        /// <summary>
        /// Row of the receipt being edited; only meaningful while isEditReceive is true.
        /// </summary>
        private int editedRow;

        /// <summary>
        /// Switches AddReceive from appending to replacing the row numbered editedRow. It is
        /// cleared after that replace, or by RemoveReceive when the edited row is deleted.
        /// </summary>
        private bool isEditReceive;

        /// <summary>
        /// Every CheckoutTypes value; the constructor turns these into the CheckoutTypes choice
        /// list.
        /// </summary>
        private readonly List<CheckoutTypes> enumList = Enum.GetValues(typeof(CheckoutTypes)).Cast<CheckoutTypes>().ToList();

        public string CardNumber
        {
            get => cardNumber;
            set => SetProperty(ref cardNumber, value);
        }

        public string DepositTime
        {
            get => depositTime;
            set => SetProperty(ref depositTime, value);
        }

        /// <summary>
        /// Kept in step with CheckoutType by OnPropertyChanged; AddReceive reads it to decide
        /// whether to parse DepositTime and keep CardNumber.
        /// </summary>
        public bool IsCardToCard
        {
            get => isCardToCard;
            set => SetProperty(ref isCardToCard, value);
        }

        public SurgeryReceiveDto Receive
        {
            get => receive;
            set => SetProperty(ref receive, value);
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

        /// <summary>
        /// One model per SurgeryReceiveTypes value with its description; EditReceive matches an
        /// entry by the enum value.
        /// </summary>
        public List<SurgeryReceiveTypeModel> ReceiveTypes { get; set; } = Enum.GetValues(typeof(SurgeryReceiveTypes))
                    .Cast<SurgeryReceiveTypes>().ToList().Select(a => new SurgeryReceiveTypeModel(a.GetDescription(), a))
                    .ToList();

        public SurgeryReceiveTypeModel ReceiveType
        {
            get => receiveType;
            set => SetProperty(ref receiveType, value);
        }

        public CheckoutModel CheckoutType
        {
            get => checkoutType;
            set => SetProperty(ref checkoutType, value);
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

        public List<CheckoutModel> CheckoutTypes { get; set; }

        public ObservableCollection<SurgeryReceiveDto> Receives { get; set; } = new();

        /// <summary>
        /// The Paid values of these rows are rewritten by Receives_CollectionChanged.
        /// </summary>
        public ObservableCollection<SurgeryServiceDto> SurgeryServices { get; set; } = new();

        public DelegateCommand AddReceiveCommand { get; set; }

        public DelegateCommand<object> SetReceivesSummariesCommand { get; set; }

        public DelegateCommand<object> SetServicesSummariesCommand { get; set; }

        public DelegateCommand SubmitCommand { get; set; }

        public DelegateCommand<SurgeryReceiveDto> RemoveReceiveCommand { get; set; }

        public DelegateCommand<SurgeryReceiveDto> EditReceiveCommand { get; set; }

        /// <summary>
        /// Defaults for the form; AddReceive parses ReceiveDate with PersianDateTime.Parse and
        /// DepositTime with TimeSpan.TryParse.
        /// </summary>
        private string receiveDate = DateTime.Now.ToShortDateString();
        private bool isCardToCard;
        private SurgeryReceiveDto receive;
        private string depositTime = "08:00";

        public SkinReceiveDViewModel(ISolratixRepo repo, IDialogService dialogService)
        {
            this.repo = repo;
            this.dialogService = dialogService;

            CheckoutTypes = enumList.Select(a => new CheckoutModel(a.GetDescription(), a)).ToList();

            SetReceivesSummariesCommand = new DelegateCommand<object>(SetReceivesSummaries);

            SetServicesSummariesCommand = new DelegateCommand<object>(SetServicesSummaries);

            AddReceiveCommand = new DelegateCommand(AddReceive);

            SubmitCommand = new DelegateCommand(Submit);

            RemoveReceiveCommand = new DelegateCommand<SurgeryReceiveDto>(RemoveReceive);

            EditReceiveCommand = new DelegateCommand<SurgeryReceiveDto>(EditReceive);

            // Listening to its own changes lets any assignment to CheckoutType, including the
            // resets in AddReceive and EditReceive, update IsCardToCard.
            PropertyChanged += OnPropertyChanged;

            // Keeps the services' Paid split current whenever receipts are added, replaced,
            // removed or cleared.
            Receives.CollectionChanged += Receives_CollectionChanged;
        }

        /// <summary>
        /// Copies an existing receipt into the form and enters edit mode, so the next AddReceive
        /// overwrites that row instead of appending.
        /// </summary>
        private void EditReceive(SurgeryReceiveDto receive)
        {
            if (receive == null) return;

            isEditReceive = true;

            ReceiveDate = receive.Date;

            // If no option matches, this becomes null, and AddReceive then asks for the missing
            // value.
            CheckoutType = CheckoutTypes.FirstOrDefault(a => a.CheckoutType == receive.Receive.CheckoutType);

            ReceiveType = ReceiveTypes.FirstOrDefault(a => a.ReceiveType == receive.Receive.ReceiveType);

            ReceiveAmount = receive.Amount;

            // A receipt without a deposit date shows the short time of DateTime.MinValue, that is
            // midnight.
            DepositTime = receive.Receive.DepositDate.GetValueOrDefault().ToShortTimeString();

            CardNumber = receive.Receive.CardNumber;

            editedRow = receive.Row;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CheckoutType))
                IsCardToCard = CheckoutType?.CheckoutType == Velviria.Models.Enums.Solratix.CheckoutTypes.CardToCard;
        }

        /// <summary>
        /// Deletes a receipt only after the user answers Yes in the confirmation dialog.
        /// </summary>
        private void RemoveReceive(SurgeryReceiveDto dto)
        {
            if (dto == null) return;

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این دریافت اطمینان دارید؟", ButtonTypes.YesNo, r =>
             {
                 if (r.Result == ButtonResult.Yes)
                 {
                     Receives.Remove(dto);
                     // Leaving edit mode here keeps AddReceive from looking up a row number that
                     // is no longer in the list.
                     if (isEditReceive && dto.Row == editedRow)
                         isEditReceive = false;
                     Receives.Refresh();
                 }
             });
        }

        public string Title => "دریافت های جراحی";

        /// <summary>
        /// Replaces the turn's receives with the current list, sets the status and saves. For
        /// example, with services of 1,000 in total and receipts Cash 800, CardToCard 300 and
        /// PartnerDiscount 50, the net is 1,050 ≥ 1,000, so the status becomes Paid. Otherwise the
        /// status is left as it was loaded.
        /// </summary>
        private async void Submit()
        {
            // UserId is set to the current user for every row, including rows that were loaded
            // from the turn.
            turn.Turn.Receives = Receives.Select(a => new AkTurnReceives
            {
                Amount = a.Amount,
                CheckoutType = a.Receive.CheckoutType,
                Date = a.Receive.Date,
                Reason = GetReason(a.Receive.ReceiveType),
                UserId = ConstValues.User.Id,
                DepositDate = a.Receive.DepositDate,
                CardNumber = a.Receive.CardNumber
            }).ToList();

            if (Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Cash || a.Receive.ReceiveType == SurgeryReceiveTypes.CardToCard).Sum(a => a.Receive.Amount) -
                Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.PartnerDiscount).Sum(a => a.Amount) >= turn.Turn.Services.Sum(a => a.Price))
            {
                turn.Turn.TurnStatus = AkTurnStatuses.Paid;
            }

            // The turn returned by the repository replaces the one held here.
            turn.Turn = await repo.UpdateTurn(turn.Turn);

            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));
        }

        /// <summary>
        /// Inverse of GetReceiveType; any value not listed falls back to Surgery.
        /// </summary>
        private ReceiveReasons GetReason(SurgeryReceiveTypes receiveType)
        {
            return receiveType switch
            {
                SurgeryReceiveTypes.Cash => ReceiveReasons.Surgery,
                SurgeryReceiveTypes.CardToCard => ReceiveReasons.CardToCard,
                SurgeryReceiveTypes.PartnerDiscount => ReceiveReasons.Center,
                SurgeryReceiveTypes.Prepayment => ReceiveReasons.Prepayment,
                _ => ReceiveReasons.Surgery,
            };
        }

        /// <summary>
        /// Checks run in order: both selections, then the Persian date, then the deposit time for
        /// card-to-card only. The first failure shows a warning and nothing is added.
        /// </summary>
        private void AddReceive()
        {
            if (ReceiveType == null || CheckoutType == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");

                return;
            }

            DateTime? date = null;

            try
            {
                date = PersianDateTime.Parse(ReceiveDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");

                return;
            }

            var depositSpan = TimeSpan.Zero;

            // Because of the short-circuit, the time is only parsed for card-to-card receipts; for
            // other receipts depositSpan stays zero and DepositDate is null.
            if (IsCardToCard && !TimeSpan.TryParse(DepositTime, out depositSpan))
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت ساعت صحیح نمی باشد");

                return;
            }

            var receiveDto = new AkSurgeryReceives
            {
                Amount = ReceiveAmount,
                Date = date.GetValueOrDefault(),
                ReceiveType = ReceiveType.ReceiveType,
                UserId = ConstValues.User.Id,
                User = ConstValues.User,
                CheckoutType = CheckoutType.CheckoutType,
                DepositDate = IsCardToCard ? DateTimeExtension.ToDateTime(depositSpan) : null,
                CardNumber = IsCardToCard ? CardNumber : null
            };

            // Edit path: finds the row by its Row number, swaps in the new receipt, then clears
            // and re-adds all rows sorted by Row. ReceiveDate is reset to today only on this path.
            if (isEditReceive)
            {
                var recvDto = Receives.FirstOrDefault(a => a.Row == editedRow);

                recvDto.Receive = receiveDto;

                Receives[Receives.IndexOf(Receives.First(a => a.Row == editedRow))] = recvDto;

                var receives = new List<SurgeryReceiveDto>();

                receives.AddRange(Receives.OrderBy(a => a.Row));

                Receives.Clear();

                Receives.AddRange(receives);

                isEditReceive = false;

                ReceiveDate = DateTime.Now.ToShortDateString();
            }
            else
            {
                // Row numbers continue after the highest Row in the list, starting at 1.
                // EditReceive looks rows up by this number.
                var receive = new SurgeryReceiveDto { Receive = receiveDto, Row = Receives.Any() ? Receives.Max(a => a.Row) + 1 : 1 };

                Receives.Add(receive);
            }

            Receives.Refresh();

            // The form is cleared after either path. Because DepositTime becomes empty, the next
            // card-to-card add fails TryParse until a time is typed.
            ReceiveAmount = decimal.Zero;

            CheckoutType = null;

            ReceiveType = null;

            CardNumber = string.Empty;

            DepositTime = string.Empty;
        }

        /// <summary>
        /// Supplies footer text for the services grid. The Price, Paid and Remain columns get their
        /// column totals. The section-name column shows any overpayment: with a net paid of 1,200
        /// and prices of 1,000 it shows 200, and 0 when the net does not exceed the prices. Other
        /// columns are left unhandled.
        /// </summary>
        private void SetServicesSummaries(object obj)
        {
            if (obj == null) return;

            // Net paid means Cash and CardToCard amounts minus PartnerDiscount amounts; Prepayment
            // rows count in neither sum. The same formula appears in SetReceivesSummaries,
            // Receives_CollectionChanged and Submit.
            var paid = Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Cash || a.Receive.ReceiveType == SurgeryReceiveTypes.CardToCard).Sum(a => a.Receive.Amount) -

                Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.PartnerDiscount).Sum(a => a.Amount);

            var args = (GridUnBoundRowEventsArgs)obj;

            if (args.Column.MappingName == "Price")
            {
                args.Value = $"{SurgeryServices.Sum(a => a.Price):n0}";

                args.Handled = true;
            }
            else if (args.Column.MappingName == "Paid")
            {
                args.Value = $"{SurgeryServices.Sum(a => a.Paid):n0}";

                args.Handled = true;
            }
            else if (args.Column.MappingName == "Remain")
            {
                args.Value = $"{SurgeryServices.Sum(a => a.Remain):n0}";

                args.Handled = true;
            }
            else if (args.Column.MappingName == "SurgeryService.Service.Section.Name")
            {
                args.Value = $"اضافه دریافت:  {(paid > SurgeryServices.Sum(x => x.Price) ? paid - SurgeryServices.Sum(x => x.Price) : decimal.Zero):n0}";

                args.Handled = true;
            }
        }

        /// <summary>
        /// Supplies the receipts grid footer: the Amount column shows the net paid amount,
        /// formatted with thousands separators and no decimals.
        /// </summary>
        private void SetReceivesSummaries(object obj)
        {
            if (obj == null) return;

            var paid = Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Cash || a.Receive.ReceiveType == SurgeryReceiveTypes.CardToCard).Sum(a => a.Receive.Amount) -

                Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.PartnerDiscount).Sum(a => a.Amount);

            var args = (GridUnBoundRowEventsArgs)obj;

            if (args.Column.MappingName == "Amount")
            {
                args.Value = $"{paid:n0}";

                args.Handled = true;
            }
        }

        /// <summary>
        /// Fills the services' Paid values in list order, giving each one at most its price. For
        /// example, a net of 1,500 over prices of 1,000 and 800 gives Paid 1,000 and 500. A
        /// negative net is assigned whole to the first service, and the rest get 0.
        /// </summary>
        private void Receives_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (SurgeryServices.Any())
            {
                var totalReceived = Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Cash || a.Receive.ReceiveType == SurgeryReceiveTypes.CardToCard).Sum(a => a.Receive.Amount) -

                Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.PartnerDiscount).Sum(a => a.Amount);

                SurgeryServices.ForEach(a =>
                {
                    a.Paid = totalReceived > a.Price ? a.Price : totalReceived;

                    totalReceived -= a.Paid;
                });

                SurgeryServices.Refresh();
            }
        }

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The dialog never blocks closing.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Reads the turn id, loads the turn and the patient, and builds numbered service and
        /// receipt rows starting at 1. AddReceive continues these numbers from the highest Row.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            isLoaded = false;

            var id = parameters.GetValue<int>("turnId");

            turn = await repo.GetTurn(id);

            patient = turn.Turn.Patient;

            SetPatientValues(patient);

            // Services are filled before receipts, so the collection-changed handler already has
            // services to spread the receipts over.
            SurgeryServices.AddRange(turn.Services.Select((a, i) => new SurgeryServiceDto
            {
                Row = i + 1,
                SurgeryService = new AkSurgeryServices
                {
                    Service = a.Service.Service,
                    ServiceId = a.Service.ServiceId,
                    Price = a.Service.Price,
                    Status = a.Service.Status
                }
            }));

            if (turn.Turn.Receives.Any())
            {
                // Stored reasons are mapped back to receive types so the form and the net-paid
                // formula can use them.
                Receives.AddRange(turn.Turn.Receives.Select((a, i) => new SurgeryReceiveDto
                {
                    Row = i + 1,
                    Receive = new AkSurgeryReceives
                    {
                        Amount = a.Amount,
                        CheckoutType = a.CheckoutType,
                        Date = a.Date,
                        UserId = a.UserId,
                        CardNumber = a.CardNumber,
                        DepositDate = a.DepositDate,
                        ReceiveType = GetReceiveType(a.Reason)
                    }
                }));
            }

            isLoaded = true;
        }

        /// <summary>
        /// Inverse of GetReason; any value not listed falls back to Cash.
        /// </summary>
        private SurgeryReceiveTypes GetReceiveType(ReceiveReasons reason)
        {
            return reason switch
            {
                ReceiveReasons.Surgery => SurgeryReceiveTypes.Cash,
                ReceiveReasons.CardToCard => SurgeryReceiveTypes.CardToCard,
                ReceiveReasons.Center => SurgeryReceiveTypes.PartnerDiscount,
                ReceiveReasons.Prepayment => SurgeryReceiveTypes.Prepayment,
                _ => SurgeryReceiveTypes.Cash,
            };
        }

        /// <summary>
        /// Copies the patient's details into the bound display properties.
        /// </summary>
        private void SetPatientValues(AkPatients patient)
        {
            PatientName = patient.Name;

            PatientLastName = patient.LastName;

            PatientNationalCode = patient.NationalCode;

            PatientMobile = patient.Mobile;
        }
    }
}
