/*
 * Backs a Prism dialog in which payments received for one surgery are listed, added, edited and
 * removed, then saved. OnDialogOpened checks permission, loads the surgery by the "surgeryId"
 * parameter and fills the patient fields, the service list and any saved receives. The entry
 * fields feed AddReceive, which either appends a new row or replaces the row that EditReceive
 * loaded into the fields. Every change to Receives spreads the net amount received over the
 * services' Paid values, and the grid summary commands and Submit use the same net figure. Submit
 * writes the rows back to the surgery, saves it through the repository and closes the dialog.
 */
using Velviria.Models.Enums.Entities;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using static Velviria.Projects.Solratix.Main.ViewModels.TurnComingDViewModel;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    /// <summary>
    /// Implements IDialogAware so the Prism dialog service can open it with parameters and close it
    /// through RequestClose.
    /// </summary>
    internal class SurgeryReceiveDViewModel : BindableBase, IDialogAware
    {
        #region Fields

        private readonly ISolratixRepo repo;
        private readonly IDialogService dialogService;
        private string patientName;
        private string patientLastName;
        private string patientNationalCode;
        private string patientMobile;
        private SurgeryReceiveTypeModel receiveType;
        private decimal receiveAmount;
        private bool isBusy;
        private bool isLoaded;
        /// <summary>
        /// Loaded in OnDialogOpened and written by Submit, so it is null until the dialog has
        /// opened and loaded a surgery.
        /// </summary>
        private SurgeryDto surgery;
        private AkPatients patient;
        private CheckoutModel checkoutType;
        private SurgeryReceiveDto receive;
        /// <summary>
        /// Holds every CheckoutTypes value; the constructor filters Wallet out of it to build the
        /// CheckoutTypes list.
        /// </summary>
        private List<CheckoutTypes> enumList = new List<CheckoutTypes>((CheckoutTypes[])Enum.GetValues(typeof(CheckoutTypes)));
        /// <summary>
        /// Date text bound to the entry field; AddReceive parses it as a Persian calendar date.
        /// </summary>
        private string receiveDate = DateTime.Now.ToShortDateString();
        private bool isCardToCard;
        private string cardNumber;
        /// <summary>
        /// Default deposit time, which AddReceive restores after each entry.
        /// </summary>
        private string depositTime = "08:00";
        /// <summary>
        /// When true, AddReceive replaces the row whose Row equals editedRow instead of appending a
        /// new one.
        /// </summary>
        private bool isEditReceive;
        private int editedRow;

        #endregion

        #region Props

        public string CardNumber
        {
            get { return cardNumber; }
            set { SetProperty(ref cardNumber, value); }
        }

        public string DepositTime
        {
            get { return depositTime; }
            set { SetProperty(ref depositTime, value); }
        }

        /// <summary>
        /// Kept in step with CheckoutType by the PropertyChanged handler; AddReceive stores the
        /// deposit time and card number only while it is true.
        /// </summary>
        public bool IsCardToCard
        {
            get { return isCardToCard; }
            set { SetProperty(ref isCardToCard, value); }
        }

        public SurgeryReceiveDto Receive
        {
            get { return receive; }
            set { SetProperty(ref receive, value); }
        }

        public decimal ReceiveAmount
        {
            get { return receiveAmount; }
            set { SetProperty(ref receiveAmount, value); }
        }

        public string ReceiveDate
        {
            get { return receiveDate; }
            set { SetProperty(ref receiveDate, value); }
        }

        public SurgeryReceiveTypeModel ReceiveType
        {
            get { return receiveType; }
            set { SetProperty(ref receiveType, value); }
        }

        public CheckoutModel CheckoutType
        {
            get { return checkoutType; }
            set { SetProperty(ref checkoutType, value); }
        }

        /// <summary>
        /// Holds one entry per SurgeryReceiveTypes value, paired with its description for display.
        /// </summary>
        public List<SurgeryReceiveTypeModel> ReceiveTypes { get; set; }
            = Enum.GetValues(typeof(SurgeryReceiveTypes))
                .Cast<SurgeryReceiveTypes>()
                .ToList()
                .Select(a => new SurgeryReceiveTypeModel(a.GetDescription(), a))
                .ToList();

        public List<CheckoutModel> CheckoutTypes { get; set; }

        public ObservableCollection<SurgeryReceiveDto> Receives { get; set; } = new();

        public ObservableCollection<SurgeryServiceDto> SurgeryServices { get; set; } = new();

        public string PatientName
        {
            get { return patientName; }
            set { SetProperty(ref patientName, value); }
        }

        public string PatientLastName
        {
            get { return patientLastName; }
            set { SetProperty(ref patientLastName, value); }
        }

        public string PatientNationalCode
        {
            get { return patientNationalCode; }
            set { SetProperty(ref patientNationalCode, value); }
        }

        public string PatientMobile
        {
            get { return patientMobile; }
            set { SetProperty(ref patientMobile, value); }
        }

        #endregion

        #region Commands

        public DelegateCommand AddReceiveCommand { get; set; }
        public DelegateCommand<object> SetReceivesSummariesCommand { get; set; }
        public DelegateCommand<object> SetServicesSummariesCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand<SurgeryReceiveDto> RemoveReceiveCommand { get; set; }
        public DelegateCommand<SurgeryReceiveDto> EditReceiveCommand { get; set; }

        #endregion

        #region Constructor
       
        public SurgeryReceiveDViewModel(ISolratixRepo repo, IDialogService dialogService)
        {
            this.repo = repo;
            this.dialogService = dialogService;

            // Wallet is left out, so it cannot be picked as a checkout type in this dialog.
            CheckoutTypes = enumList.Where(a => a != Velviria.Models.Enums.Solratix.CheckoutTypes.Wallet).Select(a => new CheckoutModel(a.GetDescription(), a)).ToList();

            SetReceivesSummariesCommand = new DelegateCommand<object>(SetReceivesSummaries);
            SetServicesSummariesCommand = new DelegateCommand<object>(SetServicesSummaries);
            AddReceiveCommand = new DelegateCommand(AddReceive);
            SubmitCommand = new DelegateCommand(Submit);
            RemoveReceiveCommand = new DelegateCommand<SurgeryReceiveDto>(RemoveReceive);
            EditReceiveCommand = new DelegateCommand<SurgeryReceiveDto>(EditReceive);

            // Any change to Receives recomputes the services' Paid values, and any change of
            // CheckoutType recomputes IsCardToCard.
            Receives.CollectionChanged += Receives_CollectionChanged;
            PropertyChanged += SurgeryReceiveDViewModel_PropertyChanged;
        } 

        #endregion

        #region Methods

        /// <summary>
        /// Loads a row into the entry fields and turns on edit mode; Receives itself changes only
        /// when AddReceive runs. If the stored checkout type has no entry in CheckoutTypes, such as
        /// Wallet, the selector becomes null and AddReceive refuses the entry until one is chosen.
        /// </summary>
        private void EditReceive(SurgeryReceiveDto? receive)
        {
            if (receive == null)
                return;

            isEditReceive = true;

            ReceiveDate = receive.Date;
            CheckoutType = CheckoutTypes.FirstOrDefault(a => a.CheckoutType == receive.Receive.CheckoutType);
            ReceiveType = ReceiveTypes.FirstOrDefault(a => a.ReceiveType == receive.Receive.ReceiveType);
            ReceiveAmount = receive.Amount;
            // With no deposit date the default DateTime is used, so the field shows midnight in
            // short time format.
            DepositTime = receive.Receive.DepositDate.GetValueOrDefault().ToShortTimeString();
            CardNumber = receive.Receive.CardNumber;
            editedRow = receive.Row;
        }

        private void SurgeryReceiveDViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(CheckoutType))
            {
                // The ?. comparison makes a null CheckoutType, as set after each add, yield false.
                IsCardToCard = CheckoutType?.CheckoutType == Velviria.Models.Enums.Solratix.CheckoutTypes.CardToCard;
            }
        }

        /// <summary>
        /// The row is removed only after the user answers Yes in the confirmation dialog; the local
        /// callback captures the row to remove.
        /// </summary>
        private void RemoveReceive(SurgeryReceiveDto? receive)
        {
            if (receive == null)
                return;

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این دریافت اطمینان دارید؟", MessageDialogButtons.YesNo, onRemoveResult);

            void onRemoveResult(IDialogResult r)
            {
                if (r.Result == ButtonResult.Yes)
                {
                    Receives.Remove(receive);
                    // Leaving edit mode when the edited row is removed keeps AddReceive from
                    // looking up a Row that is no longer in Receives.
                    if (isEditReceive && receive.Row == editedRow)
                        isEditReceive = false;
                    Receives.Refresh();
                }
            }
        } 

        /// <summary>
        /// Uses the surgery loaded in OnDialogOpened; the surgery returned by UpdateSurgery
        /// replaces the local one before the dialog closes with Yes.
        /// </summary>
        private async void Submit()
        {
            surgery.Surgery.SurgeryReceives = Receives.Select(a => a.Receive).ToList();
            // Net received counts Instant and FromPatientAccount rows and subtracts
            // ToPatientAccount rows. For example, prices 100 and 80 with Instant 150,
            // FromPatientAccount 50 and ToPatientAccount 20 give a net of 180, so the payment is
            // marked complete.
            var receivesAmount = Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Instant || a.Receive.ReceiveType == SurgeryReceiveTypes.FromPatientAccount).Sum(a => a.Receive.Amount) - Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.ToPatientAccount).Sum(a => a.Amount);
            surgery.Surgery.IsCompletePayment = (receivesAmount) >=  surgery.Services.Sum(x => x.Price);
            surgery.Surgery = await repo.UpdateSurgery(surgery.Surgery);

            RequestClose(new DialogResult(ButtonResult.Yes));
        }

        private void AddReceive()
        {

            // Both selectors are required; otherwise a warning is shown and nothing is added.
            if (ReceiveType == null || CheckoutType == null)
            {
                dialogService.ShowMessageDialog(title: "هشدار", message: "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }

            DateTime? date = null;
            try
            {
                // Any parse failure shows a warning and leaves Receives unchanged.
                date = PersianDateTime.Parse(ReceiveDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog(title: "هشدار", message: "فرمت تاریخ صحیح نمی باشد");
                return;
            }

            // The entity takes the current user from ConstValues; deposit date and card number are
            // filled only for card-to-card payments and stay null otherwise.
            var receive = new AkSurgeryReceives()
            {
                Amount = ReceiveAmount,
                Date = date.GetValueOrDefault(),
                ReceiveType = ReceiveType.ReceiveType,
                UserId = ConstValues.User.Id,
                User = ConstValues.User,
                CheckoutType = CheckoutType.CheckoutType,
                DepositDate = IsCardToCard ? TimeSpan.Parse(DepositTime).ToDateTime() : null,
                CardNumber = IsCardToCard ? CardNumber : null
            };

            if (isEditReceive)
            {
                // In edit mode the existing row keeps its Row number and only its Receive is
                // swapped.
                var rec = Receives.FirstOrDefault(a => a.Row == editedRow);
                rec.Receive = receive;

                // Assigning the item back to its index raises a Replace change on the
                // ObservableCollection, so Receives_CollectionChanged recomputes the services'
                // Paid values.
                Receives[Receives.IndexOf(Receives.First(a => a.Row == editedRow))] = rec;

                // The rows are copied into a separate list before Clear because OrderBy is
                // deferred and would otherwise read the emptied collection; the result puts
                // Receives back in Row order.
                var list = new List<SurgeryReceiveDto>();
                list.AddRange(Receives.OrderBy(a => a.Row));
                Receives.Clear();
                Receives.AddRange(list);
                isEditReceive = false;
                ReceiveDate = DateTime.Now.ToShortDateString();

            }
            else
            {
                // Row is one more than the highest current Row, so it does not repeat an
                // existing Row after a removal.
                var item = new SurgeryReceiveDto() { Receive = receive, Row = (Receives.Any() ? Receives.Max(a => a.Row) : 0) + 1 };

                Receives.Add(item);
            }

            Receives.Refresh();

            // The entry fields are cleared after every add or edit so the next entry starts empty;
            // the deposit time goes back to its default.
            // The date is reset only after an edit.
            ReceiveAmount = decimal.Zero;
            CheckoutType = null;
            ReceiveType = null;
            CardNumber = string.Empty;
            DepositTime = "08:00";
        }

        /// <summary>
        /// Handles the services grid's unbound summary row: obj is cast to
        /// GridUnBoundRowEventsArgs, and for the matching columns the value is set to a total
        /// formatted with group separators and no decimals, then marked Handled. The section name
        /// column shows the excess instead, so a net received of 200 against prices totalling 180
        /// shows 20, and 0 whenever the net does not exceed the total.
        /// </summary>
        private void SetServicesSummaries(object obj)
        {
            if (obj == null)
                return;

            var totalReceived = Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.FromPatientAccount || a.Receive.ReceiveType == SurgeryReceiveTypes.Instant).Sum(a => a.Receive.Amount) -
                Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.ToPatientAccount).Sum(a => a.Amount);

            var args = (GridUnBoundRowEventsArgs)obj;

            if (args.Column.MappingName == "Price")
            {
                args.Value = string.Format("{0:n0}", SurgeryServices.Sum(a => a.Price));
                args.Handled = true;
            }
            else if (args.Column.MappingName == "Paid")
            {
                args.Value = string.Format("{0:n0}", SurgeryServices.Sum(a => a.Paid));
                args.Handled = true;
            }
            else if (args.Column.MappingName == "Remain")
            {
                args.Value = String.Format("{0:n0}", SurgeryServices.Sum(a => a.Remain));
                args.Handled = true;
            }
            else if (args.Column.MappingName == "SurgeryService.Service.Section.Name")
            {
                args.Value = string.Format("اضافه دریافت:  {0:n0}", totalReceived > SurgeryServices.Sum(x => x.Price) ? totalReceived - SurgeryServices.Sum(x => x.Price) : decimal.Zero);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Fills only the Amount cell of the receives grid's unbound row with the net received, the
        /// same net that Submit and the services summary use; other columns are left unhandled.
        /// </summary>
        private void SetReceivesSummaries(object obj)
        {
            if (obj == null)
                return;

            var totalReceived = Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.FromPatientAccount || a.Receive.ReceiveType == SurgeryReceiveTypes.Instant).Sum(a => a.Receive.Amount) -
                Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.ToPatientAccount).Sum(a => a.Amount);

            var args = (GridUnBoundRowEventsArgs)obj;

            if (args.Column.MappingName == "Amount")
            {
                args.Value = string.Format("{0:n0}", totalReceived);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Spreads the net received over the services in list order, each taking at most its Price.
        /// For example, a net of 150 over prices 100 and 80 gives Paid values of 100 and 50. With
        /// no services nothing is done.
        /// </summary>
        private void Receives_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (SurgeryServices.Any())
            {
                var totalReceived = Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.FromPatientAccount || a.Receive.ReceiveType == SurgeryReceiveTypes.Instant).Sum(a => a.Receive.Amount) -
               Receives.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.ToPatientAccount).Sum(a => a.Amount);
                SurgeryServices.ForEach(a =>
                {
                    a.Paid = totalReceived > a.Price ? a.Price : totalReceived;
                    totalReceived -= a.Paid;
                });

                SurgeryServices.Refresh();
            }
        }


        #endregion

        #region Dialog Aware Methods

        public string Title => "دریافت های جراحی";

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The dialog can always be closed, whether or not the receives were submitted.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// Without permission, a warning is shown, the close with No is queued on the UI dispatcher
        /// rather than raised directly, and loading is skipped.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            isLoaded = false;
            if (!PermissionChecker.HasPermission(typeof(SurgeryReceiveDView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                await Application.Current.Dispatcher.BeginInvoke(
                                                              () =>
                                                              {
                                                                  RequestClose?.Invoke(new DialogResult(ButtonResult.No));
                                                              });
                return;
            }

            surgery = await repo.GetFullSurgery(parameters.GetValue<int>("surgeryId"));
            patient = surgery.Surgery.Patient;
            SetPatientValues(patient);
            // Services are added before receives because Receives_CollectionChanged only spreads
            // payments when services are present.
            SurgeryServices.AddRange(surgery.Services);

            if (surgery.Receives.Any())
            {
                Receives.AddRange(surgery.Receives);
            }

            isLoaded = true;
        }

        /// <summary>
        /// Copies the loaded patient's details into the bound read-only fields of the dialog.
        /// </summary>
        private void SetPatientValues(AkPatients patient)
        {
            PatientName = patient.Name;
            PatientLastName = patient.LastName;
            PatientNationalCode = patient.NationalCode;
            PatientMobile = patient.Mobile;
        }

        #endregion
    }

}
