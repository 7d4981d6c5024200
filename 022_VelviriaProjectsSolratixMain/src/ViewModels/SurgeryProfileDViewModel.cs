/*
 * Backs a Prism dialog that loads one surgery by its "surgeryId" parameter and lets the user edit
 * its details, checklist, services, receives and pre-surgery tasks. OnDialogOpened checks access,
 * then fetches the surgery, its turn, clinics, services, receives, post-ups and pre-tasks from the
 * repository and copies them into bindable properties and observable collections. Commands
 * validate form fields, check permissions and change the collections in memory; some of them also
 * write back through ISolratixRepo. The shared surgery object is the record passed to
 * UpdateSurgery and replaced by its result. Every change to the receives collection spreads the
 * net amount received across the service rows' Paid values, and pre-tasks of type Pledge are kept
 * paired with a Pledge receive.
 */
using Velviria.Models.Enums.Entities;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Dtos.Common;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    /// <summary>
    /// Implements IDialogAware, so Prism calls OnDialogOpened with the parameters and listens to
    /// RequestClose. Most state lives in private fields exposed through SetProperty, so bound views
    /// are notified on every change.
    /// </summary>
    internal class SurgeryProfileDViewModel : BindableBase, IDialogAware
    {
        private readonly ISolratixRepo repo;
        private readonly IDialogService dialogService;
        /// <summary>
        /// Option lists for combo boxes, built from every value of each enum; selections are
        /// matched back by Value, as in EditPreTask and SetInitValues.
        /// </summary>
        public List<EnumModel<SurgeryStatuses>> SurgeryStatuses { get; set; } = EnumModel<SurgeryStatuses>.Items;
        public List<EnumModel<PreSurgeryTaskTypes>> PreSurgeryTypes { get; set; } = EnumModel<PreSurgeryTaskTypes>.Items;

        /// <summary>
        /// Holds every CheckoutTypes value. The constructor filters it into the CheckoutTypes list
        /// offered to the user.
        /// </summary>
        private List<CheckoutTypes> enumList = new List<CheckoutTypes>((CheckoutTypes[])Enum.GetValues(typeof(CheckoutTypes)));
        /// <summary>
        /// Set in the constructor without PhoneCash. A record whose checkout type is PhoneCash
        /// therefore finds no match in EditPreTask, and the selection stays null.
        /// </summary>
        public List<TurnComingDViewModel.CheckoutModel> CheckoutTypes { get; set; }

        /// <summary>
        /// One model per SurgeryReceiveTypes value, pairing its description with the value; both
        /// ReceiveType and PreTaskReceiveType are picked from this list.
        /// </summary>
        public List<SurgeryReceiveTypeModel> ReceiveTypes { get; set; } = Enum.GetValues(typeof(SurgeryReceiveTypes)).Cast<SurgeryReceiveTypes>().ToList().Select(a => new SurgeryReceiveTypeModel(a.GetDescription(), a)).ToList();
        public ObservableCollection<AkServices> Services { get; set; } = new ObservableCollection<AkServices>();
        /// <summary>
        /// Service rows of the surgery. Their Paid values are recomputed by
        /// Receives_CollectionChanged, not entered directly.
        /// </summary>
        public ObservableCollection<SurgeryServiceDto> SurgeryServices { get; set; } = new ObservableCollection<SurgeryServiceDto>();
        /// <summary>
        /// Receive rows of the surgery. Adding, removing or replacing an item raises
        /// CollectionChanged, which re-runs the Paid distribution over SurgeryServices.
        /// </summary>
        public ObservableCollection<SurgeryReceiveDto> SurgeryRecevies { get; set; } = new ObservableCollection<SurgeryReceiveDto>();
        /// <summary>
        /// Filled once in OnDialogOpened with rows numbered from 1 in repository order; nothing
        /// else in this class changes it.
        /// </summary>
        public ObservableCollection<PreSurgeryReceiveDto> PreSurgeryReceives { get; set; } = new ObservableCollection<PreSurgeryReceiveDto>();
        /// <summary>
        /// Pre-surgery task rows. SubmitPreTask refuses a second task of a type already present
        /// here.
        /// </summary>
        public ObservableCollection<PreTaskDto> PreTasks { get; set; } = new ObservableCollection<PreTaskDto>();
        public ObservableCollection<TurnDto> PostUps { get; set; } = new ObservableCollection<TurnDto>();
        public ObservableCollection<AkClinics> Clinics { get; set; } = new ObservableCollection<AkClinics>();

        /// <summary>
        /// Loaded in OnDialogOpened and used by every save. It is null until that load finishes, so
        /// commands that read surgery.Surgery depend on the load having run first.
        /// </summary>
        private SurgeryDto surgery;
        private TurnDto turn;
        /// <summary>
        /// The full service list from the repository. Services receives only the filtered subset
        /// for this surgery's doctor.
        /// </summary>
        private List<AkServices> allServices = new List<AkServices>();

        private bool hasChangeStatusPermission;

        /// <summary>
        /// Set in OnDialogOpened from the BoardOfDirectors permission; this class only exposes it
        /// and does not read it.
        /// </summary>
        public bool HasChangeStatusPermission
        {
            get { return hasChangeStatusPermission; }
            set { SetProperty(ref hasChangeStatusPermission, value); }
        }


        private SurgeryReceiveTypeModel receiveType;
        private decimal receiveAmount;
        /// <summary>
        /// Starts as today's short date string. AddReceive parses it with PersianDateTime.Parse and
        /// shows a date format warning when parsing throws.
        /// </summary>
        private string receiveDate = DateTime.Now.ToShortDateString();
        private TurnComingDViewModel.CheckoutModel checkoutType;
        private bool isEditService;
        private bool isCompleteCheckList;
        /// <summary>
        /// Starts true and becomes false only at the end of a full OnDialogOpened load. It stays
        /// true if the permission check fails or a repository call throws.
        /// </summary>
        private bool isBusy = true;
        private SurgeryReceiveDto surgeryReceive;
        private bool isCardToCard;
        private string cardNumber;
        private TimeSpan depositTime = TimeSpan.Zero;
        private string patientName;
        private string patientLastName;
        private string patientNationalCode;
        private string patientMobile;
        private string patientTell;
        private string doctorName;
        private string surgeryDate;
        private string surgeryDesc;
        private string turnSectionName;
        private string turnServiceName;
        private string turnDate;
        private string turnDesc;
        private string turnMode;

        public SurgeryReceiveTypeModel PreTaskReceiveType
        {
            get { return preTaskReceiveType; }
            set { SetProperty(ref preTaskReceiveType, value); }
        }
        public bool PreTaskIsDone
        {
            get { return preTaskIsDone; }
            set { SetProperty(ref preTaskIsDone, value); }
        }
        public TimeSpan? PreTaskCardToCardTime
        {
            get { return preTaskCardToCardTime; }
            set { SetProperty(ref preTaskCardToCardTime, value); }
        }
        public string PreTaskCardNumber
        {
            get { return preTaskCardNumber; }
            set { SetProperty(ref preTaskCardNumber, value); }
        }
        public bool PreTaskIsCardToCard
        {
            get { return preTaskIsCardToCard; }
            set { SetProperty(ref preTaskIsCardToCard, value); }
        }

        /// <summary>
        /// The setter also derives PreTaskIsCardToCard. A null selection yields false, so card
        /// fields are tied to a CardToCard choice.
        /// </summary>
        public TurnComingDViewModel.CheckoutModel PreTaskCheckoutType
        {
            get => preTaskCheckoutType; set
            {
                SetProperty(ref preTaskCheckoutType, value);
                PreTaskIsCardToCard = value != null && value.CheckoutType == Velviria.Models.Enums.Solratix.CheckoutTypes.CardToCard;
            }
        }
        public string PreTaskDate
        {
            get { return preTaskDate; }
            set { SetProperty(ref preTaskDate, value); }
        }
        public decimal PreTaskAmount
        {
            get { return preTaskAmount; }
            set { SetProperty(ref preTaskAmount, value); }
        }
        public EnumModel<PreSurgeryTaskTypes> PreSurgeryType
        {
            get { return preSurgeryType; }
            set { SetProperty(ref preSurgeryType, value); }
        }
        public AkClinics Clinic
        {
            get { return clinic; }
            set { SetProperty(ref clinic, value); }
        }
        public bool IsDoneSurgery
        {
            get { return isDoneSurgery; }
            set { SetProperty(ref isDoneSurgery, value); }
        }
        public EnumModel<SurgeryStatuses> SurgeryStatus
        {
            get { return surgeryStatus; }
            set { SetProperty(ref surgeryStatus, value); }
        }
        public TimeSpan SurgeryTime
        {
            get { return surgeryTime; }
            set { SetProperty(ref surgeryTime, value); }
        }
        public string CardNumber
        {
            get { return cardNumber; }
            set { SetProperty(ref cardNumber, value); }
        }
        public TimeSpan DepositTime
        {
            get { return depositTime; }
            set { SetProperty(ref depositTime, value); }
        }
        public bool IsCardToCard
        {
            get { return isCardToCard; }
            set { SetProperty(ref isCardToCard, value); }
        }
        public SurgeryReceiveDto SurgeryReceive
        {
            get { return surgeryReceive; }
            set { SetProperty(ref surgeryReceive, value); }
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
        /// <summary>
        /// IsCardToCard follows this property through the PropertyChanged handler wired in the
        /// constructor, not from inside the setter.
        /// </summary>
        public TurnComingDViewModel.CheckoutModel CheckoutType
        {
            get { return checkoutType; }
            set { SetProperty(ref checkoutType, value); }
        }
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
        public bool IsCompleteCheckList
        {
            get { return isCompleteCheckList; }
            set { SetProperty(ref isCompleteCheckList, value); }
        }
        /// <summary>
        /// Switches SubmitService into its edit branch. EditService sets it, and that edit branch
        /// clears it.
        /// </summary>
        public bool IsEditService
        {
            get { return isEditService; }
            set { SetProperty(ref isEditService, value); }
        }

        private string financialWithdrawal;
        private string submittingTestResult;
        private string confirmingTestResult;
        private string cTScan;
        private string sonography;
        private string radiology;
        private string consultantForm;
        private string surgicalConsentForm;
        private EnumModel<SurgeryStatuses> surgeryStatus;
        private bool isDoneSurgery;
        private decimal amount;
        private AkServices service;
        private AkClinics clinic;
        private string subject;
        private decimal preTaskAmount;
        private TurnComingDViewModel.CheckoutModel preTaskCheckoutType;
        private SurgeryReceiveTypeModel preTaskReceiveType;
        private bool preTaskIsCardToCard;
        private string preTaskCardNumber;
        private bool preTaskIsDone;
        private string preTaskDate = DateTime.Now.ToShortDateString();
        private EnumModel<PreSurgeryTaskTypes> preSurgeryType;
        private TimeSpan surgeryTime = TimeSpan.Zero;
        private string date = DateTime.Now.ToShortDateString();
        /// <summary>
        /// The entity being edited, set by EditPreTask. SubmitPreTask mutates this same instance
        /// and then replaces it with the repository's result.
        /// </summary>
        private AkPreSurgeryTasks editedPreTask;
        /// <summary>
        /// Chooses between the update and insert branches of SubmitPreTask. It is cleared only
        /// after a submit that passes validation, so a rejected edit can be resubmitted as an edit.
        /// </summary>
        private bool isPreTaskEdit;
        /// <summary>
        /// Defaults to the current time of day and is reset to it after each submit. A Pledge
        /// receive turns it into a full date by adding it to today's date.
        /// </summary>
        private TimeSpan? preTaskCardToCardTime = DateTime.Now.TimeOfDay;
        private SurgeryServiceDto surgeryService;


        public string FinancialWithdrawal
        {
            get { return financialWithdrawal; }
            set { SetProperty(ref financialWithdrawal, value); }
        }
        public string SubmittingTestResult
        {
            get { return submittingTestResult; }
            set { SetProperty(ref submittingTestResult, value); }
        }
        public string ConfirmingTestResult
        {
            get { return confirmingTestResult; }
            set { SetProperty(ref confirmingTestResult, value); }
        }
        public string CTScan
        {
            get { return cTScan; }
            set { SetProperty(ref cTScan, value); }
        }
        public string Sonography
        {
            get { return sonography; }
            set { SetProperty(ref sonography, value); }
        }
        public string Radiology
        {
            get { return radiology; }
            set { SetProperty(ref radiology, value); }
        }
        public string ConsultantForm
        {
            get { return consultantForm; }
            set { SetProperty(ref consultantForm, value); }
        }
        public string SurgicalConsentForm
        {
            get { return surgicalConsentForm; }
            set { SetProperty(ref surgicalConsentForm, value); }
        }
        /// <summary>
        /// Service price input. AddService rejects negative values but accepts zero.
        /// </summary>
        public decimal Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }
        public AkServices Service
        {
            get { return service; }
            set { SetProperty(ref service, value); }
        }

        public SurgeryServiceDto SurgeryService
        {
            get { return surgeryService; }
            set { SetProperty(ref surgeryService, value); }
        }

        /// <summary>
        /// Bound flag raised during the initial load; see the isBusy field for when it clears.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        public string PatientTell
        {
            get { return patientTell; }
            set { SetProperty(ref patientTell, value); }
        }
        public string DoctorName
        {
            get { return doctorName; }
            set { SetProperty(ref doctorName, value); }
        }
        public string SurgeryDate
        {
            get { return surgeryDate; }
            set { SetProperty(ref surgeryDate, value); }
        }
        public string SurgeryDesc
        {
            get { return surgeryDesc; }
            set { SetProperty(ref surgeryDesc, value); }
        }
        public string TurnSectionName
        {
            get { return turnSectionName; }
            set { SetProperty(ref turnSectionName, value); }
        }
        public string TurnServiceName
        {
            get { return turnServiceName; }
            set { SetProperty(ref turnServiceName, value); }
        }
        public string TurnDate
        {
            get { return turnDate; }
            set { SetProperty(ref turnDate, value); }
        }
        public string TurnDesc
        {
            get { return turnDesc; }
            set { SetProperty(ref turnDesc, value); }
        }
        public string TurnMode
        {
            get { return turnMode; }
            set { SetProperty(ref turnMode, value); }
        }


        /// <summary>
        /// Every command is created in the constructor. Parameterised ones receive the grid row or
        /// the grid's unbound row event args as their argument.
        /// </summary>
        public DelegateCommand AddReceiveCommand { get; set; }
        public DelegateCommand AddServiceCommand { get; set; }
        public DelegateCommand SubmitServiceCommand { get; set; }
        public DelegateCommand<SurgeryServiceDto> RemoveServiceCommand { get; set; }
        public DelegateCommand<SurgeryServiceDto> EditServiceCommand { get; set; }
        public DelegateCommand SaveCheckListCommand { get; set; }
        public DelegateCommand<SurgeryReceiveDto> RemoveReceiveCommand { get; set; }
        public DelegateCommand<object> SetReceivesSummariesCommand { get; set; }
        public DelegateCommand<object> SetServicesSummariesCommand { get; set; }
        public DelegateCommand SaveReceivesCommand { get; set; }
        public DelegateCommand EditSurgeryCommand { get; set; }
        public DelegateCommand SubmitPreTaskCommand { get; set; }
        public DelegateCommand<PreTaskDto> EditPreTaskCommand { get; set; }
        public DelegateCommand<PreTaskDto> RemovePreTaskCommand { get; set; }

        /// <summary>
        /// The repository and dialog service are injected. Nothing here loads data; that waits for
        /// OnDialogOpened.
        /// </summary>
        public SurgeryProfileDViewModel(ISolratixRepo repo, IDialogService dialogService)
        {
            this.repo = repo;
            this.dialogService = dialogService;
            // Builds the checkout options shown to the user from enumList, minus PhoneCash, each
            // paired with its description.
            CheckoutTypes = enumList.Where(a => a != Velviria.Models.Enums.Solratix.CheckoutTypes.PhoneCash).Select(a => new TurnComingDViewModel.CheckoutModel(a.GetDescription(), a)).ToList();
            SetReceivesSummariesCommand = new DelegateCommand<object>(SetReceivesSummaries);
            SetServicesSummariesCommand = new DelegateCommand<object>(SetServicesSummaries);
            RemoveServiceCommand = new DelegateCommand<SurgeryServiceDto>(RemoveService);
            EditServiceCommand = new DelegateCommand<SurgeryServiceDto>(EditService);
            AddServiceCommand = new DelegateCommand(AddService);
            SubmitServiceCommand = new DelegateCommand(SubmitService);
            SaveCheckListCommand = new DelegateCommand(SaveCheckList);
            AddReceiveCommand = new DelegateCommand(AddReceive);
            RemoveReceiveCommand = new DelegateCommand<SurgeryReceiveDto>(RemoveReceive);
            // From here on, every Add, Remove or replace on SurgeryRecevies, including the bulk
            // AddRange in OnDialogOpened, recalculates service Paid amounts.
            SurgeryRecevies.CollectionChanged += Receives_CollectionChanged;
            // Listens to this view model's own change notifications so that picking a checkout
            // type updates IsCardToCard.
            PropertyChanged += SurgeryProfileDViewModel_PropertyChanged;
            SaveReceivesCommand = new DelegateCommand(SaveReceives);
            EditSurgeryCommand = new DelegateCommand(EditSurgery);
            SubmitPreTaskCommand = new DelegateCommand(SubmitPreTask);
            EditPreTaskCommand = new DelegateCommand<PreTaskDto>(EditPreTask);
            RemovePreTaskCommand = new DelegateCommand<PreTaskDto>(RemovePreTask);
        }

        /// <summary>
        /// Deletes a pre-task after a Yes answer. For a Pledge task it also deletes the first
        /// Pledge receive, in the repository and in the list, so the pair disappears together.
        /// </summary>
        private void RemovePreTask(PreTaskDto preTask)
        {
            if (!PermissionChecker.HasPermission(AkPermissions.EditCheckList))
            {
                dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید");
                return;
            }

            if (preTask == null)
                return;

            // The confirmation callback is async. The repository deletions run only on Yes, and
            // the success message is shown after them.
            dialogService.ShowMessageDialog("هشدار", "از حذف این عملیات پیش از جراحی اطمینان دارید؟", messageButton: MessageButton.YesNo, callback: async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    await repo.RemovePreTask(preTask.PreTask);
                    // The type is read from the DTO's entity, which is the same object just handed
                    // to RemovePreTask.
                    if (preTask.PreTask.TaskType == PreSurgeryTaskTypes.Pledge)
                    {
                        dialogService.ShowMessageDialog("هشدار", "با حذف این پیش دریافت، پیش دریافت مرتبط در لیست دریافت ها نیز حذف می شود.");
                        // Only the first Pledge receive is matched. SubmitPreTask's insert branch
                        // refuses a Pledge task while a Pledge receive exists, which keeps at most
                        // one pair when created here.
                        var pledgeReceive = SurgeryRecevies.FirstOrDefault(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Pledge);
                        if (pledgeReceive != null)
                        {
                            await repo.RemoveSurgeryReceive(pledgeReceive.Receive);
                            SurgeryRecevies.Remove(pledgeReceive);
                        }
                    }
                    // The remaining rows keep their Row numbers; nothing renumbers them after a
                    // removal.
                    PreTasks.Remove(preTask);
                    dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
                }
            });
        }

        /// <summary>
        /// Loads a pre-task into the form fields and switches SubmitPreTask to edit mode. Nothing
        /// is saved until SubmitPreTask runs.
        /// </summary>
        private void EditPreTask(PreTaskDto preTask)
        {
            if (!PermissionChecker.HasPermission(AkPermissions.EditCheckList))
            {
                dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید");
                return;
            }

            if (preTask == null)
                return;

            // The edit flag is set before the fields are filled. Each lookup below uses
            // FirstOrDefault, so an unmatched value leaves that selection null and SubmitPreTask's
            // validation will then reject the form.
            isPreTaskEdit = true;
            PreSurgeryType = PreSurgeryTypes.FirstOrDefault(a => a.Value == preTask.PreTask.TaskType);
            PreTaskDate = preTask.Date;
            PreTaskAmount = preTask.PreTask.Price;
            // Assigning through the property also sets PreTaskIsCardToCard from the matched
            // checkout type.
            PreTaskCheckoutType = CheckoutTypes.FirstOrDefault(a => a.CheckoutType == preTask.PreTask.CheckoutType);
            PreTaskReceiveType = ReceiveTypes.FirstOrDefault(a => a.ReceiveType == preTask.PreTask.ReceiveType);
            PreTaskIsDone = preTask.IsDone;
            PreTaskCardToCardTime = preTask.PreTask.DepositDate;
            PreTaskCardNumber = preTask.PreTask.CardNumber;
            editedPreTask = preTask.PreTask;
        }

        /// <summary>
        /// Inserts a new pre-task or updates the one chosen by EditPreTask, keeping the paired
        /// Pledge receive in step. It then clears the form whichever branch ran.
        /// </summary>
        private async void SubmitPreTask()
        {
            if (!PermissionChecker.HasPermission(AkPermissions.EditCheckList))
            {
                dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید");
                return;
            }

            // Type, receive type, checkout type and an amount above zero are required. For
            // example, an amount of 0 stops here with a warning.
            if (PreSurgeryType == null || PreTaskReceiveType == null || PreTaskAmount <= 0 || PreTaskCheckoutType == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }

            DateTime dt;
            try
            {
                // The entered date is parsed as a Persian calendar date. Any exception becomes a
                // format warning and nothing is saved.
                dt = PersianDateTime.Parse(PreTaskDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
                return;
            }

            if (isPreTaskEdit)
            {
                // The decision uses the stored type of the edited task, not the newly selected
                // type, so changing the type in the form does not skip the receive update.
                if (editedPreTask.TaskType == PreSurgeryTaskTypes.Pledge)
                {
                    dialogService.ShowMessageDialog("هشدار", "با ویرایش این پیش دریافت، پیش دریافت موجود در لیست دریافت ها نیز ویرایش می شود");
                    // The receive is updated only if one exists; when none is found, the pre-task
                    // is still updated below.
                    var pledgeReceive = SurgeryRecevies.FirstOrDefault(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Pledge);
                    if (pledgeReceive != null)
                    {
                        pledgeReceive.Receive.CheckoutType = PreTaskCheckoutType.CheckoutType;
                        pledgeReceive.Receive.Date = dt;
                        pledgeReceive.Receive.Amount = PreTaskAmount;
                        pledgeReceive.Receive.ReceiveType = PreTaskReceiveType.ReceiveType;
                        // The receive's deposit time is built from today's date plus the
                        // entered time of day.
                        pledgeReceive.Receive.DepositDate = DateTime.Today.Add(PreTaskCardToCardTime.GetValueOrDefault());
                        pledgeReceive.Receive.CardNumber = PreTaskCardNumber;
                        // The receive is saved before the pre-task. If UpdateSurgeryReceive
                        // throws, the pre-task is left unchanged.
                        var r = await repo.UpdateSurgeryReceive(pledgeReceive.Receive);
                        pledgeReceive.Receive = r;
                        // Writes the returned receive back by position. Replacing an item raises
                        // CollectionChanged, so service Paid amounts are recomputed with the new
                        // amount.
                        SurgeryRecevies[SurgeryRecevies.IndexOf(SurgeryRecevies.First(a => a.Receive.Id == pledgeReceive.Receive.Id))] = pledgeReceive;
                    }
                }

                // Copies the form onto the edited entity. The task type is not copied, so editing
                // never changes a task's type.
                editedPreTask.CheckoutType = PreTaskCheckoutType.CheckoutType;
                editedPreTask.PaymentDate = dt;
                editedPreTask.Price = PreTaskAmount;
                editedPreTask.ReceiveType = PreTaskReceiveType.ReceiveType;
                editedPreTask.DepositDate = PreTaskCardToCardTime;
                editedPreTask.CardNumber = PreTaskCardNumber;
                // The done check box maps to Paid or NotPaid.
                editedPreTask.Status = PreTaskIsDone ? PreSurgeryTaskStatuses.Paid : PreSurgeryTaskStatuses.NotPaid;
                // The repository's returned entity replaces the edited one, and the row lookup
                // below matches on its Id.
                editedPreTask = await repo.UpdatePreSurgeryTask(editedPreTask);

                // The row is replaced at its current position and numbered position plus one. For
                // example, an item at index 2 gets Row 3.
                PreTasks[PreTasks.IndexOf(PreTasks.First(a => a.PreTask.Id == editedPreTask.Id))] = new PreTaskDto
                {
                    PreTask = editedPreTask,
                    Row = PreTasks.IndexOf(PreTasks.First(a => a.PreTask.Id == editedPreTask.Id)) + 1
                };
            }
            else
            {
                // Insert mode allows one task per type. For example, a second Pledge task is
                // refused here before any Pledge receive check.
                if (PreTasks.Any(a => a.PreTask.TaskType == PreSurgeryType.Value))
                {
                    dialogService.ShowMessageDialog("هشدار", "این عملیات پیش از جراحی از قبل موجود می باشد");
                    return;
                }

                // A new Pledge task must create its own Pledge receive, so a Pledge receive
                // already in the list blocks the insert until it is removed.
                if (PreSurgeryType.Value == PreSurgeryTaskTypes.Pledge)
                {
                    if (SurgeryRecevies.Any(x => x.Receive.ReceiveType == SurgeryReceiveTypes.Pledge))
                    {
                        dialogService.ShowMessageDialog("هشدار", "این جراحی از قبل دارای دریافت از نوع پیش دریافت می باشد. لطفا در ابتدا این ردیف دریافت را حذف نموده و مجددا سعی کنید");
                        return;
                    }
                }
                // The counter is the current user from ConstValues, and the surgery Id comes from
                // the loaded surgery.
                var task = new AkPreSurgeryTasks
                {
                    CheckoutType = PreTaskCheckoutType.CheckoutType,
                    CounterId = ConstValues.User.Id,
                    PaymentDate = dt,
                    Price = PreTaskAmount,
                    Status = PreTaskIsDone ? PreSurgeryTaskStatuses.Paid : PreSurgeryTaskStatuses.NotPaid,
                    SurgeryId = surgery.Surgery.Id,
                    TaskType = PreSurgeryType.Value,
                    Counter = ConstValues.User,
                    ReceiveType = PreTaskReceiveType.ReceiveType,
                    DepositDate = PreTaskCardToCardTime,
                    CardNumber = PreTaskCardNumber
                };
                // The task is saved first. Its returned type decides whether a receive is created.
                var preTask = await repo.InsertPreSurgeryTask(task);

                // The mirror receive is created when the pre-task's task type is Pledge. Its
                // amount, card and dates are copied from the saved task.
                if (preTask.TaskType == PreSurgeryTaskTypes.Pledge)
                {
                    var receive = new AkSurgeryReceives
                    {
                        Amount = task.Price,
                        CardNumber = task.CardNumber,
                        CheckoutType = task.CheckoutType,
                        Date = task.PaymentDate.GetValueOrDefault(),
                        DepositDate = DateTime.Today.Add(PreTaskCardToCardTime.GetValueOrDefault()),
                        ReceiveType = SurgeryReceiveTypes.Pledge,
                        SurgeryId = task.SurgeryId,
                        UserId = ConstValues.User.Id
                    };

                    // The receive is saved through the repository before it is shown. Adding it to
                    // the list then triggers the Paid recalculation.
                    receive = await repo.AddSurgeryReceive(receive);
                    // Row is the count before the add plus one; for example, the fourth receive
                    // gets Row 4.
                    SurgeryRecevies.Add(new SurgeryReceiveDto
                    {
                        Receive = receive,
                        Row = SurgeryRecevies.Count + 1
                    });
                }

                // Numbered the same way as receives: count before the add plus one.
                PreTasks.Add(new PreTaskDto
                {
                    PreTask = preTask,
                    Row = PreTasks.Count + 1
                });
            }

            // Resets the form and leaves edit mode. PreTaskCheckoutType = null also clears
            // PreTaskIsCardToCard through its setter.
            isPreTaskEdit = false;
            PreSurgeryType = null;
            PreTaskDate = DateTime.Now.ToShortDateString();
            PreTaskAmount = 0;
            PreTaskCheckoutType = null;
            PreTaskReceiveType = null;
            PreTaskIsDone = false;
            PreTaskCardNumber = string.Empty;
            PreTaskCardToCardTime = DateTime.Now.TimeOfDay;
        }


        /// <summary>
        /// Saves the header fields (clinic, date, description, time, status) after checking that
        /// status and clinic are chosen and that the date parses.
        /// </summary>
        private async void EditSurgery()
        {
            if (SurgeryStatus == null)
            {
                dialogService.ShowMessageDialog("هشدار", "وضعیت جراحی انتخاب نشده است");
                return;
            }

            if (Clinic == null)
            {
                dialogService.ShowMessageDialog("هشدار", "کلینیک انتخاب نشده است");
                return;
            }

            DateTime dt;
            try
            {
                // SurgeryDate holds a Persian date string, filled from surgery.Date in
                // SetInitValues.
                dt = PersianDateTime.Parse(SurgeryDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
                return;
            }

            surgery.Surgery.ClinicId = Clinic.Id;
            surgery.Surgery.Date = dt;
            surgery.Surgery.Desc = SurgeryDesc;
            surgery.Surgery.Time = SurgeryTime;
            surgery.Surgery.Status = SurgeryStatus.Value;
            // The saved surgery returned by the repository replaces the local one, so later saves
            // start from it.
            surgery.Surgery = await repo.UpdateSurgery(surgery.Surgery);
        }

        /// <summary>
        /// Persists the receive list and recomputes whether payment is complete. Nothing is written
        /// if the EditReceives permission is missing.
        /// </summary>
        private async void SaveReceives()
        {
            if (!PermissionChecker.HasPermission(AkPermissions.EditReceives))
            {
                dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید");
                return;
            }

            // The surgery's receives are rebuilt from the whole current list, so rows added in
            // memory by AddReceive are sent here.
            surgery.Surgery.SurgeryReceives = SurgeryRecevies.Select(a => a.Receive).ToList();
            // Net paid is Pledge plus Cast amounts minus the summed Amount of rows whose receive
            // type is Return. For example, Pledge 300 + Cast 700 − Return 100 = 900.
            var paid = SurgeryRecevies.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Pledge || a.Receive.ReceiveType == SurgeryReceiveTypes.Cast).Sum(a => a.Receive.Amount) -
                SurgeryRecevies.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Return).Sum(a => a.Amount);

            // Complete when net paid reaches the total service price. With 900 paid against
            // services worth 1000 this is false; at 1000 it is true.
            surgery.Surgery.IsCompletePayment = paid >= SurgeryServices.Sum(x => x.Price);

            surgery.Surgery = await repo.UpdateSurgery(surgery.Surgery);
        }



        /// <summary>
        /// Fills the summary row of the services grid. It handles each column by its mapping name
        /// and leaves other columns unhandled.
        /// </summary>
        private void SetServicesSummaries(object obj)
        {
            if (obj == null)
                return;

            //تعداد کل پرداخت بابت پیش پرداخت و هزینه تسویه
            decimal subTotalPaid = SurgeryRecevies.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Pledge || a.Receive.ReceiveType == SurgeryReceiveTypes.Cast).Sum(a => a.Receive.Amount) -
                SurgeryRecevies.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Return).Sum(a => a.Amount);

            // The argument is the grid's unbound row event args. Any other non-null type makes
            // this cast throw.
            var args = (GridUnBoundRowEventsArgs)obj;
            // Sums are formatted with "n0": grouped digits with no decimal places, using the
            // current culture.
            if (args.Column.MappingName == "Price")
            {
                args.Value = String.Format("{0:n0}", SurgeryServices.Sum(a => a.Price));
                args.Handled = true;
            }
            else if (args.Column.MappingName == "Paid")
            {
                args.Value = String.Format("{0:n0}", SurgeryServices.Sum(a => a.Paid));
                args.Handled = true;
            }
            else if (args.Column.MappingName == "Remain")
            {
                args.Value = String.Format("{0:n0}", SurgeryServices.Sum(a => a.Remain));
                args.Handled = true;
            }
            else if (args.Column.MappingName == "SurgeryService.Service.Section.Name")
            {
                // The section name column shows the overpayment, which is net paid minus total
                // price, or 0 when not overpaid. For example, 1,200,000 paid against 1,000,000
                // shows 200,000.
                args.Value = String.Format("اضافه دریافت:  {0:n0}", (subTotalPaid) > SurgeryServices.Sum(x => x.Price)
                    ? subTotalPaid - SurgeryServices.Sum(x => x.Price)
                    : 0m);


                args.Handled = true;
            }
        }


        /// <summary>
        /// Fills the receives grid's summary row. Only the Amount column is handled; it shows the
        /// net paid total.
        /// </summary>
        private void SetReceivesSummaries(object obj)
        {
            if (obj == null)
                return;

            //تعداد کل پرداخت بابت پیش پرداخت و هزینه تسویه
            decimal subTotalPaid = SurgeryRecevies.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Pledge || a.Receive.ReceiveType == SurgeryReceiveTypes.Cast).Sum(a => a.Receive.Amount) -
                SurgeryRecevies.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Return).Sum(a => a.Amount);

            var args = (GridUnBoundRowEventsArgs)obj;
            if (args.Column.MappingName == "Amount")
            {
                args.Value = String.Format("{0:n0}", subTotalPaid);
                args.Handled = true;
            }           
        }


        /// <summary>
        /// Runs for every property change of this view model but reacts only to CheckoutType. A
        /// null selection gives false.
        /// </summary>
        private void SurgeryProfileDViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CheckoutType))
            {
                IsCardToCard = CheckoutType?.CheckoutType == Velviria.Models.Enums.Solratix.CheckoutTypes.CardToCard;
            }
        }

        /// <summary>
        /// Removes a receive from the list after confirmation, for super admins only. The change
        /// stays in memory until SaveReceives sends the list.
        /// </summary>
        private void RemoveReceive(SurgeryReceiveDto receive)
        {
            if (receive == null)
                return;

            // This check uses the user's super admin flag, not the EditReceives permission used by
            // AddReceive and SaveReceives.
            if (!ConstValues.User.IsSuperAdmin)
            {
                dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید");
                return;
            }

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این دریافت اطمینان دارید؟", messageButton: MessageButton.YesNo, callback: r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // Removing raises CollectionChanged, which redistributes the remaining net
                    // amount over the service rows.
                    SurgeryRecevies.Remove(receive);
                    SurgeryRecevies.Refresh();
                }
            });
        }

        /// <summary>
        /// Appends a receive built from the form to the list without saving it; SaveReceives writes
        /// it later.
        /// </summary>
        private void AddReceive()
        {
            if (!PermissionChecker.HasPermission(AkPermissions.EditReceives))
            {
                dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید");
                return;
            }

            // Receive type and checkout type are required. The amount is not checked here, so 0 is
            // accepted.
            if (ReceiveType == null || CheckoutType == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }

            // Set only by a successful parse; a failed parse returns before the value is used.
            DateTime? dt = null;
            try
            {
                dt = PersianDateTime.Parse(ReceiveDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
                return;
            }

            // Deposit time and card number are stored only for card-to-card payments and are null
            // otherwise. The new row is numbered count plus one.
            SurgeryRecevies.Add(new SurgeryReceiveDto()
            {
                Receive = new AkSurgeryReceives
                {
                    Amount = ReceiveAmount,
                    Date = dt.GetValueOrDefault(),
                    ReceiveType = ReceiveType.ReceiveType,
                    UserId = ConstValues.User.Id,
                    User = ConstValues.User,
                    CheckoutType = CheckoutType.CheckoutType,
                    DepositDate = IsCardToCard ? DepositTime.ToDateTime() : null,
                    CardNumber = IsCardToCard ? CardNumber : null
                },
                Row = SurgeryRecevies.Count + 1
            });

            // Clears amount, checkout, type and card number, but keeps ReceiveDate for the next
            // entry.
            SurgeryRecevies.Refresh();
            ReceiveAmount = 0;
            CheckoutType = null;
            ReceiveType = null;
            CardNumber = string.Empty;
        }

        /// <summary>
        /// Spreads the net received amount over the service rows in list order, filling each row's
        /// Price before moving to the next.
        /// </summary>
        private void Receives_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // With no services there is nothing to distribute, so the receive totals are ignored.
            if (SurgeryServices.Any())
            {
                var totalReceived = SurgeryRecevies.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Pledge || a.Receive.ReceiveType == SurgeryReceiveTypes.Cast).Sum(a => a.Receive.Amount)
                    - SurgeryRecevies.Where(a => a.Receive.ReceiveType == SurgeryReceiveTypes.Return).Sum(a => a.Amount);
                // Each row takes the smaller of its price and what is left. For example, net 150
                // over prices 100 and 80 gives Paid 100, then 50, with 0 left over.
                SurgeryServices.ForEach(a =>
                {
                    a.Paid = totalReceived > a.Price ? a.Price : totalReceived;
                    totalReceived -= a.Paid;
                });
                SurgeryServices.Refresh();
            }
        }

        /// <summary>
        /// Copies the checklist fields onto the surgery and saves them; the EditCheckList
        /// permission is required.
        /// </summary>
        private async void SaveCheckList()
        {
            if (!PermissionChecker.HasPermission(AkPermissions.EditCheckList))
            {
                dialogService.ShowMessageDialog("هشدار", "شما مجوز انجام این عملیات را ندارید");
                return;
            }

            // A surgery loaded without a checklist gets a new one here, so the field copies below
            // have a target.
            if (surgery.Surgery.SurgeryCheckList == null)
                surgery.Surgery.SurgeryCheckList = new AkSurgeryCheckList();
            surgery.Surgery.SurgeryCheckList.FinancialWithdrawal = FinancialWithdrawal;
            surgery.Surgery.SurgeryCheckList.SubmittingTestResult = SubmittingTestResult;
            surgery.Surgery.SurgeryCheckList.ConfirmingTestResult = ConfirmingTestResult;
            surgery.Surgery.SurgeryCheckList.CTScan = CTScan;
            surgery.Surgery.SurgeryCheckList.Sonography = Sonography;
            surgery.Surgery.SurgeryCheckList.Radiology = Radiology;
            surgery.Surgery.SurgeryCheckList.ConsultantForm = ConsultantForm;
            surgery.Surgery.SurgeryCheckList.SurgicalConsentForm = SurgicalConsentForm;
            // The completeness flag is stored on the surgery itself, not on the checklist entity.
            surgery.Surgery.IsCompleteCheckList = IsCompleteCheckList;

            // The returned surgery replaces the local copy, as in the other save methods.
            surgery.Surgery = await repo.UpdateSurgery(surgery.Surgery);
        }

        /// <summary>
        /// Loads a service row into the form and switches SubmitService into edit mode.
        /// </summary>
        private void EditService(SurgeryServiceDto service)
        {
            if (service == null)
                return;

            // The lookup is against Services, which only holds the doctor's Dr-category services.
            // A row whose service is not in that subset is reported as not found and stays
            // uneditable.
            Service = Services.FirstOrDefault(a => a.Id == service.SurgeryService.ServiceId);
            if (Service == null)
            {
                dialogService.ShowMessageDialog("هشدار", "سرویس یافت نشد");
                return;
            }

            Amount = service.Price;
            IsDoneSurgery = service.IsDone;
            // Set last, so a row that is not found leaves edit mode off.
            IsEditService = true;
        }

        /// <summary>
        /// In edit mode it updates the matching row in memory and leaves edit mode. Otherwise it
        /// sends the whole service list to the repository and clears the form.
        /// </summary>
        private async void SubmitService()
        {
            if (IsEditService)
            {
                // Rows are matched by service Id; AddService keeps one row per service, so the
                // first match is the row being edited.
                SurgeryServices.First(a => a.SurgeryService.ServiceId == Service.Id).SurgeryService.Price = Amount;
                SurgeryServices.First(a => a.SurgeryService.ServiceId == Service.Id).SurgeryService.Status = IsDoneSurgery ? SurgeryServiceStatus.Done : SurgeryServiceStatus.NotDoneYet;
                SurgeryServices.First(a => a.SurgeryService.ServiceId == Service.Id).IsDone = IsDoneSurgery;
                SurgeryServices.Refresh();
                Amount = 0;
                Service = null;
                IsDoneSurgery = false;
                IsEditService = false;
            }
            else
            {
                // The surgery's services are rebuilt from the current rows, so additions, removals
                // and in-memory edits are all sent in this single update.
                surgery.Surgery.SurgeryServices = SurgeryServices.Select(a => a.SurgeryService).ToList();
                surgery.Surgery = await repo.UpdateSurgery(surgery.Surgery);
                Amount = 0;
                Service = null;
                IsDoneSurgery = false;
            }
        }

        /// <summary>
        /// Adds a service row from the form, or updates the price when the service is already
        /// listed. Nothing is saved here; SubmitService does that.
        /// </summary>
        private void AddService()
        {
            // A zero amount passes this check; only negative amounts or a missing service are
            // rejected.
            if (Amount < 0 || Service == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }

            // A service already in the list gets only its price replaced. Its done status is not
            // changed by this branch.
            if (SurgeryServices.Any(a => a.SurgeryService.ServiceId == Service.Id))
            {
                SurgeryServices.First(a => a.SurgeryService.ServiceId == Service.Id).SurgeryService.Price = Amount;
                SurgeryServices.Refresh();
            }
            else
            {
                // New rows are numbered count plus one, and the done check box sets both the
                // entity status and the IsDone flag.
                SurgeryServices.Add(new SurgeryServiceDto()
                {
                    Row = SurgeryServices.Count + 1,
                    SurgeryService = new AkSurgeryServices
                    {
                        Price = Amount,
                        Service = Service,
                        ServiceId = Service.Id,
                        Status = IsDoneSurgery ? SurgeryServiceStatus.Done : SurgeryServiceStatus.NotDoneYet
                    },
                    IsDone = IsDoneSurgery
                });
            }
            Amount = 0;
            IsDoneSurgery = false;
            Service = null;
        }

        /// <summary>
        /// Removes a service row after a Yes answer; the removal is saved only when SubmitService
        /// runs outside edit mode.
        /// </summary>
        private void RemoveService(SurgeryServiceDto service)
        {
            if (service == null)
                return;

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این خدمت از جراحی اطمینان دارید؟", messageButton: MessageButton.YesNo, callback: r =>
            {
                if (r.Result == ButtonResult.Yes)
                    SurgeryServices.Remove(service);
            });
        }

        /// <summary>
        /// The dialog title shown by Prism.
        /// </summary>
        public string Title { get { return "پروفایل جراحی"; } }

        /// <summary>
        /// Raised in this class only when the access check in OnDialogOpened fails, with
        /// ButtonResult.No.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The dialog can always be closed, and OnDialogClosed does nothing.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Runs the whole load in order: access check, surgery and turn, clinics, header fields,
        /// services, receives, pre-surgery receives, the service list, the checklist, post-ups and
        /// pre-tasks. It clears IsBusy only at the end.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            if (!PermissionChecker.HasPermission(typeof(SurgeryProfileDView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                // Asks the host to close the dialog through the application dispatcher, then
                // returns before any data is loaded.
                await Application.Current.Dispatcher.BeginInvoke((Action)(() => RequestClose?.Invoke(new DialogResult(ButtonResult.No))));

                return;
            }

            HasChangeStatusPermission = PermissionChecker.HasPermission(AkPermissions.BoardOfDirectors);

            int surgeryId = parameters.GetValue<int>("surgeryId");
            // The surgery must load first; the turn Id, the later queries and the doctor's service
            // filter all come from it.
            surgery = await repo.GetFullSurgery(surgeryId);
            turn = await repo.GetTurn(surgery.Surgery.TurnId);

            // Clinics are loaded before SetInitValues because that method selects Clinic from this
            // collection.
            Clinics.AddRange(await repo.GetClinics());
            SetInitValues(surgery, turn);
            // IsDone is derived from the stored status before the rows are added, so the check
            // boxes show Done rows as ticked.
            surgery.Services.ForEach(a => a.IsDone = a.SurgeryService.Status == SurgeryServiceStatus.Done);
            SurgeryServices.AddRange(surgery.Services);
            // Adding the receives triggers Receives_CollectionChanged, which sets the Paid values
            // of the services added just above.
            SurgeryRecevies.AddRange(surgery.Receives);
            var preSurgeryReceives = await repo.GetPreSurgeryReceives(surgery.Surgery.Id);
            PreSurgeryReceives.AddRange(preSurgeryReceives.Select((a, i) => new PreSurgeryReceiveDto { PreSurgeryTask = a, Row = i + 1 }));
            allServices.AddRange(await repo.GetServices());
            // Offers only Dr-category services that the surgery's doctor is linked to through
            // DoctorServices.
            Services.AddRange(allServices.Where(a => a.Section.Category == AkCategories.Dr && surgery.Surgery.Doctor.DoctorServices.Any(x => x.ServiceId == a.Id)));
            SetCheckListValues(surgery.Surgery.SurgeryCheckList);

            // A null or empty result leaves PostUps empty.
            var postUps = await repo.GetPostUps(surgery.Surgery.Id);
            if (postUps != null && postUps.Any())
                PostUps.AddRange(postUps);

            PreTasks.AddRange(await repo.GetSurgeryPreTasks(surgery.Surgery.Id));

            // Reached only when every awaited call above succeeds.
            IsBusy = false;
        }

        /// <summary>
        /// Copies the stored checklist into the form fields. With no checklist, the fields keep
        /// their current values.
        /// </summary>
        private void SetCheckListValues(AkSurgeryCheckList surgeryCheckList)
        {
            if (surgeryCheckList == null)
                return;
            FinancialWithdrawal = surgeryCheckList.FinancialWithdrawal;
            SubmittingTestResult = surgeryCheckList.SubmittingTestResult;
            ConfirmingTestResult = surgeryCheckList.ConfirmingTestResult;
            CTScan = surgeryCheckList.CTScan;
            Sonography = surgeryCheckList.Sonography;
            Radiology = surgeryCheckList.Radiology;
            ConsultantForm = surgeryCheckList.ConsultantForm;
            SurgicalConsentForm = surgeryCheckList.SurgicalConsentForm;
        }

        /// <summary>
        /// Copies patient, doctor, surgery and turn details into display properties. Clinics must
        /// already be filled for the Clinic lookup.
        /// </summary>
        private void SetInitValues(SurgeryDto surgery, TurnDto turn)
        {
            PatientName = surgery.Surgery.Patient.Name;
            PatientLastName = surgery.Surgery.Patient.LastName;
            PatientNationalCode = surgery.Surgery.Patient.NationalCode;
            PatientMobile = surgery.Surgery.Patient.Mobile;
            PatientTell = surgery.Surgery.Patient.Phone;
            // Stays null when the surgery's clinic is not in the loaded list, and EditSurgery then
            // refuses to save.
            Clinic = Clinics.FirstOrDefault(a => a.Id == surgery.Surgery.ClinicId);
            DoctorName = surgery.Surgery.Doctor.Name;
            SurgeryDate = surgery.Date;
            SurgeryDesc = surgery.Surgery.Desc;
            SurgeryStatus = SurgeryStatuses.FirstOrDefault(a => a.Value == surgery.Surgery.Status);
            // Only the turn's first service and first description are shown; null-conditional
            // access gives null when they are missing.
            TurnSectionName = turn.Turn.Services.FirstOrDefault()?.Service?.Section?.Name;
            TurnServiceName = turn.Turn.Services?.FirstOrDefault()?.Service.Name;
            TurnDate = turn.Date;
            TurnDesc = turn.Turn.Descs?.FirstOrDefault()?.Desc;
            TurnMode = turn.Turn.TurnType.GetDescription();
            IsCompleteCheckList = surgery.Surgery.IsCompleteCheckList;
            // A surgery with no stored time shows as zero.
            SurgeryTime = surgery.Surgery.Time != null ? surgery.Surgery.Time.GetValueOrDefault() : TimeSpan.Zero;
        }
    }
}
