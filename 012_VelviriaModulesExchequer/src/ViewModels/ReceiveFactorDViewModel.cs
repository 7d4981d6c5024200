/*
 * A dialog that records how a sell factor is paid, as one or more cheque, cash or havale rows.
 * OnDialogOpened reads the factor from the dialog parameters and computes the amount due. It also
 * loads leaf accounts, banks, selected accounts and group accounts, and fills default accounts,
 * prices and dates. Selecting a receive type, or changing that type's to-account, rebuilds the
 * shared Persons list through SetPersons. AddReceive turns the selected type's fields into an
 * ExReceiveArticles row in Receives, and every change to Receives recomputes Remain. Submit wraps
 * all rows in one ExReceives, inserts it and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using PersianDateTime;
using Velviria.Libs.Core.Extensions;
using Prism.Services.Dialogs;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Exchequer.ViewModels
{
    class ReceiveFactorDViewModel : BindableBase, IDialogAware
    {
        private string date;

        public string Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        /// <summary>
        /// Filled on open with leaf accounts only, ordered by account code. The HavaleBank setter
        /// and the default account lookups search this list with First, so a needed account that is
        /// missing here throws.
        /// </summary>
        public ObservableCollection<AccountDto> Accounts { get; set; } = new();
        /// <summary>
        /// One list shared by all three receive types. SetPersons rebuilds it for whichever type
        /// was selected or retargeted last.
        /// </summary>
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();
        public ObservableCollection<ExBanks> Banks { get; set; } = new();
        public ObservableCollection<ReceiveArticleDto> Receives { get; set; } = new();
        private readonly ISharedAccountService accountService;
        private readonly IExchequerService exService;
        private readonly IDialogService dialogService;
        private readonly IExchequerService exchequerService;
        private AccountDto chequeFromAccount;
        private AccountDto chequeToAccount;
        private AccountDto cashFromAccount;
        private AccountDto cashToAccount;
        private AccountDto havaleFromAccount;
        private AccountDto havaleToAccount;
        /// <summary>
        /// Next cheque UId. It is loaded at the end of OnDialogOpened and incremented after each
        /// cheque row is built.
        /// </summary>
        private int chequeUId;
        private FloatItemGroupDto chequePerson;
        private FloatItemGroupDto cashPerson;
        private FloatItemGroupDto havalePerson;
        private string chequeNumber;
        private string chequeDate;
        private string chequeBank;
        private string chequeDesc;
        private string cashDesc;
        private string havalePeygiri;
        private string havaleDesc;
        private string chequeReceiveDesc;
        private int chequeBabatIndex;
        private int chequeFactorUId;
        private int cashBabatIndex;
        private int cashFactorUId;
        private int havaleBabatIndex;
        private int havaleFactorUId;
        private decimal chequePrice;
        private decimal cashPrice;
        private decimal havalePrice;
        private ExBanks havaleBank;
        private bool isChequeEnabled = true;
        private bool isChequeSelected;
        private bool isCashEnabled = true;
        private bool isCashSelected;
        private bool isHavaleEnabled = true;
        private bool isHavaleSelected;
        /// <summary>
        /// Account-to-float-group links loaded on open. SetPersons filters them by the current
        /// to-account.
        /// </summary>
        private IEnumerable<FloatGroupAccounts> allGroupAccounts;
        private decimal totalPrice;
        private decimal remain;
        #region Cheque Props
        public AccountDto ChequeFromAccount
        {
            get { return chequeFromAccount; }
            set { SetProperty(ref chequeFromAccount, value); }
        }
        /// <summary>
        /// Persons is rebuilt only when the cheque type is selected. Setting the cheque default on
        /// open, while cash is selected, therefore leaves the cash person list untouched.
        /// </summary>
        public AccountDto ChequeToAccount
        {
            get { return chequeToAccount; }
            set
            {
                SetProperty(ref chequeToAccount, value);
                if (value is not null && IsChequeSelected)
                    SetPersons(ReceiveTypes.CHEQUE);
            }
        }
        public string ChequeNumber
        {
            get { return chequeNumber; }
            set { SetProperty(ref chequeNumber, value); }
        }
        public string ChequeDate
        {
            get { return chequeDate; }
            set { SetProperty(ref chequeDate, value); }
        }
        public string ChequeBank
        {
            get { return chequeBank; }
            set { SetProperty(ref chequeBank, value);}
        }
        public FloatItemGroupDto ChequePerson
        {
            get { return chequePerson; }
            set { SetProperty(ref chequePerson, value); }
        }
        public string ChequeDesc
        {
            get { return chequeDesc; }
            set { SetProperty(ref chequeDesc, value); }
        }
        public int ChequeUId
        {
            get { return chequeUId; }
            set { SetProperty(ref chequeUId, value); }
        }
        public decimal ChequePrice
        {
            get { return chequePrice; }
            set { SetProperty(ref chequePrice, value); }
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
        #endregion
        #region Cash
        public AccountDto CashToAccount
        {
            get { return cashToAccount; }
            set
            {
                SetProperty(ref cashToAccount, value);
                if (value is not null && IsCashSelected)
                    SetPersons(ReceiveTypes.CASH);
            }
        }
        public AccountDto CashFromAccount
        {
            get { return cashFromAccount; }
            set { SetProperty(ref cashFromAccount, value); }
        }
        
        public decimal CashPrice
        {
            get { return cashPrice; }
            set { SetProperty(ref cashPrice, value); }
        }
        public int CashFactorUId
        {
            get { return cashFactorUId; }
            set { SetProperty(ref cashFactorUId, value); }
        }
        public int CashBabatIndex
        {
            get { return cashBabatIndex; }
            set { SetProperty(ref cashBabatIndex, value); }
        }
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
        #endregion
        #region Havale
        public string ChequeReceiveDesc
        {
            get { return chequeReceiveDesc; }
            set { SetProperty(ref chequeReceiveDesc, value); }
        }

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
        /// <summary>
        /// Only a true value triggers SetPersons. Setting it to false changes nothing else, so
        /// Persons keeps the last list built.
        /// </summary>
        public bool IsChequeSelected
        {
            get { return isChequeSelected; }
            set
            {
                SetProperty(ref isChequeSelected, value);
                if (value == true)
                    SetPersons(ReceiveTypes.CHEQUE);
            }
        }
        public bool IsCashSelected
        {
            get { return isCashSelected; }
            set
            {
                SetProperty(ref isCashSelected, value);
                if (value == true)
                    SetPersons(ReceiveTypes.CASH);
            }
        }

        public bool IsHavaleSelected
        {
            get { return isHavaleSelected; }
            set
            {
                SetProperty(ref isHavaleSelected, value);
                if (value == true)
                    SetPersons(ReceiveTypes.HAVALE);
            }
        }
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
        /// Selecting a bank also picks the havale from-account, the entry in Accounts whose Id
        /// equals the bank's BankAccountId. Clearing the bank clears that account too.
        /// </summary>
        public ExBanks HavaleBank
        {
            get { return havaleBank; }
            set
            {
                SetProperty(ref havaleBank, value);
                if (value is not null)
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
        /// Like the other to-accounts, it drives the person list only while its own type is
        /// selected.
        /// </summary>
        public AccountDto HavaleToAccount
        {
            get { return havaleToAccount; }
            set
            {
                SetProperty(ref havaleToAccount, value);
                if (value is not null && IsHavaleSelected)
                    SetPersons(ReceiveTypes.HAVALE);
            }
        }
        #endregion
        /// <summary>
        /// Set once on open from the factor and never changed by row edits.
        /// </summary>
        public decimal TotalPrice
        {
            get { return totalPrice; }
            set { SetProperty(ref totalPrice, value); }
        }
        /// <summary>
        /// TotalPrice minus the sum of row prices. It goes negative if the rows add up to more than
        /// the total.
        /// </summary>
        public decimal Remain
        {
            get { return remain; }
            set { SetProperty(ref remain, value); }
        }
        private TrSellFactors sellFactor;
        private ReceiveArticleDto receive;

        public ReceiveArticleDto Receive
        {
            get { return receive; }
            set { SetProperty(ref receive, value); }
        }

        /// <summary>
        /// All three commands run on the UI thread and are always executable. Their validation
        /// happens inside the handlers.
        /// </summary>
        public DelegateCommand AddReceiveCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand<ReceiveArticleDto> RemoveReceiveCommand { get; set; }
        public ReceiveFactorDViewModel(ISharedAccountService accountService,
                                       IExchequerService exService,
                                       IDialogService dialogService,
                                       IExchequerService exchequerService)
        {
            this.accountService = accountService;
            this.exService = exService;
            this.dialogService = dialogService;
            this.exchequerService = exchequerService;

            AddReceiveCommand = new(AddReceive);
            RemoveReceiveCommand = new(RemoveReceive);
            // This subscription makes every add or remove recompute Remain and reset the three
            // price fields.
            Receives.CollectionChanged += Receives_CollectionChanged;
            SubmitCommand = new(Submit);
        }

        /// <summary>
        /// The remaining rows keep their Row values. AddReceive numbers new rows from the current
        /// count.
        /// </summary>
        private void RemoveReceive(ReceiveArticleDto obj)
        {
            if (obj is null)
                return;
            Receives.Remove(obj);
        }

        /// <summary>
        /// The checks run in order: date format, busy flag, then at least one row. The first two
        /// return without touching isBusy.
        /// </summary>
        private async void Submit()
        {
            DateTime receiptDate;
            try
            {
                // Date is the Persian-calendar text shown in the dialog. A parse failure shows a
                // message and stops the submit.
                receiptDate = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }
            // Because the method is async void, a second click while the UId lookup or insert is
            // awaited reaches this check with isBusy still true.
            if (isBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا کمی صبر کنید");
                return;
            }
            isBusy = true;
            if (!Receives.Any())
            {
                dialogService.ShowMessageDialog("هشدار", "دریافت بدون ردیف نمی تواند ثبت شود");
                isBusy = false;
                return;
            }
            // The receipt description is built from the factor's UId and customer name. Every
            // row's entity goes into ReceiveArticles in collection order.
            var receive = new ExReceives
            {
                Date = receiptDate,
                Desc = $"بابت دریافت فاکتور فروش {sellFactor.UId} از {sellFactor.Customer.Name}",
                UId = await exchequerService.GetLatestReceiveUId(),
                ReceiveArticles = Receives.Select(a => a.ReceiveArticle).ToList(),
                SaleMaliId = ConstValues.SaleMali.Id,
                UserId = ConstValues.User.Id
            };
            await exchequerService.InsertReceive(receive);
            isBusy = false;

            // An empty DialogResult is passed, so the caller receives no button result or
            // parameters from this dialog.
            RequestClose.Invoke(new DialogResult());
        }

        private void Receives_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Example: total 1000 with rows of 300 and 200 gives Remain 500.
            Remain = TotalPrice - Receives.Sum(a => a.ReceiveArticle.Price);
            // All three price inputs are overwritten with Remain, so the next row of any type
            // defaults to the amount still unpaid. Any price typed earlier is lost.
            ChequePrice = HavalePrice = CashPrice = Remain;
        }

        /// <summary>
        /// Only the first selected type is used, checked in the order cheque, cash, havale. With
        /// none selected nothing is added and no message appears.
        /// </summary>
        private void AddReceive()
        {
            ExReceiveArticles receiveArticle = null;
            if (IsChequeSelected)
                receiveArticle = SubmitCheque();
            else if (IsCashSelected)
                receiveArticle = SubmitCash();
            else if (IsHavaleSelected)
                receiveArticle = SubmitHavale();

            // A null result means validation failed and the submit method has already shown a
            // message.
            if (receiveArticle is not null)
                Receives.Add(new ReceiveArticleDto
                {
                    ReceiveArticle = receiveArticle,
                    Row = Receives.Count() + 1
                });
        }

        /// <summary>
        /// A havale row needs both accounts, a person, a bank and a positive price. The tracking
        /// number and description are optional.
        /// </summary>
        private ExReceiveArticles SubmitHavale()
        {
            if (HavaleFromAccount is not null &&
                HavaleToAccount is not null &&
                HavalePerson is not null &&
                HavalePrice > 0 && HavaleBank is not null)
            {
                var exReceive = new ExReceiveArticles
                {
                    FloatGroup = HavalePerson!.FloatGroup,
                    FromAccount = HavaleFromAccount!.Account,
                    Person = HavalePerson.FloatItem,
                    Price = HavalePrice,
                    Reason = (ReceiveReasons)HavaleBabatIndex,
                    ReceiveType = ReceiveTypes.HAVALE,
                    ToAccount = HavaleToAccount!.Account,
                    ReasonUId = HavaleFactorUId,
                    Desc = HavaleDesc,
                    BankId = HavaleBank.Id,
                    Bank = HavaleBank,
                    PeygiriNum = HavalePeygiri
                };
                // The zero is short-lived. When AddReceive adds the row, the collection handler
                // sets HavalePrice to the new Remain.
                HavalePrice = 0;
                HavalePeygiri = string.Empty;
                HavaleDesc = string.Empty;
                // Setting the bank to null also clears HavaleFromAccount through the setter. The
                // next havale therefore needs a bank chosen again, while the person and to-account
                // stay.
                HavaleBank = null;

                return exReceive;
            }
            dialogService.ShowMessageDialog("هشدار", "لطقا مقادیر خواسته شده را تکمیل کنید");
            return null;
        }

        /// <summary>
        /// A cash row needs both accounts, a person and a positive price. Accounts and person are
        /// kept after a successful add, so several cash rows can be entered quickly.
        /// </summary>
        private ExReceiveArticles SubmitCash()
        {
            if (CashFromAccount is not null &&
                CashToAccount is not null &&
                CashPerson is not null &&
                CashPrice > 0)
            {
                // Only navigation objects are set here. The cheque row also fills the matching Id
                // properties.
                var exReceive = new ExReceiveArticles
                {
                    FloatGroup = CashPerson!.FloatGroup,
                    FromAccount = CashFromAccount!.Account,
                    Person = CashPerson.FloatItem,
                    Price = CashPrice,
                    Reason = (ReceiveReasons)CashBabatIndex,
                    ReceiveType = ReceiveTypes.CASH,
                    ToAccount = CashToAccount!.Account,
                    ReasonUId = CashFactorUId,
                    Desc = CashDesc
                };
                CashPrice = 0;
                CashDesc = string.Empty;

                return exReceive;
            }
            dialogService.ShowMessageDialog("هشدار", "لطقا مقادیر خواسته شده را تکمیل کنید");
            return null;
        }

        /// <summary>
        /// Field checks run before the due date is parsed. A bad date returns null and leaves every
        /// entered value in place for correction.
        /// </summary>
        private ExReceiveArticles SubmitCheque()
        {
            if (ChequeFromAccount is not null &&
                ChequeToAccount is not null && !string.IsNullOrEmpty(ChequeNumber) &&
                !string.IsNullOrEmpty(ChequeBank) &&
                ChequePerson is not null &&
                ChequePrice > 0)
            {
                DateTime chequeDate;
                try
                {
                    chequeDate = PersianDateTime.Parse(ChequeDate).ToDateTime();
                }
                catch
                {
                    dialogService.ShowMessageDialog("هشدار", "تاریخ سررسید چک مشخص نشده است یا قابل قبول نیست");
                    return null;
                }
                // Each cheque is built as a single row, numbered from the cheque number read when
                // the dialog opened and advanced for every cheque added.
                var cheque = new ExCheques
                {
                    BankName = ChequeBank,
                    Desc = ChequeDesc,
                    Number = ChequeNumber,
                    ReceiptDate = chequeDate,
                    Row = 1,
                    UId = ChequeUId,
                    Price = ChequePrice,
                    PersonId = ChequePerson.FloatItem.Id,
                    FloatGroupId = ChequePerson.FloatGroup.Id
                };
                var exReceive = new ExReceiveArticles
                {
                    Cheque = cheque,
                    FloatGroupId = ChequePerson.FloatGroup.Id,
                    FloatGroup = ChequePerson!.FloatGroup,
                    PersonId = ChequePerson.FloatItem.Id,
                    Person = ChequePerson.FloatItem,
                    Price = ChequePrice,
                    Reason = (ReceiveReasons)ChequeBabatIndex,
                    ReasonUId = ChequeFactorUId,
                    ReceiveType = ReceiveTypes.CHEQUE,
                    ToAccountId = ChequeToAccount!.Account.Id,
                    FromAccountId = ChequeFromAccount!.Account.Id,
                    ToAccount = ChequeToAccount!.Account,
                    FromAccount = ChequeFromAccount!.Account,
                    Desc = ChequeReceiveDesc
                };
                // Example: if the loaded UId was 41, the first cheque gets 41, the second 42, and
                // so on within this dialog.
                ChequeUId++;
                ChequeNumber = ChequeBank = ChequeDate = ChequeDesc = string.Empty;
                // The factor UId is restored for the cheque type only. The cash and havale factor
                // UIds keep whatever the user entered.
                ChequeFactorUId = sellFactor.UId;
                ChequePrice = 0;
                return exReceive;
            }
            dialogService.ShowMessageDialog("هشدار", "لطقا مقادیر خواسته شده را تکمیل کنید");
            return null;
        }


        public string Title
        {
            get
            {
                return "دریافت";
            }
        }

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The dialog can always be closed, even while Submit is still awaiting the insert.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// Set and cleared only by Submit.
        /// </summary>
        private bool isBusy;

        /// <summary>
        /// Expects a TrSellFactors under the key "factor". Its articles, customer and UId are used
        /// here and later by Submit and SetPersons.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            sellFactor = parameters.GetValue<TrSellFactors>("factor");
            // Example: article final prices of 400 and 600, Extra 50, Cost 20 and Discount 70 give
            // 1000.
            TotalPrice = sellFactor.Articles.Sum(a=> a.FinalPrice) + sellFactor.Extra + sellFactor.Cost - sellFactor.Discount;
            Remain = TotalPrice;
            // At this point CashToAccount is still null. SetPersons finds no affected account and
            // returns before it reads allGroupAccounts, which is loaded later.
            IsCashSelected = true;
            // Index 1 is cast to ReceiveReasons when a row is built. The same index seeds all
            // three types.
            ChequeBabatIndex = HavaleBabatIndex = CashBabatIndex = 1;
            ChequeFactorUId = HavaleFactorUId = CashFactorUId = sellFactor.UId;
            // Each type starts with the full amount due, since Receives is empty.
            ChequePrice = HavalePrice = CashPrice = Remain;
            var accounts = (await accountService.GetRawAccountsWithParent(true)).Result;
            // Accounts with no children, null or empty, are the leaves. Only these are offered and
            // matched against the selected account Ids.
            Accounts.AddRange(accounts.Where(a => a.Children is null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
            Banks.AddRange(await exService.GetBanks());
            var selectedAccounts = await accountService.GetAllSelectedAccounts();
            // This must be loaded before CashToAccount is assigned below. With cash selected, that
            // assignment triggers SetPersons, which queries this field.
            allGroupAccounts = await accountService.GetAllGroupAccounts();

            Date = sellFactor.Date.ConvertMiladiToShamsi();

            // Each default uses First twice: once for the selected account of that type and once
            // for the leaf account with its Id. Either one throws if nothing matches.
            ChequeFromAccount = Accounts.First(a => a.Account.Id == (selectedAccounts!.First(e => e.SelectedAccountType == SelectedAccountTypes.PROFIT_LOSS_CHECQUE).AccountId));
            // The cheque, cash and havale to-accounts all use the SANAD_CHECK selected account.
            // Only the cash assignment rebuilds Persons, because cash is the selected type.
            ChequeToAccount = Accounts.First(a => a.Account.Id == (selectedAccounts!.First(e => e.SelectedAccountType == SelectedAccountTypes.SANAD_CHECK).AccountId));
            CashFromAccount = Accounts.First(a => a.Account.Id == (selectedAccounts!.First(e => e.SelectedAccountType == SelectedAccountTypes.PROFIT_LOSS_NAGHD).AccountId));
            CashToAccount = Accounts.First(a => a.Account.Id == (selectedAccounts!.First(e => e.SelectedAccountType == SelectedAccountTypes.SANAD_CHECK).AccountId));
            HavaleToAccount = Accounts.First(a => a.Account.Id == (selectedAccounts!.First(e => e.SelectedAccountType == SelectedAccountTypes.SANAD_CHECK).AccountId));
            ChequeUId = await exService.GetLatestChequeUId();
        }
        /// <summary>
        /// Clears Persons first, so an affected account of null leaves the list empty. It keeps the
        /// group links of PERSON-type float groups tied to that account, flattens their item groups
        /// and adds one DTO per group and item.
        /// </summary>
        private void SetPersons(ReceiveTypes receiveType)
        {
            Persons.Clear();
            var affectedAccount = GetAffectedAccount(receiveType);
            if (affectedAccount is not null)
            {
                var result = allGroupAccounts.Where(a => a.FloatGroup.FloatType == Models.Enums.Entities.FloatTypes.PERSON && a.AccountId == affectedAccount.Account.Id)
                    .Select(a => a.FloatGroup).SelectMany(a => a.ItemGroups);
                Persons.AddRange(result.Select(a => new FloatItemGroupDto
                {
                    FloatGroup = a.FloatGroup,
                    FloatItem = a.FloatItem
                }).Distinct());
                // All three person selections are set to the factor's customer, whatever the type,
                // or to null when the customer is not linked to this account.
                HavalePerson = ChequePerson = CashPerson = Persons.FirstOrDefault(a => a.FloatItem.Id == sellFactor.CustomerId);
            }
        }
        /// <summary>
        /// Maps a receive type to the to-account that decides its person list. An unlisted type
        /// gives null, and SetPersons then leaves Persons empty.
        /// </summary>
        private AccountDto GetAffectedAccount(ReceiveTypes receiveType)
        {
            switch (receiveType)
            {
                case ReceiveTypes.HAVALE:
                    return HavaleToAccount;
                case ReceiveTypes.CASH:
                    return CashToAccount;
                case ReceiveTypes.CHEQUE:
                    return ChequeToAccount;
                default:
                    return null;
            }
        }
    }
}
