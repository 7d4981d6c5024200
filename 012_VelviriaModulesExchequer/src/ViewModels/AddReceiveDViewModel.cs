/*
 * Collects one receipt entry in one of three forms (cheque, cash or Havale) and either publishes
 * it as a new article or, in edit mode, closes the dialog with the updated article or cheque. Each
 * form has its own set of bound fields. OnDialogOpened must run first: it loads leaf accounts,
 * banks, known cheque numbers and account-group links, then picks edit, new or FP mode from the
 * dialog parameters and seeds the fields. Selecting a form or changing its destination account
 * rebuilds Persons from the groups linked to that account. Picking a person starts a delayed,
 * cancellable lookup of that person's remaining balance. Each submit method validates its form,
 * builds or updates the article, then resets that form for the next entry.
 */
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Modules.Exchequer.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Exchequer.ViewModels
{
    class AddReceiveDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Token source of the latest balance lookup. Each new person selection cancels the
        /// previous source before creating a new one.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Upper date bound of the balance lookup. It is read from the "receiveDate" dialog
        /// parameter in OnDialogOpened, so it holds default(DateTime) until then.
        /// </summary>
        DateTime receiveDate;
        #region Services
        private readonly ISharedAccountService accountService;
        private readonly IExchequerService exService;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly ISharedFloatService floatService;
        #endregion
        #region Fields
        /// <summary>
        /// Each form keeps its own accounts, person, price, description, Babat index and factor
        /// UId, so values entered in one form stay in place while another form is used.
        /// </summary>
        AccountDto chequeFromAccount;
        AccountDto chequeToAccount;
        AccountDto cashFromAccount;
        AccountDto cashToAccount;
        AccountDto havaleFromAccount;
        AccountDto havaleToAccount;
        /// <summary>
        /// UId given to the next new cheque. It is seeded in OnDialogOpened and incremented after
        /// every cheque submit that does not return early.
        /// </summary>
        int chequeUId;
        FloatItemGroupDto chequePerson;
        FloatItemGroupDto cashPerson;
        FloatItemGroupDto havalePerson;
        string chequeNumber;
        string chequeDate;
        string chequeBank;
        string chequeDesc;
        string cashDesc;
        string havalePeygiri;
        string havaleDesc;
        string chequeReceiveDesc;
        /// <summary>
        /// The Babat indexes are cast to ReceiveReasons when an article is built, so they must
        /// match that enum's values.
        /// </summary>
        int chequeBabatIndex;
        int chequeFactorUId;
        int cashBabatIndex;
        int cashFactorUId;
        int havaleBabatIndex;
        int havaleFactorUId;
        decimal chequePrice;
        decimal cashPrice;
        decimal havalePrice;
        ExBanks havaleBank;
        /// <summary>
        /// True in normal edit mode and in FP mode with a "cheque" parameter. Submits then update
        /// preArticle or editedCheque and close the dialog instead of publishing a new article.
        /// </summary>
        bool isEdit;
        /// <summary>
        /// Article passed in under "receive" in edit mode. Submits modify this same object and
        /// return it under "article".
        /// </summary>
        ExReceiveArticles preArticle;
        /// <summary>
        /// Links between float groups and accounts, loaded in OnDialogOpened. SetPersons filters
        /// it, so it must be loaded before any destination account setter runs with a non-null
        /// value and reaches SetPersons.
        /// </summary>
        IEnumerable<FloatGroupAccounts> allGroupAccounts;
        /// <summary>
        /// Cheque passed under "cheque" in FP edit mode. SubmitCheque replaces it with the object
        /// returned by UpdateCheque.
        /// </summary>
        ExCheques editedCheque;
        /// <summary>
        /// Whole-number balance shown for the selected person. The lookup truncates the service
        /// value to int.
        /// </summary>
        int personRemain;
        string personName;
        /// <summary>
        /// Set when the "isFP" parameter is present. Only the cheque form stays enabled, the person
        /// picker is disabled, and cheques are written through exService directly.
        /// </summary>
        bool isFP;
        #endregion
        #region Properties
        /// <summary>
        /// Only leaf accounts, ordered by code. Lookups use First, so an account id that is missing
        /// from this list throws InvalidOperationException.
        /// </summary>
        public ObservableCollection<AccountDto> Accounts { get; set; } = new();
        /// <summary>
        /// One list shared by all three forms. SetPersons clears and refills it from the
        /// destination account of the form being rebuilt.
        /// </summary>
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();

        /// <summary>
        /// Filled from exService.GetBanks in OnDialogOpened. HavaleBank is picked from it.
        /// </summary>
        public ObservableCollection<ExBanks> Banks { get; set; } = new();

        #region General
        // ensure that cheque number is not repeated 
        List<string> allChequeNumbers = [];
        /// <summary>
        /// Tab enable flags, all true by default. DisableTabs and FP mode turn them off.
        /// </summary>
        bool isChequeEnabled = true;
        bool isCashEnabled = true;
        bool isHavaleEnabled = true;
        bool isChequePersonEnabled = true;

        /// <summary>
        /// Written only by the property-changed handler once a balance lookup finishes or is
        /// cancelled.
        /// </summary>
        public string PersonName
        {
            get { return personName; }
            set { SetProperty(ref personName, value); }
        }

        public int PersonRemain
        {
            get { return personRemain; }
            set { SetProperty(ref personRemain, value); }
        }
        /// <summary>
        /// Text stored on the article's Desc, while ChequeDesc goes on the cheque itself. The
        /// cheque setters regenerate both from the same template.
        /// </summary>
        public string ChequeReceiveDesc
        {
            get { return chequeReceiveDesc; }
            set { SetProperty(ref chequeReceiveDesc, value); }
        }
        #endregion
        #region Enabled Properties
        public bool IsChequeEnabled
        {
            get { return isChequeEnabled; }
            set { SetProperty(ref isChequeEnabled, value); }
        }
        public bool IsCashEnabled
        {
            get { return isCashEnabled; }
            set { SetProperty(ref isCashEnabled, value); }
        }
        public bool IsHavaleEnabled
        {
            get { return isHavaleEnabled; }
            set { SetProperty(ref isHavaleEnabled, value); }
        }
        public bool IsChequePersonEnabled
        {
            get { return isChequePersonEnabled; }
            set { SetProperty(ref isChequePersonEnabled, value); }
        }
        #endregion
        #region Selected Events
        bool isChequeSelected;
        /// <summary>
        /// Selecting the cheque form rebuilds Persons from ChequeToAccount. Deselecting it leaves
        /// Persons unchanged.
        /// </summary>
        public bool IsChequeSelected
        {
            get { return isChequeSelected; }
            set
            {
                SetProperty(ref isChequeSelected, value);
                if (value)
                    SetPersons(ReceiveTypes.Cheque);
            }
        }
        bool isCashSelected;
        /// <summary>
        /// Selecting rebuilds Persons from CashToAccount.
        /// </summary>
        public bool IsCashSelected
        {
            get { return isCashSelected; }
            set
            {
                SetProperty(ref isCashSelected, value);
                if (value)
                    SetPersons(ReceiveTypes.Cash);
            }
        }
        bool isHavaleSelected;
        /// <summary>
        /// Selecting rebuilds Persons from HavaleToAccount.
        /// </summary>
        public bool IsHavaleSelected
        {
            get { return isHavaleSelected; }
            set { SetProperty(ref isHavaleSelected, value);
                if (value)
                    SetPersons(ReceiveTypes.Havale);
            }
        }
        #endregion
        #region Havale Fields
        public decimal HavalePrice
        {
            get { return havalePrice; }
            set { SetProperty(ref havalePrice, value); }
        }
        public string HavaleDesc
        {
            get { return havaleDesc; }
            set { SetProperty(ref havaleDesc, value); }
        }
        /// <summary>
        /// Cast to ReceiveReasons on submit and reset to 0 afterwards.
        /// </summary>
        public int HavaleBabatIndex
        {
            get { return havaleBabatIndex; }
            set { SetProperty(ref havaleBabatIndex, value); }
        }
        public int HavaleFactorUId
        {
            get { return havaleFactorUId; }
            set { SetProperty(ref havaleFactorUId, value); }
        }
        /// <summary>
        /// Free-text value copied into the article's PeygiriNum.
        /// </summary>
        public string HavalePeygiri
        {
            get { return havalePeygiri; }
            set { SetProperty(ref havalePeygiri, value); }
        }
        public FloatItemGroupDto HavalePerson
        {
            get { return havalePerson; }
            set { SetProperty(ref havalePerson, value); }
        }
        /// <summary>
        /// Also derives HavaleFromAccount from the bank's BankAccountId. For example, a bank with
        /// BankAccountId 42 selects the Accounts entry whose Account.Id is 42. If no leaf account
        /// has that id, First throws.
        /// </summary>
        public ExBanks HavaleBank
        {
            get { return havaleBank; }
            set
            {
                SetProperty(ref havaleBank, value);
                if (value != null)
                    HavaleFromAccount = Accounts.First(a => a.Account.Id == value.BankAccountId);
                else
                    HavaleFromAccount = null;
            }
        }
        public AccountDto HavaleFromAccount
        {
            get { return havaleFromAccount; }
            set { SetProperty(ref havaleFromAccount, value); }
        }
        /// <summary>
        /// Persons is rebuilt when the Havale tab is enabled, not when it is selected. Because the
        /// flag defaults to true, the assignment in OnDialogOpened fills Persons from this account.
        /// </summary>
        public AccountDto HavaleToAccount
        {
            get { return havaleToAccount; }
            set { SetProperty(ref havaleToAccount, value); 
                if(value is not null && IsHavaleEnabled)
                {
                    SetPersons(ReceiveTypes.Havale);
                }
            }
        }
        #endregion
        #region Cash Fields
        public FloatItemGroupDto CashPerson
        {
            get { return cashPerson; }
            set { SetProperty(ref cashPerson, value); }
        }
        public string CashDesc
        {
            get { return cashDesc; }
            set { SetProperty(ref cashDesc, value); }
        }
        public int CashBabatIndex
        {
            get { return cashBabatIndex; }
            set { SetProperty(ref cashBabatIndex, value); }
        }
        public int CashFactorUId
        {
            get { return cashFactorUId; }
            set { SetProperty(ref cashFactorUId, value); }
        }
        public decimal CashPrice
        {
            get { return cashPrice; }
            set { SetProperty(ref cashPrice, value); }
        }
        public AccountDto CashFromAccount
        {
            get { return cashFromAccount; }
            set { SetProperty(ref cashFromAccount, value); }
        }
        /// <summary>
        /// Rebuilds Persons only while the cash form is selected. A default account set before any
        /// selection does not fill the list.
        /// </summary>
        public AccountDto CashToAccount
        {
            get { return cashToAccount; }
            set { SetProperty(ref cashToAccount, value);
                if(value is not null && IsCashSelected)
                {
                    SetPersons(ReceiveTypes.Cash);
                }
            }
        } 
        #endregion
        #region Cheque Fields
        public string ChequeDesc
        {
            get { return chequeDesc; }
            set { SetProperty(ref chequeDesc, value); }
        }
        /// <summary>
        /// A non-empty bank regenerates both descriptions. Clearing the bank leaves them as they
        /// are.
        /// </summary>
        public string ChequeBank
        {
            get { return chequeBank; }
            set { SetProperty(ref chequeBank, value);
                if (!string.IsNullOrEmpty(value))
                {
                    ChequeDesc = SetChequeDesc();
                    ChequeReceiveDesc = SetChequeDesc();
                }
            }
        } 

        /// <summary>
        /// Builds the description from the current ChequeNumber, ChequeBank, person name and
        /// ChequeDate. A missing person yields an empty name. ChequeDate has no setter trigger, so
        /// a new date shows up only after another cheque field changes.
        /// </summary>
        private string SetChequeDesc()
        {
            return $"دریافت  چک به شماره {ChequeNumber} بانک {ChequeBank} از {ChequePerson?.FloatItem?.Name} به سررسید {ChequeDate}";
        }

        /// <summary>
        /// Only a positive price regenerates the descriptions, so the reset to 0 leaves them
        /// untouched.
        /// </summary>
        public decimal ChequePrice
        {
            get { return chequePrice; }
            set { SetProperty(ref chequePrice, value);
                if (value > 0)
                {
                    ChequeDesc = SetChequeDesc();
                    ChequeReceiveDesc = SetChequeDesc();
                }
            }
        }

        

        public int ChequeFactorUId
        {
            get { return chequeFactorUId; }
            set { SetProperty(ref chequeFactorUId, value); }
        }
        public int ChequeBabatIndex
        {
            get { return chequeBabatIndex; }
            set { SetProperty(ref chequeBabatIndex, value); }
        }
        /// <summary>
        /// Shamsi date text in yyyy/MM/dd form. SubmitCheque parses it with PersianDateTime.Parse
        /// and shows a warning on failure.
        /// </summary>
        public string ChequeDate
        {
            get { return chequeDate; }
            set { SetProperty(ref chequeDate, value); }
        }
        /// <summary>
        /// A non-empty number regenerates both descriptions, which overwrites any text typed into
        /// them by hand.
        /// </summary>
        public string ChequeNumber
        {
            get { return chequeNumber; }
            set
            {
                SetProperty(ref chequeNumber, value);
                if (!string.IsNullOrEmpty(value))
                {
                    ChequeDesc = SetChequeDesc();
                    ChequeReceiveDesc = SetChequeDesc();
                }
            }
        }
        /// <summary>
        /// Always regenerates both descriptions, even for null. Through PropertyChanged it also
        /// starts a balance lookup when the person is not null.
        /// </summary>
        public FloatItemGroupDto ChequePerson
        {
            get { return chequePerson; }
            set
            {
                SetProperty(ref chequePerson, value);
                ChequeDesc = SetChequeDesc();
                ChequeReceiveDesc = SetChequeDesc();
            }
        }
        /// <summary>
        /// Copied into a new cheque's UId. In edit modes it comes from the existing cheque.
        /// </summary>
        public int ChequeUId
        {
            get { return chequeUId; }
            set { SetProperty(ref chequeUId, value); }
        }
        public AccountDto ChequeFromAccount
        {
            get { return chequeFromAccount; }
            set { SetProperty(ref chequeFromAccount, value); }
        }
        /// <summary>
        /// Rebuilds Persons only while the cheque form is selected.
        /// </summary>
        public AccountDto ChequeToAccount
        {
            get { return chequeToAccount; }
            set { SetProperty(ref chequeToAccount, value); 
                if (value is not null && IsChequeSelected)
                {
                    SetPersons(ReceiveTypes.Cheque);
                }
            }
        }
        #endregion
        #region SubmitCommands
        /// <summary>
        /// These commands have no CanExecute. Each submit method checks its own fields and shows a
        /// warning instead.
        /// </summary>
        public DelegateCommand SubmitChequeCommand { get; set; }
        public DelegateCommand SubmitCashCommand { get; set; }
        public DelegateCommand SubmitHavaleCommand { get; set; }
        #endregion
        #endregion
        #region Constructor
        public AddReceiveDViewModel(ISharedAccountService accountService, IExchequerService exService, IDialogService dialogService, IEventAggregator eventAggregator, ISharedFloatService floatService)
        {
            this.accountService = accountService;
            this.exService = exService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            this.floatService = floatService;

            SubmitChequeCommand = new DelegateCommand(SubmitCheque);
            SubmitCashCommand = new DelegateCommand(SubmitCash);
            SubmitHavaleCommand = new DelegateCommand(SubmitHavale);

            // Subscribing to its own PropertyChanged lets any change to one of the three person
            // properties start a balance lookup.
            PropertyChanged += AddReceiveDViewModel_PropertyChanged;
        }

        /// <summary>
        /// Only CashPerson, ChequePerson and HavalePerson changes produce a person. Any other
        /// property, or a null person, returns without touching PersonName or PersonRemain, so the
        /// previous values stay on screen.
        /// </summary>
        private async void AddReceiveDViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            FloatItems? person = null;
            if(e.PropertyName == nameof(CashPerson))
            {
                person = CashPerson?.FloatItem;
            }
            else if(e.PropertyName == nameof(ChequePerson))
            {
                person = ChequePerson?.FloatItem;

            }
            else if(e.PropertyName == nameof(HavalePerson))
            {
                person = HavalePerson?.FloatItem;
            }
            if (person is not null)
            {
                // cancel the previous task
                _cancellationTokenSource?.Cancel();
                // Cancelling the older source makes a lookup still inside its 100 ms delay throw.
                // Its handler then lands in the catch and writes an empty name and 0, and the
                // newer lookup overwrites those values when it finishes.
                _cancellationTokenSource = new CancellationTokenSource();
                var cancellationToken = _cancellationTokenSource.Token;
                // Defaults shown when the lookup is cancelled or fails.
                int remain = 0;
                string personName = string.Empty;
                try
                {
                   
                    // The 100 ms delay debounces quick changes. For example, three persons picked
                    // within 100 ms leave only the last lookup running. GetFloatRemains receives
                    // no token, so once it starts it runs to completion.
                    await Task.Run(async () =>
                    {
                        await Task.Delay(100, cancellationToken);
                        // Requests the remains of this single item from the fiscal start date in
                        // ConstValues.SaleMali.From (default DateTime if it has no value) up to
                        // receiveDate.
                        var remains = await floatService.GetFloatRemains(new FloatRequest 
                        {
                            FloatItemIds = [person.Id],
                            FromDate = ConstValues.SaleMali.From.GetValueOrDefault(),
                            UntilDate = receiveDate
                        });
                        personName = person.Name;
                        // Uses the last entry and truncates it to int: a last value of 1500.75
                        // shows as 1500, and an empty result shows as 0.
                        remain = remains.Any() ? (int)remains.Last().Value : 0;
                    }, cancellationToken);


                }
                catch (Exception)
                {
                    // Task was cancelled, ignore
                    Console.WriteLine("task cancelled");
                }

                PersonName = personName;
                PersonRemain = remain;
            }
        }

        #endregion
        #region Submit

        /// <summary>
        /// Requires both accounts, a person, a bank and a positive price. In edit mode it copies
        /// every field, including the id properties, onto preArticle and closes the dialog with it.
        /// Otherwise it publishes a new Havale article with only the navigation objects set.
        /// </summary>
        void SubmitHavale()
        {
            if (HavaleFromAccount == null || HavaleToAccount == null || HavalePerson == null || HavalePrice <= 0 || HavaleBank == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطقا مقادیر خواسته شده را تکمیل کنید");
                return;
            }
            if (isEdit)
            {
                preArticle.FloatGroup = HavalePerson.FloatGroup;
                preArticle.Person = HavalePerson.FloatItem;
                preArticle.FloatGroupId = HavalePerson.FloatGroup.Id;
                preArticle.PersonId = HavalePerson.FloatItem.Id;
                preArticle.FromAccount = HavaleFromAccount.Account;
                preArticle.FromAccountId = HavaleFromAccount.Account.Id;
                preArticle.ToAccount = HavaleToAccount.Account;
                preArticle.ToAccountId = HavaleToAccount.Account.Id;
                preArticle.Price = HavalePrice;
                preArticle.Reason = (ReceiveReasons)HavaleBabatIndex;
                preArticle.ReasonUId = HavaleFactorUId;
                preArticle.Desc = HavaleDesc;
                preArticle.BankId = HavaleBank.Id;
                preArticle.Bank = HavaleBank;
                preArticle.PeygiriNum = HavalePeygiri;
                DialogParameters parameters = new()
                {
                    { "article", preArticle }
                };
                // The caller reads the updated article from the "article" parameter of the OK
                // result.
                RequestClose.Invoke(new DialogResult(ButtonResult.OK,parameters));
            }
            else
            {
                var article = new ExReceiveArticles
                {
                    FloatGroup = HavalePerson.FloatGroup,
                    FromAccount = HavaleFromAccount.Account,
                    Person = HavalePerson.FloatItem,
                    Price = HavalePrice,
                    Reason = (ReceiveReasons)HavaleBabatIndex,
                    ReceiveType = ReceiveTypes.Havale,
                    ToAccount = HavaleToAccount.Account,
                    ReasonUId = HavaleFactorUId,
                    Desc = HavaleDesc,
                    BankId = HavaleBank.Id,
                    Bank = HavaleBank,
                    PeygiriNum = HavalePeygiri,
                };
                // Subscribers of ReceiveEvent receive the new article; the dialog stays open for
                // further entries.
                eventAggregator.GetEvent<ReceiveEvent>().Publish(article);
            }
            // reset values
            HavalePerson = null;
            // HavaleToAccount is left untouched, so consecutive entries keep the same destination.
            HavaleBabatIndex = 0;
            HavaleFactorUId = 0;
            HavalePrice = 0;
            HavalePeygiri = string.Empty;
            HavaleDesc = string.Empty;
            // Clearing the bank also clears HavaleFromAccount through the HavaleBank setter, so
            // the next entry needs a bank chosen again.
            HavaleBank = null;
        }
        /// <summary>
        /// Same flow as SubmitHavale without bank or Peygiri: validate, then either update and
        /// close in edit mode or publish a new cash article.
        /// </summary>
        void SubmitCash()
        {
            if (CashFromAccount == null || CashToAccount == null  || CashPerson == null|| CashPrice <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "لطقا مقادیر خواسته شده را تکمیل کنید");
                return;
            }
            if (isEdit)
            {
                preArticle.FloatGroup = CashPerson.FloatGroup;
                preArticle.Person = CashPerson.FloatItem;
                preArticle.FloatGroupId = CashPerson.FloatGroup.Id;
                preArticle.PersonId = CashPerson.FloatItem.Id;
                preArticle.FromAccount = CashFromAccount.Account;
                preArticle.FromAccountId = CashFromAccount.Account.Id;
                preArticle.ToAccount = CashToAccount.Account;
                preArticle.ToAccountId = CashToAccount.Account.Id;
                preArticle.Price = CashPrice;
                preArticle.Reason = (ReceiveReasons)CashBabatIndex;
                preArticle.ReasonUId = CashFactorUId;
                preArticle.Desc = CashDesc;
                DialogParameters parameters = new()
                {
                    { "article", preArticle }
                };
                RequestClose.Invoke(new DialogResult(ButtonResult.OK, parameters));
            }
            else
            {
                var article = new ExReceiveArticles
                {
                    FloatGroup = CashPerson.FloatGroup,
                    FromAccount = CashFromAccount.Account,
                    Person = CashPerson.FloatItem,
                    Price = CashPrice,
                    Reason = (ReceiveReasons)CashBabatIndex,
                    ReceiveType = ReceiveTypes.Cash,
                    ToAccount = CashToAccount.Account,
                    ReasonUId = CashFactorUId,
                    Desc = CashDesc
                };
                eventAggregator.GetEvent<ReceiveEvent>().Publish(article);
            }
            // reset values
            CashPerson = null;
            // Both cash accounts survive the reset, so the next entry reuses them.
            CashBabatIndex = 0;
            CashFactorUId = 0;
            CashPrice = 0;
            CashDesc = string.Empty;
        }
        /// <summary>
        /// Checks run in order: required fields, then the person unless in FP mode, then duplicate
        /// numbers, then the due date. After that it takes one of three paths: FP edit, non-FP
        /// edit, or a new cheque.
        /// </summary>
        async void SubmitCheque()
        {
            // check values
            if(ChequeFromAccount == null || ChequeToAccount == null ||string.IsNullOrEmpty(ChequeNumber) || string.IsNullOrEmpty(ChequeBank)|| ChequePrice <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "لطقا مقادیر خواسته شده را تکمیل کنید");
                return;
            }
            // In FP mode the person picker is disabled, so a cheque may be submitted without a
            // person.
            if(!isFP && ChequePerson == null)
            {
                dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است");
                return;
            }
            // check cheque number duplicate 
            if(allChequeNumbers.Any(a=>a.Trim().ToLower() == ChequeNumber.Trim().ToLower()))
            {
                // The duplicate match ignores case and surrounding spaces, so " A12 " matches
                // "a12". In edit mode a match is allowed only when the article's own cheque number
                // equals the entered one exactly, meaning the number was left unchanged.
                if(!isEdit || preArticle.Cheque==null ||  preArticle.Cheque.Number != ChequeNumber)
                {
                    dialogService.ShowMessageDialog("هشدار", "شماره چک تکراری است");
                    return;
                }
               
            }
            DateTime receiptDate;
            try
            {
                // Any parse exception, including one from an empty or malformed date, stops the
                // submit with a warning.
                receiptDate = PersianDateTime.Parse(ChequeDate).ToDateTime(); 
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ سررسید چک مشخص نشده است یا قابل قبول نیست");
                return;
            }
            if (isEdit)
            {
                #region for FP
                // FP edit writes the changed fields onto editedCheque and saves it through
                // UpdateCheque with both account ids. It then closes with the returned cheque
                // under "cheque" and returns before the reset below runs.
                if (isFP)
                {
                    editedCheque.BankName = ChequeBank;
                    editedCheque.Desc = ChequeDesc;
                    editedCheque.Number = ChequeNumber;
                    editedCheque.Price = ChequePrice;
                    editedCheque.ReceiptDate = receiptDate;
                    editedCheque = await exService.UpdateCheque(editedCheque, ChequeFromAccount.Account.Id,ChequeToAccount.Account.Id,true);
                    DialogParameters fpParameters = new()
                    {
                        { "cheque", editedCheque }
                    };
                    
                    RequestClose.Invoke(new DialogResult(ButtonResult.OK, fpParameters));
                    return;
                }
                #endregion
                #region for FN
                // ChequePerson is non-null here because the non-FP person check above has passed.
                preArticle.FloatGroup = ChequePerson?.FloatGroup;
                preArticle.Person = ChequePerson?.FloatItem;
                preArticle.FloatGroupId = ChequePerson.FloatGroup.Id;
                preArticle.PersonId = ChequePerson.FloatItem.Id;
                preArticle.FromAccount = ChequeFromAccount.Account;
                preArticle.FromAccountId = ChequeFromAccount.Account.Id;
                preArticle.ToAccount = ChequeToAccount.Account;
                preArticle.ToAccountId = ChequeToAccount.Account.Id;
                preArticle.Price = ChequePrice;
                preArticle.Reason = (ReceiveReasons)ChequeBabatIndex;
                preArticle.ReasonUId = ChequeFactorUId;
                preArticle.Desc = ChequeReceiveDesc;
                // The nested cheque gets the same person, group, number, price and date as the
                // article so the two stay consistent.
                preArticle.Cheque.PersonId = ChequePerson?.FloatItem?.Id;
                preArticle.Cheque.BankName = ChequeBank;
                preArticle.Cheque.Desc = ChequeDesc;
                preArticle.Cheque.FloatGroup = ChequePerson?.FloatGroup;
                preArticle.Cheque.FloatGroupId = ChequePerson?.FloatGroup?.Id;
                preArticle.Cheque.Number = ChequeNumber;
                preArticle.Cheque.Price = ChequePrice;
                preArticle.Cheque.ReceiptDate = receiptDate;
                DialogParameters parameters = new()
                {
                    { "article", preArticle }
                };
                RequestClose.Invoke(new DialogResult(ButtonResult.OK, parameters));
                #endregion
            }
            else
            {
                #region for adding new
                // Row is always 1 and UId comes from ChequeUId. Person and group ids stay null on
                // the cheque, and are 0 on the article, when no person is chosen.
                var cheque = new ExCheques
                {
                    BankName = ChequeBank,
                    Desc = ChequeDesc,
                    Number = ChequeNumber,
                    ReceiptDate = receiptDate,
                    Row =1,
                    UId = ChequeUId,
                    Price = ChequePrice,
                    PersonId = ChequePerson?.FloatItem?.Id,
                    FloatGroupId = ChequePerson?.FloatGroup?.Id
                };
                var article = new ExReceiveArticles
                {
                    Cheque = cheque,
                    FloatGroupId = ChequePerson?.FloatGroup?.Id??0,
                    FloatGroup = ChequePerson?.FloatGroup,
                    PersonId = ChequePerson?.FloatItem?.Id??0,
                    Person = ChequePerson?.FloatItem,
                    Price = ChequePrice,
                    Reason = (ReceiveReasons)ChequeBabatIndex,
                    ReasonUId = ChequeFactorUId,
                    ReceiveType = ReceiveTypes.Cheque,
                    ToAccountId = ChequeToAccount.Account.Id,
                    FromAccountId = ChequeFromAccount.Account.Id,
                    ToAccount = ChequeToAccount.Account,
                    FromAccount = ChequeFromAccount.Account,
                    Desc = ChequeReceiveDesc
                };
                // In FP mode the cheque is inserted right away. In other modes it is only
                // published with the article.
                if (isFP)
                {
                    await exService.InsertCheuqe(cheque, ChequeFromAccount.Account.Id, ChequeToAccount.Account.Id);
                }
                // Adding the number here makes a second submit of the same number in this dialog
                // fail the duplicate check.
                allChequeNumbers.Add(ChequeNumber);
                eventAggregator.GetEvent<ReceiveEvent>().Publish(article);
                #endregion
            }
            // reset values
            ChequeFactorUId++;
            // The chained assignment runs right to left. The empty values skip the regeneration in
            // the ChequeNumber and ChequeBank setters. ChequeFactorUId ends at 0.
            ChequeDate = ChequeBank = ChequeNumber = ChequeDesc =  string.Empty;
            ChequeFactorUId = 0;
            ChequePrice = 0;
            // The ChequePerson setter regenerates both descriptions from the now-empty fields, so
            // after a reset they hold the template text with blanks rather than empty strings.
            ChequePerson = null;
            // The next new cheque gets the following UId, for example 57 then 58. The edit paths
            // reach this line too, after RequestClose.
            ChequeUId++;
        }

        #endregion
        #region IDialogAware
        /// <summary>
        /// Raised with an OK result and parameters by the edit submits; Prism closes the dialog
        /// when it fires.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        public string Title => "دریافت";

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            
        }
        /// <summary>
        /// The lists are loaded before any mode setup because the account, bank and person lookups
        /// below use First or FirstOrDefault on them. This method is async void, so exceptions from
        /// these awaits are not returned to the caller.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            #region Initialization
            // The awaited response is unwrapped through its Result property to get the account
            // items.
            var accountItems = (await accountService.GetRawAccountsWithParent(true)).Result;
            // Replaces the initial empty list with the stored numbers, then appends any numbers
            // the caller passes in "currentChequeNumbers" for the duplicate check.
            allChequeNumbers = await exService.GetAllChequeNumbers();
            var currentChequeNumbers = parameters
                .GetValue<List<string>>("currentChequeNumbers");

            if(currentChequeNumbers is not null && currentChequeNumbers.Any())
            {
                allChequeNumbers.AddRange(currentChequeNumbers);
            }
            // Only accounts with no children are offered.
            Accounts.AddRange(accountItems.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a=>a.Account.Code));
            Banks.AddRange(await exService.GetBanks()); 
            #endregion
            var allSelectedAccounts = await accountService.GetAllSelectedAccounts();
            allGroupAccounts = await accountService.GetAllGroupAccounts();
            receiveDate = parameters.GetValue<DateTime>("receiveDate");
            // Normal edit mode needs "isEdit" without "isFP". FP editing is detected later from
            // the "cheque" parameter.
            if (parameters.ContainsKey("isEdit") && !parameters.ContainsKey("isFP"))
            {
                #region Edit Mode
                isEdit = true;
                preArticle = parameters.GetValue<ExReceiveArticles>("receive");
                // Selecting the form calls SetPersons while its destination account is still null,
                // so Persons starts empty. InitValues sets the account later, which fills the
                // list.
                switch (preArticle.ReceiveType)
                {
                    case ReceiveTypes.Havale:
                        IsHavaleSelected = true;
                        break;
                    case ReceiveTypes.Cash:
                        IsCashSelected = true;
                        break;
                    case ReceiveTypes.Cheque:
                        IsChequeSelected = true;
                        break;
                    default:
                        break;
                }
                // DisableTabs must run before InitValues. HavaleToAccount rebuilds Persons only
                // when the Havale tab is enabled, and at this point that is true only for a Havale
                // article.
                DisableTabs(preArticle.ReceiveType);
                InitValues(preArticle);
                #endregion
            }
            else
            {
                #region Without Edit
                #region init default accounts
                // Default accounts come from the selected-account settings. A missing setting or
                // an account outside the leaf list makes First throw. Of these assignments only
                // HavaleToAccount fills Persons, since no form is selected yet.
                ChequeFromAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.Receive_Havale_Online_AccountTo).AccountId);
                ChequeToAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.Receive_Cheque_Physical_Account).AccountId);

                CashFromAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.Receive_Cash_AccountFrom).AccountId);
                CashToAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.Receive_Cheque_Physical_Account).AccountId);

                HavaleToAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.Receive_Cheque_Physical_Account).AccountId);
                #endregion
                // A caller-supplied latest UId is incremented by one. The service value is used as
                // returned.
                if (parameters.ContainsKey("latestChequeUId"))
                {
                    ChequeUId = parameters.GetValue<int>("latestChequeUId") + 1;
                }
                else
                {
                    ChequeUId = await exService.GetLatestChequeUId();
                }
                #endregion
             }
            // Runs after either branch. It restricts the dialog to cheques, overrides
            // ChequeToAccount with the fixed-purchase repository account, and disables the person
            // picker.
            if (parameters.ContainsKey("isFP"))
            {
                #region if FP Mode
                isFP = true;
                IsCashEnabled = IsHavaleEnabled = false;
                ChequeToAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.Fixed_Purchase_Cash_Repository).AccountId);
                IsChequePersonEnabled = false;
                if (parameters.ContainsKey("cheque"))
                {
                    editedCheque = parameters.GetValue<ExCheques>("cheque");
                    isEdit = true;
                    // init values
                    ChequeUId = editedCheque.UId;
                    ChequeNumber = editedCheque.Number;
                    ChequeBank = editedCheque.BankName;
                    ChequePrice = editedCheque.Price;
                    // This replaces the ChequeDesc generated by the ChequeNumber and ChequeBank
                    // setters above, while ChequeReceiveDesc keeps the generated text.
                    ChequeDesc = editedCheque.Desc;
                    // This date string uses the Shamsi yyyy/MM/dd format, as in InitValues,
                    // because SubmitCheque parses it as a Persian date.
                    ChequeDate = editedCheque.ReceiptDate.ConvertMiladiToShamsi("yyyy/MM/dd");
                }
                #endregion
            }
        }
        /// <summary>
        /// Copies the shared article values into all three forms, then fills the accounts and
        /// type-specific fields of the article's own form.
        /// </summary>
        void InitValues(ExReceiveArticles preArticle)
        {
            CashBabatIndex = ChequeBabatIndex = HavaleBabatIndex = (int)preArticle.Reason;
            ChequeFactorUId = CashFactorUId = HavaleFactorUId = preArticle.ReasonUId;
            CashPrice = ChequePrice = HavalePrice = preArticle.Price;
            // Persons is usually still empty at this point, so this lookup gives null. Each branch
            // below looks the person up again after setting the destination account, which refills
            // Persons.
            CashPerson = ChequePerson = HavalePerson = Persons.FirstOrDefault(a => a.FloatGroup.Id == preArticle.FloatGroup.Id && a.FloatItem.Id == preArticle.Person.Id);
            ChequeReceiveDesc = CashDesc = HavaleDesc = preArticle.Desc;

            if (preArticle.ReceiveType == ReceiveTypes.Havale)
            {
                // The HavaleBank setter picks a from-account from the bank, and the next line
                // replaces it with the article's stored from-account.
                HavaleBank = Banks.First(a => a.Id == preArticle.BankId);
                HavaleFromAccount = Accounts.First(a => a.Account.Id == preArticle.FromAccount.Id);
                HavaleToAccount = Accounts.First(a => a.Account.Id == preArticle.ToAccount.Id);
                HavalePerson = Persons.FirstOrDefault(a => a.FloatGroup.Id == preArticle.FloatGroup.Id && a.FloatItem.Id == preArticle.Person.Id);
                HavalePeygiri = preArticle.PeygiriNum;
            }
            else if(preArticle.ReceiveType == ReceiveTypes.Cash)
            {
                // Setting CashToAccount while the cash form is selected refills Persons before
                // CashPerson is looked up.
                CashToAccount = Accounts.First(a => a.Account.Id == preArticle.ToAccount.Id);
                CashFromAccount = Accounts.First(a => a.Account.Id == preArticle.FromAccount.Id);
                CashPerson = Persons.FirstOrDefault(a => a.FloatGroup.Id == preArticle.FloatGroup.Id && a.FloatItem.Id == preArticle.Person.Id);
            }
            else if(preArticle.ReceiveType == ReceiveTypes.Cheque)
            {
                ChequeFromAccount = Accounts.First(a => a.Account.Id == preArticle.FromAccount.Id);
                ChequeToAccount = Accounts.First(a => a.Account.Id == preArticle.ToAccount.Id);
                ChequeUId = preArticle.Cheque.UId;
                ChequeNumber = preArticle.Cheque.Number;
                // Converted to the Shamsi text form that SubmitCheque parses.
                ChequeDate = preArticle.Cheque.ReceiptDate.ConvertMiladiToShamsi("yyyy/MM/dd");  
                ChequeBank = preArticle.Cheque.BankName;
                ChequeDesc = preArticle.Cheque.Desc;
                // The ChequePerson setter regenerates both descriptions, so the stored ChequeDesc
                // and article Desc assigned above are replaced with text built from the loaded
                // number, bank, person and date.
                ChequePerson = Persons.FirstOrDefault(a => a.FloatGroup.Id == preArticle.FloatGroup.Id && a.FloatItem.Id == preArticle.Person.Id);
            }
        }

        #endregion
        #region Helper Methods
        /// <summary>
        /// All three tabs are disabled first, then only the matching one is enabled again. An
        /// unknown type leaves every tab disabled.
        /// </summary>
        void DisableTabs(ReceiveTypes receiveType)
        {
            IsCashEnabled = IsChequeEnabled = IsHavaleEnabled = false;
            switch (receiveType)
            {
                case ReceiveTypes.Havale:
                    IsHavaleEnabled = true;
                    break;
                case ReceiveTypes.Cash:
                    IsCashEnabled = true;
                    break;
                case ReceiveTypes.Cheque:
                    IsChequeEnabled = true;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Clears Persons first, so a null destination account leaves the list empty. Otherwise it
        /// takes every Person-type group linked to that account, flattens their item groups into
        /// DTOs, and removes duplicates using FloatItemGroupDto's equality.
        /// </summary>
        void SetPersons(ReceiveTypes receiveType)
        {
            Persons.Clear();
            var affectedAccount = GetAffectedAccount(receiveType);
            if(affectedAccount is not null)
            {
                var persons = allGroupAccounts
                    .Where(a => a.FloatGroup.FloatType == FloatTypes.Person && a.AccountId == affectedAccount.Account.Id)
                    .Select(a=>a.FloatGroup)
                    .SelectMany(a=>a.ItemGroups);
                Persons.AddRange(persons.Select(a=>new FloatItemGroupDto
                {
                    FloatGroup = a.FloatGroup,
                    FloatItem = a.FloatItem
                }).Distinct());
                   
            }
        }
        /// <summary>
        /// Returns the destination account of the given form, since persons are tied to the account
        /// that receives the money. Any other type gives null.
        /// </summary>
        AccountDto? GetAffectedAccount(ReceiveTypes receiveType)
        {
            switch (receiveType)
            {
                case ReceiveTypes.Havale:
                    return HavaleToAccount;

                case ReceiveTypes.Cash:
                    return CashToAccount;


                case ReceiveTypes.Cheque:
                    return ChequeToAccount;
            }
            return null;
        }
        #endregion
    }
}
