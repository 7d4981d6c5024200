/*
 * Backs a Prism dialog that builds one payment article in one of four forms: cheque, cash, Havale
 * or received cheque. OnDialogOpened loads leaf accounts, banks, used cheque numbers, group
 * accounts and received cheques, then either restores an existing article for editing or presets
 * the default target accounts. Selecting a tab or changing its target account calls SetPersons,
 * which refills the single Persons list that all tabs share. Each submit command validates its
 * tab. In edit mode it writes the values back and closes the dialog; otherwise it publishes a new
 * article through PaymentEvent and clears the tab so another can be entered. When the "isFP"
 * parameter is present, the cheque path also inserts or updates the cheque through
 * IExchequerService.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using ChequeDto = Velviria.Modules.Exchequer.Data.Models.Dtos.ChequeDto;
using Velviria.Modules.Exchequer.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Velviria.Modules.Exchequer.ViewModels
{
    /// <summary>
    /// Implements IDialogAware, so the dialog service passes the opening parameters to
    /// OnDialogOpened and closes the dialog when RequestClose is raised.
    /// </summary>
    internal class AddPaymentDViewModel : BindableBase, IDialogAware
    {
        #region MemberVariables

        /// <summary>
        /// The four services are injected once through the constructor and are used both while
        /// loading and while submitting.
        /// </summary>
        private readonly ISharedAccountService accountService;
        private readonly IExchequerService exService;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Each payment type keeps its own pair of from and to accounts. The to account of a tab
        /// decides which persons SetPersons offers for that tab.
        /// </summary>
        private AccountDto? chequeFromAccount;
        private AccountDto? chequeToAccount;
        private AccountDto? cashFromAccount;
        private AccountDto? cashToAccount;
        private AccountDto? havaleFromAccount;
        private AccountDto? havaleToAccount;
        private AccountDto? receivedChequeToAccount;
        private AccountDto? receivedChequeFromAccount;
        /// <summary>
        /// Running UId for new cheques. It is set on opening and incremented after each cheque
        /// submit, so consecutive cheques get consecutive values.
        /// </summary>
        private int chequeUId;
        private FloatItemGroupDto? chequePerson;
        private FloatItemGroupDto? cashPerson;
        private FloatItemGroupDto? havalePerson;
        private FloatItemGroupDto? receivedChequePerson;
        private string? chequeNumber;
        private string? chequeDate;
        private string? chequeDesc;
        private string? cashDesc;
        private string? havaleDesc;
        private string? havalePeygiri;
        private string? chequePaymentDesc;
        private string? receivedChequeDesc;
        /// <summary>
        /// The BabatIndex fields are cast to PaymentReasons on submit, and the FactorUId fields
        /// become the article's ReasonUId.
        /// </summary>
        private int chequeBabatIndex;
        private int chequeFactorUId;
        private int cashBabatIndex;
        private int cashFactorUId;
        private int havaleBabatIndex;
        private int havaleFactorUId;
        private int receivedChequeBabatIndex;
        private int receivedChequeFactorUId;
        private decimal chequePrice;
        private decimal cashPrice;
        private decimal havalePrice;
        private ExBanks? bank;
        private ExBanks? havaleBank;
        /// <summary>
        /// Cheque numbers that count as used. They come from the service, from the caller's
        /// "preCheckNumbers" parameter and from cheques submitted in this dialog. The CheckNotebook
        /// handler leaves these numbers out of CheckNumbers.
        /// </summary>
        private List<string> checkNumbers = new();
        /// <summary>
        /// When true, the submit paths write into preArticle or editedCheque and close the dialog
        /// instead of publishing a new article.
        /// </summary>
        private bool isEdit;
        private bool isChequeSelected;
        private bool isCashSelected;
        private bool isFromReceiveSelected;
        private bool isHavaleSelected;
        /// <summary>
        /// Set only on the non-isFP edit path, from the "payment" parameter. Every isEdit branch
        /// except the isFP cheque branch dereferences it.
        /// </summary>
        private ExPaymentArticles? preArticle;
        /// <summary>
        /// Assigned in OnDialogOpened before that method sets any target account, and read by
        /// SetPersons on every refill.
        /// </summary>
        private IEnumerable<FloatGroupAccounts>? allGroupAccounts;
        /// <summary>
        /// The cheque passed in the "cheque" parameter in isFP mode. It is replaced by the
        /// service's result after an update.
        /// </summary>
        private ExCheques? editedCheque;
        private ChequeDto? receivedCheque;
        /// <summary>
        /// The tab flags start as true. DisableTabs and the isFP setup turn them off.
        /// </summary>
        private bool isFromReceiveEnabled = true;
        private bool isHavalePersonEnabled;
        private bool isReceivedChequePersonEnabled = true;
        private bool isChequeEnabled = true;
        private bool isCashEnabled = true;
        private bool isChequePersonEnabled = true;
        private bool isHavaleEnabled = true;
        private NotebookDto? checkNotebook;
        private string? checkReason;
        /// <summary>
        /// Set when the "isFP" parameter is present. It switches the cheque path to the service
        /// calls and skips the person check.
        /// </summary>
        private bool isFP;

        #endregion MemberVariables

        #region Properties

        /// <summary>
        /// Holds only accounts without children, sorted by code. Every lookup below uses First, so
        /// an account id that is not in this list throws InvalidOperationException.
        /// </summary>
        public ObservableCollection<AccountDto> Accounts { get; set; } = new();
        /// <summary>
        /// One list shared by all four tabs and rebuilt by SetPersons for whichever tab was
        /// selected or retargeted last.
        /// </summary>
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();
        public ObservableCollection<ExBanks> Banks { get; set; } = new();
        public ObservableCollection<ChequeDto> ReceivedCheques { get; set; } = new();
        public ObservableCollection<NotebookDto> CheckNotebooks { get; set; } = new();
        /// <summary>
        /// The free page numbers of the selected notebook, ordered by page. It is rebuilt whenever
        /// CheckNotebook changes to a non-null value.
        /// </summary>
        public ObservableCollection<string> CheckNumbers { get; set; } = new();

        public string? CheckReason {
            get { return checkReason; }
            set { SetProperty(ref checkReason, value); }
        }

        public NotebookDto? CheckNotebook {
            get { return checkNotebook; }
            set { SetProperty(ref checkNotebook, value); }
        }

        public bool IsHavalePersonEnabled {
            get { return isHavalePersonEnabled; }
            set { SetProperty(ref isHavalePersonEnabled, value); }
        }

        public string? ReceivedChequeDesc {
            get { return receivedChequeDesc; }
            set { SetProperty(ref receivedChequeDesc, value); }
        }

        public int ReceivedChequeBabatIndex {
            get { return receivedChequeBabatIndex; }
            set { SetProperty(ref receivedChequeBabatIndex, value); }
        }

        public int ReceivedChequeFactorUId {
            get { return receivedChequeFactorUId; }
            set { SetProperty(ref receivedChequeFactorUId, value); }
        }

        public AccountDto? ReceivedChequeFromAccount {
            get { return receivedChequeFromAccount; }
            set { SetProperty(ref receivedChequeFromAccount, value); }
        }

        /// <summary>
        /// Outside edit mode, picking a cheque whose status is not ReceivedCheques shows a warning,
        /// and the value is still stored. The from account is taken from the cheque's status entry
        /// with the lowest Row. If that entry is missing or its account is not in Accounts, the
        /// from account becomes null.
        /// </summary>
        public ChequeDto? ReceivedCheque {
            get { return receivedCheque; }
            set {
                if (value != null && !isEdit && value.ChequeStatus != ChequeStatuses.ReceivedCheques)
                    dialogService.ShowMessageDialog("هشدار", "فقط چک های در وضعیت دریافت می توانند پرداخت شوند");
                SetProperty(ref receivedCheque, value);
                if (value != null) {
                    ReceivedChequeFromAccount = Accounts.FirstOrDefault(a => a.Account.Id == value.Cheque.ChequeStatuses.OrderBy(i => i.Row).FirstOrDefault()?.AccountId);
                    return;
                }
                ReceivedChequeFromAccount = null;
            }
        }

        /// <summary>
        /// Refills Persons only while the received-cheque tab is selected, so presetting it on
        /// opening does not disturb another tab's list.
        /// </summary>
        public AccountDto? ReceivedChequeToAccount {
            get { return receivedChequeToAccount; }
            set {
                SetProperty(ref receivedChequeToAccount, value);
                if (value != null && IsFromReceiveSelected)
                    SetPersons(PaymentTypes.ReceivedCheques);
            }
        }

        /// <summary>
        /// Selecting the tab rebuilds Persons for ReceivedChequeToAccount. Deselecting leaves the
        /// list as it is.
        /// </summary>
        public bool IsFromReceiveSelected {
            get { return isFromReceiveSelected; }
            set {
                SetProperty(ref isFromReceiveSelected, value);
                if (value)
                    SetPersons(PaymentTypes.ReceivedCheques);
            }
        }

        public bool IsFromReceiveEnabled {
            get { return isFromReceiveEnabled; }
            set { SetProperty(ref isFromReceiveEnabled, value); }
        }

        /// <summary>
        /// Selecting the tab rebuilds Persons from HavaleToAccount.
        /// </summary>
        public bool IsHavaleSelected {
            get { return isHavaleSelected; }
            set {
                SetProperty(ref isHavaleSelected, value);
                if (value)
                    SetPersons(PaymentTypes.Havale);
            }
        }

        public string? HavaleDesc {
            get { return havaleDesc; }
            set { SetProperty(ref havaleDesc, value); }
        }

        public string? HavalePeygiri {
            get { return havalePeygiri; }
            set { SetProperty(ref havalePeygiri, value); }
        }

        public int HavaleFactorUId {
            get { return havaleFactorUId; }
            set { SetProperty(ref havaleFactorUId, value); }
        }

        public int HavaleBabatIndex {
            get { return havaleBabatIndex; }
            set { SetProperty(ref havaleBabatIndex, value); }
        }

        public string? ChequePaymentDesc {
            get { return chequePaymentDesc; }
            set { SetProperty(ref chequePaymentDesc, value); }
        }

        public bool IsChequeEnabled {
            get { return isChequeEnabled; }
            set { SetProperty(ref isChequeEnabled, value); }
        }

        public bool IsCashEnabled {
            get { return isCashEnabled; }
            set { SetProperty(ref isCashEnabled, value); }
        }

        public bool IsHavaleEnabled {
            get { return isHavaleEnabled; }
            set { SetProperty(ref isHavaleEnabled, value); }
        }

        public bool IsReceivedChequePersonEnabled {
            get { return isReceivedChequePersonEnabled; }
            set { SetProperty(ref isReceivedChequePersonEnabled, value); }
        }

        public bool IsChequePersonEnabled {
            get { return isChequePersonEnabled; }
            set { SetProperty(ref isChequePersonEnabled, value); }
        }

        /// <summary>
        /// Selecting the tab rebuilds Persons from ChequeToAccount.
        /// </summary>
        public bool IsChequeSelected {
            get { return isChequeSelected; }
            set {
                SetProperty(ref isChequeSelected, value);
                if (value)
                    SetPersons(PaymentTypes.Cheque);
            }
        }

        /// <summary>
        /// Selecting the tab rebuilds Persons from CashToAccount.
        /// </summary>
        public bool IsCashSelected {
            get { return isCashSelected; }
            set {
                SetProperty(ref isCashSelected, value);
                if (value)
                    SetPersons(PaymentTypes.Cash);
            }
        }

        /// <summary>
        /// SetProperty raises PropertyChanged first, so the handler rebuilds CheckNotebooks before
        /// the from account is set. The from account is the account whose id equals the bank's
        /// PayableAccountId, and First throws if there is none. Both cheque descriptions are then
        /// rebuilt from the new bank name.
        /// </summary>
        public ExBanks? Bank {
            get { return bank; }
            set {
                SetProperty(ref bank, value);
                if (value != null) {
                    ChequeFromAccount = Accounts.First(a => a.Account.Id == value.PayableAccountId);
                    ChequeDesc = SetChequeDesc();
                    ChequePaymentDesc = SetChequeDesc();
                    return;
                }
                ChequeFromAccount = null;
            }
        }

        public FloatItemGroupDto? CashPerson {
            get { return cashPerson; }
            set { SetProperty(ref cashPerson, value); }
        }

        public string? CashDesc {
            get { return cashDesc; }
            set { SetProperty(ref cashDesc, value); }
        }

        public int CashBabatIndex {
            get { return cashBabatIndex; }
            set { SetProperty(ref cashBabatIndex, value); }
        }

        public int CashFactorUId {
            get { return cashFactorUId; }
            set { SetProperty(ref cashFactorUId, value); }
        }

        public decimal CashPrice {
            get { return cashPrice; }
            set { SetProperty(ref cashPrice, value); }
        }

        public AccountDto? CashFromAccount {
            get { return cashFromAccount; }
            set { SetProperty(ref cashFromAccount, value); }
        }

        /// <summary>
        /// Refills Persons only while the cash tab is selected.
        /// </summary>
        public AccountDto? CashToAccount {
            get { return cashToAccount; }
            set {
                SetProperty(ref cashToAccount, value);
                if (value != null && IsCashSelected)
                    SetPersons(PaymentTypes.Cash);
            }
        }

        /// <summary>
        /// The Havale from account comes from the bank's BankAccountId, unlike the cheque tab,
        /// which uses PayableAccountId. Clearing the bank clears the from account.
        /// </summary>
        public ExBanks? HavaleBank {
            get { return havaleBank; }
            set {
                SetProperty(ref havaleBank, value);
                if (value != null) {
                    HavaleFromAccount = Accounts.First(a => a.Account.Id == value.BankAccountId);
                    return;
                }
                HavaleFromAccount = null;
            }
        }

        public AccountDto? HavaleFromAccount {
            get { return havaleFromAccount; }
            set { SetProperty(ref havaleFromAccount, value); }
        }

        /// <summary>
        /// Refills Persons when a value is set while IsHavaleEnabled is true.
        /// </summary>
        public AccountDto? HavaleToAccount {
            get { return havaleToAccount; }
            set {
                SetProperty(ref havaleToAccount, value);
                if (value != null && IsHavaleEnabled)
                    SetPersons(PaymentTypes.Havale);
            }
        }

        public FloatItemGroupDto? HavalePerson {
            get { return havalePerson; }
            set { SetProperty(ref havalePerson, value); }
        }

        public string? ChequeDesc {
            get { return chequeDesc; }
            set { SetProperty(ref chequeDesc, value); }
        }

        /// <summary>
        /// Builds the cheque text from price, number, bank name and person name. Any null part
        /// becomes empty in the interpolation. For example, price 1500000, number "101" and no
        /// person give a text with "1500000", "101", the bank name and an empty person slot.
        /// </summary>
        private string? SetChequeDesc() => $"پرداخت {ChequePrice} ریال چک به شماره {ChequeNumber} بانک {Bank?.Name} از {ChequePerson?.FloatItem?.Name}";

        /// <summary>
        /// Only a positive price rebuilds the descriptions, so the reset to 0 after a submit does
        /// not rebuild them.
        /// </summary>
        public decimal ChequePrice {
            get { return chequePrice; }
            set {
                SetProperty(ref chequePrice, value);
                if (value > 0) {
                    ChequeDesc = SetChequeDesc();
                    ChequePaymentDesc = SetChequeDesc();
                }
            }
        }

        public decimal HavalePrice {
            get { return havalePrice; }
            set { SetProperty(ref havalePrice, value); }
        }

        public int ChequeFactorUId {
            get { return chequeFactorUId; }
            set { SetProperty(ref chequeFactorUId, value); }
        }

        public int ChequeBabatIndex {
            get { return chequeBabatIndex; }
            set { SetProperty(ref chequeBabatIndex, value); }
        }

        public string? ChequeDate {
            get { return chequeDate; }
            set { SetProperty(ref chequeDate, value); }
        }

        /// <summary>
        /// An empty or null number leaves the descriptions unchanged. Any other number rebuilds
        /// both.
        /// </summary>
        public string? ChequeNumber {
            get { return chequeNumber; }
            set {
                SetProperty(ref chequeNumber, value);
                if (!string.IsNullOrEmpty(value)) {
                    ChequeDesc = SetChequeDesc();
                    ChequePaymentDesc = SetChequeDesc();
                }
            }
        }

        /// <summary>
        /// Rebuilds both descriptions on every assignment, null included, so a person chosen after
        /// the descriptions were typed replaces the typed text.
        /// </summary>
        public FloatItemGroupDto? ChequePerson {
            get { return chequePerson; }
            set {
                SetProperty(ref chequePerson, value);
                ChequeDesc = SetChequeDesc();
                ChequePaymentDesc = SetChequeDesc();
            }
        }

        public FloatItemGroupDto? ReceivedChequePerson {
            get { return receivedChequePerson; }
            set { SetProperty(ref receivedChequePerson, value); }
        }

        public int ChequeUId {
            get { return chequeUId; }
            set { SetProperty(ref chequeUId, value); }
        }

        public AccountDto? ChequeFromAccount {
            get { return chequeFromAccount; }
            set { SetProperty(ref chequeFromAccount, value); }
        }

        /// <summary>
        /// Refills Persons only while the cheque tab is selected.
        /// </summary>
        public AccountDto? ChequeToAccount {
            get { return chequeToAccount; }
            set {
                SetProperty(ref chequeToAccount, value);
                if (value != null && IsChequeSelected)
                    SetPersons(PaymentTypes.Cheque);
            }
        }

        /// <summary>
        /// Each tab has its own submit command. The commands have no CanExecute, so validation
        /// happens inside each handler.
        /// </summary>
        public DelegateCommand SubmitChequeCommand { get; set; }

        public DelegateCommand SubmitCashCommand { get; set; }

        public DelegateCommand SubmitHavaleCommand { get; set; }

        public DelegateCommand SubmitReceivedChequeCommand { get; set; }

        #endregion Properties

        public string Title => "پرداخت";

        /// <summary>
        /// Raised with ButtonResult.Yes only by the edit paths, which return the changed article or
        /// cheque. New articles leave the dialog open.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The view model subscribes to its own PropertyChanged so that changes to Bank and
        /// CheckNotebook cascade into the notebook and number lists.
        /// </summary>
        public AddPaymentDViewModel(ISharedAccountService accountService, IExchequerService exService, IDialogService dialogService, IEventAggregator eventAggregator)
        {
            this.accountService = accountService;
            this.exService = exService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            SubmitChequeCommand = new DelegateCommand(SubmitCheque);
            SubmitCashCommand = new DelegateCommand(SubmitCash);
            SubmitHavaleCommand = new DelegateCommand(SubmitHavale);
            SubmitReceivedChequeCommand = new DelegateCommand(SubmitReceivedCheque);
            PropertyChanged += AddPaymentDViewModel_PropertyChanged;
        }

        /// <summary>
        /// Reacts to two properties and can re-enter itself: a Bank change sets CheckNotebook to
        /// null, which raises the event again, but the null check skips the number rebuild.
        /// </summary>
        private void AddPaymentDViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CheckNotebook) && CheckNotebook is not null) {
                CheckNumbers.Clear();
                // Pages are ordered by Page, and numbers already in checkNumbers are dropped. For
                // example, pages "101", "102" and "103" with "101" used give "102" and "103", and
                // ChequeNumber becomes "102". If every page is used, ChequeNumber becomes empty.
                CheckNumbers.AddRange(CheckNotebook?.Notebook?.Pages?.OrderBy(a => a.Page).Select(a => a.Number).ToList()?.Where(a => !checkNumbers.Contains(a)));
                ChequeNumber = CheckNumbers.FirstOrDefault() ?? string.Empty;
            }
            if (e.PropertyName == nameof(Bank) && Bank is not null) {
                CheckNotebooks.Clear();
                CheckNotebook = null;
                // Notebooks are wrapped with a 1-based Row, because ++i turns index 0 into 1.
                CheckNotebooks.AddRange(Bank.Notebooks.Select((a, i) => new NotebookDto { Notebook = a, Row = ++i }));
            }
        }

        /// <summary>
        /// The person is required only while IsReceivedChequePersonEnabled is true, which
        /// SetPersons sets when the target account has customers. The price comes from the chosen
        /// cheque, and it must be positive.
        /// </summary>
        private void SubmitReceivedCheque()
        {
            if (ReceivedCheque == null || ReceivedChequeToAccount == null || (IsReceivedChequePersonEnabled && ReceivedChequePerson == null) || ReceivedCheque.Cheque.Price <= 0 || ReceivedChequeFromAccount == null) {
                dialogService.ShowMessageDialog("هشدار", "لطقا مقادیر خواسته شده را تکمیل کنید");
                return;
            }
            // The edit path writes both the navigation properties and their ids onto the existing
            // article, then returns it to the caller under "article".
            if (isEdit) {
                preArticle.FloatGroup = ReceivedChequePerson?.FloatGroup;
                preArticle.Person = ReceivedChequePerson?.FloatItem;
                preArticle.FloatGroupId = ReceivedChequePerson?.FloatGroup?.Id;
                preArticle.PersonId = ReceivedChequePerson?.FloatItem?.Id;
                preArticle.FromAccount = ReceivedChequeFromAccount.Account;
                preArticle.FromAccountId = ReceivedChequeFromAccount.Account.Id;
                preArticle.ToAccount = ReceivedChequeToAccount.Account;
                preArticle.ToAccountId = ReceivedChequeToAccount.Account.Id;
                preArticle.Price = ReceivedCheque.Cheque.Price;
                preArticle.Reason = (PaymentReasons)ReceivedChequeBabatIndex;
                preArticle.ReasonUId = ReceivedChequeFactorUId;
                preArticle.Desc = ReceivedChequeDesc;
                preArticle.ReceivedChequeId = ReceivedCheque.Cheque.Id;
                preArticle.ReceivedCheque = ReceivedCheque.Cheque;
                DialogParameters parameters = new() { { "article", preArticle } };
                RequestClose(new DialogResult(ButtonResult.Yes, parameters));
                return;
            }
            // A new article takes the price and the cheque straight from the selected received
            // cheque.
            var article = new ExPaymentArticles {
                FloatGroup = ReceivedChequePerson?.FloatGroup,
                FromAccount = ReceivedChequeFromAccount.Account,
                Person = ReceivedChequePerson?.FloatItem,
                Price = ReceivedCheque.Cheque.Price,
                Reason = (PaymentReasons)ReceivedChequeBabatIndex,
                PaymentType = PaymentTypes.ReceivedCheques,
                ToAccount = ReceivedChequeToAccount.Account,
                ReasonUId = ReceivedChequeFactorUId,
                Desc = ReceivedChequeDesc,
                ReceivedChequeId = ReceivedCheque.Cheque.Id,
                ReceivedCheque = ReceivedCheque.Cheque,
            };
            // The reset runs before publishing, but the article already holds the values it needs.
            // Clearing ReceivedCheque also clears ReceivedChequeFromAccount through its setter,
            // while the to account is kept for the next entry.
            ReceivedCheque = null;
            ReceivedChequePerson = null;
            ReceivedChequeBabatIndex = 0;
            ReceivedChequeDesc = string.Empty;
            eventAggregator.GetEvent<PaymentEvent>().Publish(article);
        }

        /// <summary>
        /// Validation has two stages: accounts, price and bank come first, then the person, which
        /// is required only while IsHavalePersonEnabled is true.
        /// </summary>
        private void SubmitHavale()
        {
            if (HavaleFromAccount == null || HavaleToAccount == null || HavalePrice <= 0 || HavaleBank == null) {
                dialogService.ShowMessageDialog("هشدار", "لطقا مقادیر خواسته شده را تکمیل کنید");
                return;
            }
            if (IsHavalePersonEnabled && HavalePerson == null) {
                dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است");
                return;
            }
            if (isEdit) {
                preArticle.FloatGroup = HavalePerson?.FloatGroup;
                preArticle.Person = HavalePerson?.FloatItem;
                preArticle.FloatGroupId = HavalePerson?.FloatGroup?.Id;
                preArticle.PersonId = HavalePerson?.FloatItem?.Id;
                preArticle.FromAccount = HavaleFromAccount.Account;
                preArticle.FromAccountId = HavaleFromAccount.Account.Id;
                preArticle.ToAccount = HavaleToAccount.Account;
                preArticle.ToAccountId = HavaleToAccount.Account.Id;
                preArticle.Price = HavalePrice;
                preArticle.Reason = (PaymentReasons)HavaleBabatIndex;
                preArticle.ReasonUId = HavaleFactorUId;
                preArticle.Desc = HavaleDesc;
                // The bank and the Peygiri text are Havale-specific and are carried on the article
                // next to the common fields.
                preArticle.BankId = HavaleBank.Id;
                preArticle.Bank = HavaleBank;
                preArticle.PeygiriNum = HavalePeygiri;
                DialogParameters parameters = new() { { "article", preArticle } };
                RequestClose(new DialogResult(ButtonResult.Yes, parameters));
            }
            else {
                var article = new ExPaymentArticles {
                    FloatGroup = HavalePerson?.FloatGroup,
                    FromAccount = HavaleFromAccount.Account,
                    Person = HavalePerson?.FloatItem,
                    Price = HavalePrice,
                    Reason = (PaymentReasons)HavaleBabatIndex,
                    PaymentType = PaymentTypes.Havale,
                    ToAccount = HavaleToAccount.Account,
                    ReasonUId = HavaleFactorUId,
                    Desc = HavaleDesc,
                    BankId = HavaleBank.Id,
                    Bank = HavaleBank,
                    PeygiriNum = HavalePeygiri,
                };
                eventAggregator.GetEvent<PaymentEvent>().Publish(article);
            }
            // The reset runs after both branches, including after RequestClose in edit mode. The
            // accounts are kept.
            HavalePerson = null;
            HavaleBabatIndex = 0;
            HavaleFactorUId = 0;
            HavalePrice = 0;
            HavalePeygiri = string.Empty;
            HavaleDesc = string.Empty;
            HavaleBank = null;
        }

        /// <summary>
        /// Unlike the other tabs, cash always requires a person, and the edit branch reads
        /// CashPerson.FloatGroup.Id without a null check.
        /// </summary>
        private void SubmitCash()
        {
            if (CashFromAccount == null || CashToAccount == null || CashPerson == null || CashPrice <= 0) {
                dialogService.ShowMessageDialog("هشدار", "لطقا مقادیر خواسته شده را تکمیل کنید");
                return;
            }
            if (isEdit) {
                preArticle.FloatGroup = CashPerson.FloatGroup;
                preArticle.Person = CashPerson.FloatItem;
                preArticle.FloatGroupId = CashPerson.FloatGroup.Id;
                preArticle.PersonId = CashPerson.FloatItem.Id;
                preArticle.FromAccount = CashFromAccount.Account;
                preArticle.FromAccountId = CashFromAccount.Account.Id;
                preArticle.ToAccount = CashToAccount.Account;
                preArticle.ToAccountId = CashToAccount.Account.Id;
                preArticle.Price = CashPrice;
                preArticle.Reason = (PaymentReasons)CashBabatIndex;
                preArticle.ReasonUId = CashFactorUId;
                preArticle.Desc = CashDesc;
                DialogParameters parameters = new() { { "article", preArticle } };
                RequestClose(new DialogResult(ButtonResult.Yes, parameters));
            }
            else {
                var article = new ExPaymentArticles() {
                    FloatGroup = CashPerson.FloatGroup,
                    FromAccount = CashFromAccount.Account,
                    Person = CashPerson.FloatItem,
                    Price = CashPrice,
                    Reason = (PaymentReasons)CashBabatIndex,
                    PaymentType = PaymentTypes.Cash,
                    ToAccount = CashToAccount.Account,
                    ReasonUId = CashFactorUId,
                    Desc = CashDesc
                };
                eventAggregator.GetEvent<PaymentEvent>().Publish(article);
            }
            // Only the entry fields are cleared. Both cash accounts stay selected for the next
            // article.
            CashPerson = null;
            CashBabatIndex = 0;
            CashFactorUId = 0;
            CashPrice = 0;
            CashDesc = string.Empty;
        }

        /// <summary>
        /// Runs as async void, so an exception from the awaited service calls is not caught here.
        /// Checks run in this order: required fields, then the person (skipped in isFP mode), then
        /// the date.
        /// </summary>
        private async void SubmitCheque()
        {
            if (ChequeFromAccount == null || ChequeToAccount == null || string.IsNullOrEmpty(ChequeNumber) || Bank == null || ChequePrice <= 0) {
                dialogService.ShowMessageDialog("هشدار", "لطقا مقادیر خواسته شده را تکمیل کنید");
                return;
            }
            if (!isFP && IsChequePersonEnabled == true && ChequePerson == null) {
                dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است");
                return;
            }
            DateTime chequeDate;
            try {
                // Parse failure or a null date ends up in the catch block and shows the message.
                chequeDate = PersianDateTime.Parse(ChequeDate)!.ToDateTime();
            }
            catch {
                dialogService.ShowMessageDialog("هشدار", "تاریخ سررسید چک مشخص نشده است یا قابل قبول نیست");
                return;
            }
            if (isEdit) {
                // An isFP edit updates the cheque through the service, returns the updated cheque
                // under "cheque" and returns before the reset below.
                if (isFP) {
                    editedCheque.BankName = Bank.Name;
                    editedCheque.Desc = ChequeDesc;
                    editedCheque.Reason = CheckReason;
                    editedCheque.Number = ChequeNumber;
                    editedCheque.Price = ChequePrice;
                    editedCheque.ReceiptDate = chequeDate;
                    editedCheque.BankId = Bank.Id;
                    editedCheque.Bank = Bank;
                    editedCheque = await exService.UpdateCheque(editedCheque, ChequeFromAccount.Account.Id, ChequeToAccount.Account.Id, false);
                    DialogParameters parameters = new() { { "cheque", editedCheque } };
                    RequestClose(new DialogResult(ButtonResult.Yes, parameters));
                    return;
                }
                else {
                    preArticle.FloatGroup = ChequePerson?.FloatGroup;
                    preArticle.Person = ChequePerson?.FloatItem;
                    preArticle.FloatGroupId = ChequePerson?.FloatGroup?.Id;
                    preArticle.PersonId = ChequePerson?.FloatItem?.Id;
                    preArticle.FromAccount = ChequeFromAccount.Account;
                    preArticle.FromAccountId = ChequeFromAccount.Account.Id;
                    preArticle.ToAccount = ChequeToAccount.Account;
                    preArticle.ToAccountId = ChequeToAccount.Account.Id;
                    preArticle.Price = ChequePrice;
                    preArticle.Reason = (PaymentReasons)ChequeBabatIndex;
                    preArticle.ReasonUId = ChequeFactorUId;
                    preArticle.Desc = ChequePaymentDesc;
                    preArticle.Cheque.PersonId = ChequePerson?.FloatItem?.Id;
                    preArticle.Cheque.BankName = Bank.Name;
                    preArticle.Cheque.Desc = ChequeDesc;
                    preArticle.Cheque.Reason = CheckReason;
                    preArticle.Cheque.FloatGroup = ChequePerson?.FloatGroup;
                    preArticle.Cheque.FloatGroupId = ChequePerson?.FloatGroup?.Id;
                    preArticle.Cheque.Number = ChequeNumber;
                    preArticle.Cheque.Price = ChequePrice;
                    preArticle.Cheque.ReceiptDate = chequeDate;
                    preArticle.Cheque.BankId = Bank.Id;
                    preArticle.Cheque.Bank = Bank;
                    // The notebook page is matched by cheque number inside the selected notebook.
                    // It is null when no notebook is selected or the number is not among its
                    // pages.
                    preArticle.Cheque.NotebookPage = CheckNotebook?.Notebook?.Pages?.FirstOrDefault(a => a.Number == ChequeNumber);
                    DialogParameters parameters = new() { { "article", preArticle } };
                    RequestClose(new DialogResult(ButtonResult.Yes, parameters));
                }
            }
            else {
                // A new cheque always starts at Row 1 and takes its UId from ChequeUId.
                ExCheques cheque = new() {
                    Desc = ChequeDesc,
                    Reason = CheckReason,
                    Number = ChequeNumber,
                    ReceiptDate = chequeDate,
                    Row = 1,
                    UId = ChequeUId,
                    Price = ChequePrice,
                    PersonId = ChequePerson?.FloatItem?.Id,
                    FloatGroupId = ChequePerson?.FloatGroup?.Id,
                    BankId = Bank.Id,
                    Bank = Bank,
                    NotebookPage = CheckNotebook?.Notebook?.Pages?.FirstOrDefault(a => a.Number == ChequeNumber),
                };
                ExPaymentArticles article = new() {
                    Cheque = cheque,
                    FloatGroupId = ChequePerson?.FloatGroup?.Id,
                    FloatGroup = ChequePerson?.FloatGroup,
                    PersonId = ChequePerson?.FloatItem?.Id,
                    Person = ChequePerson?.FloatItem,
                    Price = ChequePrice,
                    Reason = (PaymentReasons)ChequeBabatIndex,
                    ReasonUId = ChequeFactorUId,
                    PaymentType = PaymentTypes.Cheque,
                    ToAccountId = ChequeToAccount.Account.Id,
                    FromAccountId = ChequeFromAccount.Account.Id,
                    ToAccount = ChequeToAccount.Account,
                    FromAccount = ChequeFromAccount.Account,
                    Desc = ChequePaymentDesc,
                };
                // In isFP mode the insert is awaited, so PaymentEvent is published only after the
                // service call finishes.
                if (isFP) {
                    await exService.InsertCheuqe(cheque, ChequeFromAccount.Account.Id, ChequeToAccount.Account.Id);
                }
                eventAggregator.GetEvent<PaymentEvent>().Publish(article);
            }
            // Recording the number in checkNumbers keeps later notebook selections from offering
            // it again. ChequeUId moves to the next value for the following cheque. Bank is
            // cleared last, after the notebook lists.
            ChequeFactorUId += 1;
            checkNumbers.Add(ChequeNumber);
            ChequeNumber = ChequeDate = ChequeDesc = CheckReason = string.Empty;
            ChequeFactorUId = 0;
            ChequePrice = 0;
            ChequePerson = null;
            CheckNotebooks.Clear();
            CheckNotebook = null;
            ChequeUId += 1;
            Bank = null;
        }

        /// <summary>
        /// The dialog can always be closed, with no pending-change check.
        /// </summary>
        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        /// <summary>
        /// Runs as async void with a fixed order: reference lists first, then either the edit path
        /// or the defaults, then the isFP adjustments, which override what came before.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            var accounts = (await accountService.GetRawAccountsWithParent(true)).Result;
            // Only accounts with no children are offered, ordered by account code.
            Accounts.AddRange(accounts.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
            Banks.AddRange(await exService.GetBanks());
            var allSelectedAccounts = await accountService.GetAllSelectedAccounts();
            // Used numbers combine stored cheques with the numbers the caller passes in
            // "preCheckNumbers".
            checkNumbers.AddRange(await exService.GetAllChequeNumbers());
            var preCheckNumbers = parameters.GetValue<List<string>>("preCheckNumbers");
            if (preCheckNumbers != null) {
                checkNumbers.AddRange(preCheckNumbers);
            }
            allGroupAccounts = await accountService.GetAllGroupAccounts();

            // Only cheques whose status is ReceivedCheques are listed for the received-cheque tab.
            var receivedCheques = await exService.GetCheques(ChequeStatuses.ReceivedCheques);
            if (receivedCheques.Any()) {
                ReceivedCheques.AddRange(receivedCheques);
            }

            // The edit path is taken only when "isEdit" comes without "isFP". Selecting the tab
            // first calls SetPersons before its to account is set, so Persons stays empty until
            // InitValues sets that account.
            if (parameters.ContainsKey("isEdit") && !parameters.ContainsKey("isFP")) {
                isEdit = true;
                preArticle = parameters.GetValue<ExPaymentArticles>("payment");
                switch (preArticle.PaymentType) {
                    case PaymentTypes.Havale:
                        IsHavaleSelected = true;
                        break;
                    case PaymentTypes.Cash:
                        IsCashSelected = true;
                        break;
                    case PaymentTypes.Cheque:
                        IsChequeSelected = true;
                        break;
                    case PaymentTypes.ReceivedCheques:
                        IsFromReceiveSelected = true;
                        break;
                }
                // The article's own cheque number is removed from the used list, so restoring its
                // notebook lists that number again. Remove drops one occurrence.
                if (preArticle.PaymentType == PaymentTypes.Cheque && checkNumbers.Any(a => a == preArticle.Cheque.Number)) {
                    checkNumbers.Remove(preArticle.Cheque.Number);
                }
                // DisableTabs runs before InitValues, so the restored values fill only the one tab
                // that stays enabled.
                DisableTabs(preArticle.PaymentType);
                InitValues(preArticle);
            }
            else {
                // Outside edit mode, every to account except the cash from account defaults to the
                // PayableChequeAccount selection. First throws if no selected account of a needed
                // type exists or its account is missing from Accounts.
                ChequeToAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.PayableChequeAccount).AccountId);
                CashFromAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.CashAccount).AccountId);
                CashToAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.PayableChequeAccount).AccountId);
                HavaleToAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.PayableChequeAccount).AccountId);
                ReceivedChequeToAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.PayableChequeAccount).AccountId);
                // A caller-supplied latest UId is incremented by one, while the service value is
                // used as is.
                if (parameters.ContainsKey("latestChequeUId")) {
                    ChequeUId = parameters.GetValue<int>("latestChequeUId") + 1;
                }
                else {
                    ChequeUId = await exService.GetLatestPaymentChequeUId();
                }
            }
            // In isFP mode the cash and Havale tabs are disabled and the cheque to account is
            // replaced with the PayableChequeAccountForFP selection. preArticle stays unset here,
            // so edits go through editedCheque.
            if (parameters.ContainsKey("isFP")) {
                isFP = true;
                IsCashEnabled = IsHavaleEnabled = false;
                ChequeToAccount = Accounts.First(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.PayableChequeAccountForFP).AccountId);
                IsChequePersonEnabled = false;
                if (parameters.ContainsKey("cheque")) {
                    editedCheque = parameters.GetValue<ExCheques>("cheque");
                    isEdit = true;
                    // ChequeNumber is set before Bank. The Bank handler rebuilds notebooks and
                    // sets CheckNotebook to null, which does not touch ChequeNumber.
                    ChequeUId = editedCheque.UId;
                    ChequeNumber = editedCheque.Number;
                    Bank = editedCheque.Bank;
                    ChequePrice = editedCheque.Price;
                    ChequeDesc = editedCheque.Desc;
                    CheckReason = editedCheque.Reason;
                    // In isFP edit the date is shown as a yyyy/MM/dd Shamsi string, as on the
                    // other edit path.
                    ChequeDate = editedCheque.ReceiptDate.ConvertMiladiToShamsi("yyyy/MM/dd");
                }
            }
        }

        /// <summary>
        /// The shared values are copied into every tab's fields. Each branch below sets the to
        /// account first, so the tab already selected by OnDialogOpened refills Persons before the
        /// person lookup.
        /// </summary>
        private void InitValues(ExPaymentArticles preArticle)
        {
            // The stored reason is cast back to the integer index that the BabatIndex bindings
            // use.
            CashBabatIndex = ChequeBabatIndex = HavaleBabatIndex = (int)preArticle.Reason;
            ChequeFactorUId = CashFactorUId = HavaleFactorUId = preArticle.ReasonUId;
            // Setting ChequePrice to a positive value also rebuilds the cheque descriptions, and
            // the cheque branch sets them again later.
            CashPrice = ChequePrice = HavalePrice = preArticle.Price;
            // The person is looked up in each payment type's branch below, once its target account
            // has refilled Persons.
            ChequePaymentDesc = CashDesc = HavaleDesc = preArticle.Desc;
            if (preArticle.PaymentType == PaymentTypes.Cash) {
                // With the cash tab selected, this setter runs SetPersons, so the CashPerson
                // lookup below searches that account's customers.
                CashToAccount = Accounts.First(a => a.Account.Id == preArticle.ToAccount.Id);
                CashFromAccount = Accounts.First(a => a.Account.Id == preArticle.FromAccount.Id);
                CashPerson = Persons.FirstOrDefault(a => a.FloatGroup.Id == preArticle.FloatGroup?.Id && a.FloatItem.Id == preArticle.Person?.Id);
            }
            else if (preArticle.PaymentType == PaymentTypes.Cheque) {
                ChequeFromAccount = Accounts.First(a => a.Account.Id == preArticle.FromAccount.Id);
                ChequeToAccount = Accounts.First(a => a.Account.Id == preArticle.ToAccount.Id);
                ChequeUId = preArticle.Cheque.UId;
                // Bank is set before the notebook because its handler rebuilds CheckNotebooks and
                // clears CheckNotebook.
                Bank = preArticle.Cheque.Bank;
                // The notebook is the first one containing the cheque's number. Choosing it sets
                // ChequeNumber to the first free number, which the next line replaces with the
                // article's own number.
                CheckNotebook = CheckNotebooks?.FirstOrDefault(a => a.Notebook.Pages.Any(x => x.Number == preArticle.Cheque.Number));
                ChequeNumber = preArticle.Cheque.Number;
                // The stored date is turned into a yyyy/MM/dd Shamsi string, the form SubmitCheque
                // parses back.
                ChequeDate = preArticle.Cheque.ReceiptDate.ConvertMiladiToShamsi("yyyy/MM/dd");
                ChequeDesc = preArticle.Cheque.Desc;
                CheckReason = preArticle.Cheque.Reason;
                ChequePrice = preArticle.Cheque.Price;
                ChequePerson = Persons.FirstOrDefault(a => a.FloatItem.Id == preArticle.Cheque.PersonId);
            }
            else if (preArticle.PaymentType == PaymentTypes.Havale) {
                // Setting HavaleBank also sets HavaleFromAccount from the bank, and the next line
                // replaces it with the article's own from account.
                HavaleBank = Banks.First(a => a.Id == preArticle.BankId);
                HavaleFromAccount = Accounts.First(a => a.Account.Id == preArticle.FromAccount.Id);
                HavaleToAccount = Accounts.First(a => a.Account.Id == preArticle.ToAccount.Id);
                HavalePerson = Persons.FirstOrDefault(a => a.FloatGroup.Id == preArticle.FloatGroup?.Id && a.FloatItem.Id == preArticle.Person?.Id);
                HavalePeygiri = preArticle.PeygiriNum;
            }
            else if (preArticle.PaymentType == PaymentTypes.ReceivedCheques) {
                ReceivedChequeFromAccount = Accounts.First(a => a.Account.Id == preArticle.FromAccount.Id);
                ReceivedChequeToAccount = Accounts.First(a => a.Account.Id == preArticle.ToAccount.Id);
                ReceivedChequeDesc = preArticle.Desc;
                ReceivedChequePerson = Persons.FirstOrDefault(a => a.FloatItem.Id == preArticle.PersonId);
                // ReceivedCheque is set last because its setter recomputes
                // ReceivedChequeFromAccount from the cheque's status history. If the cheque is not
                // in ReceivedCheques, it and the from account become null.
                ReceivedCheque = ReceivedCheques.FirstOrDefault(a => a.Cheque.Id == preArticle.ReceivedChequeId);
            }
        }

        /// <summary>
        /// Only the tab matching paymentType stays enabled. A type outside the four cases leaves
        /// all four disabled.
        /// </summary>
        private void DisableTabs(PaymentTypes paymentType)
        {
            // All four tabs are turned off before the tab for the payment type is turned back on.
            IsCashEnabled = IsChequeEnabled = IsHavaleEnabled = IsFromReceiveEnabled = false;
            switch (paymentType) {
                case PaymentTypes.Havale:
                    IsHavaleEnabled = true;
                    break;
                case PaymentTypes.Cash:
                    IsCashEnabled = true;
                    break;
                case PaymentTypes.Cheque:
                    IsChequeEnabled = true;
                    break;
                case PaymentTypes.ReceivedCheques:
                    IsFromReceiveEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Persons is cleared even when the tab has no to account, and the person flags then keep
        /// their previous values.
        /// </summary>
        private void SetPersons(PaymentTypes paymentType)
        {
            Persons.Clear();
            var affectedAccount = GetAffectedAccount(paymentType);
            if (affectedAccount != null) {
                // Only customer-type float groups linked to the to account are used, flattened
                // into their item groups. For example, two such groups with three and two items
                // give five entries.
                var groupAccounts = allGroupAccounts
                    .Where(a => a.FloatGroup.FloatType == FloatTypes.Customer && a.AccountId == affectedAccount.Account.Id)
                    .Select(a => a.FloatGroup)
                    .SelectMany(a => a.ItemGroups);
                Persons.AddRange(groupAccounts.Select(a => new FloatItemGroupDto { FloatGroup = a.FloatGroup, FloatItem = a.FloatItem }).Distinct());
                // One count sets the person flags for the received-cheque, Havale and cheque tabs
                // together, so a refill for one tab also changes the other two. Cash has no such
                // flag.
                IsReceivedChequePersonEnabled = IsHavalePersonEnabled = IsChequePersonEnabled = Persons.Count > 0;
            }
        }

        /// <summary>
        /// Maps each payment type to its tab's to account. Any other value gives null, so
        /// SetPersons only clears the list.
        /// </summary>
        private AccountDto? GetAffectedAccount(PaymentTypes paymentType) => paymentType switch {
            PaymentTypes.Havale => HavaleToAccount,
            PaymentTypes.Cash => CashToAccount,
            PaymentTypes.Cheque => ChequeToAccount,
            PaymentTypes.ReceivedCheques => ReceivedChequeToAccount,
            _ => null,
        };
    }
}
