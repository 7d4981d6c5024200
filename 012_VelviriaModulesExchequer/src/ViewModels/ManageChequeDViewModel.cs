/*
 * Drives a dialog that moves one or more cheques to a new status. OnDialogOpened loads leaf
 * accounts, float group links, configured selected accounts, banks and the cheques passed in.
 * SetVisibles then enables the options allowed from the incoming status and preselects one through
 * TxType. The chosen option and account come from TxType, the account picker or VosulBank, and
 * feed Submit. Submit validates, derives the target status, asks the exchequer service to add a
 * status row per cheque, prints one combined report and closes with the target status and edited
 * cheques. Account changes refill Persons through SetPersons, and the shown steps are rebuilt from
 * a cheque's status history.
 */
using System.Collections.ObjectModel;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using ChequeDto = Velviria.Modules.Exchequer.Data.Models.Dtos.ChequeDto;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Stimulsoft.Report;

namespace Velviria.Modules.Exchequer.ViewModels;

internal class ManageChequeDViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// Status the cheques arrived with, read from the chequeStatus dialog parameter; it decides
    /// which options SetVisibles enables.
    /// </summary>
    private ChequeStatuses chequeStatus;
    private bool isVagozarPersonEnabled;
    private bool havePersonFloat;
    private AccountDto account;
    private readonly ISharedAccountService accountService;
    private readonly IDialogService dialogService;
    private readonly IExchequerService exService;
    private FloatItemGroupDto vagozarPerson;
    /// <summary>
    /// All four option switches start enabled; SetVisibles turns some off depending on the incoming
    /// status.
    /// </summary>
    private bool isVosulEnabled = true;
    private bool isJaryanEnabled = true;
    private bool isVagozarEnabled = true;
    private bool isBackEnabled = true;
    private bool isJaryan;
    private bool isVagozari;
    private bool isBack;
    private bool isVosul;
    /// <summary>
    /// Defaults to the time the view model is built and becomes the date of every new status row in
    /// Submit.
    /// </summary>
    private DateTime transferDate = DateTime.Now;
    /// <summary>
    /// Starts true and is cleared at the end of OnDialogOpened, once all lookups and cheques are
    /// loaded.
    /// </summary>
    private bool isLoaded = true;


    public bool IsBackEnabled
    {
        get => isBackEnabled;
        set => SetProperty(ref isBackEnabled, value);
    }

    public string ChequeReceiptDate
    {
        get => chequeReceiptDate;
        set => SetProperty(ref chequeReceiptDate, value);
    }

    public string ChequeNumber
    {
        get => chequeNumber;
        set => SetProperty(ref chequeNumber, value);
    }

    /// <summary>
    /// True when the current Account has at least one person float item; Submit then requires
    /// VagozarPerson for a back move.
    /// </summary>
    public bool HavePersonFloat
    {
        get => havePersonFloat;
        set => SetProperty(ref havePersonFloat, value);
    }

    public bool IsLoaded
    {
        get => isLoaded;
        set => SetProperty(ref isLoaded, value);
    }

    public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();
    public ObservableCollection<StepViewItem> StepItems { get; set; } = new();
    public ObservableCollection<ChequeDto> Cheques { get; set; } = new();

    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand<object> TxTypeCommand { get; set; }
    public bool IsAccountEnabled
    {
        get => isAccountEnabled;
        set => SetProperty(ref isAccountEnabled, value);
    }

    public ObservableCollection<ExBanks> Banks { get; set; } = new();

    /// <summary>
    /// Picking a bank selects the leaf account whose id matches the bank's BankAccountId, or null
    /// if none is loaded. Clearing sets Account to null, and because the Account setter skips
    /// SetPersons on null, Persons keeps its previous entries.
    /// </summary>
    public ExBanks VosulBank
    {
        get => vosulBank;
        set
        {
            SetProperty(ref vosulBank, value);
            if (value != null)
            {
                Account = Accounts.FirstOrDefault(a => a.Account.Id == value.BankAccountId);
            }
            else
            {

                Account = null;
            }
                
        }
    }

    public string Desc
    {
        get => desc;
        set => SetProperty(ref desc, value);
    }

    public bool IsVosulBankEnabled
    {
        get => isVosulBankEnabled;
        set => SetProperty(ref isVosulBankEnabled, value);
    }

    public ManageChequeDViewModel(ISharedAccountService accountService, IDialogService dialogService, IExchequerService exService)
    {
        this.accountService = accountService;
        this.dialogService = dialogService;
        this.exService = exService;
        SubmitCommand = new DelegateCommand(Submit);
        TxTypeCommand = new DelegateCommand<object>(TxType);
        Cheques.CollectionChanged += Cheques_CollectionChanged;
    }

    /// <summary>
    /// Runs on each Add, including those from AddRange in OnDialogOpened, and always shows the
    /// first cheque's number, whichever cheque was added.
    /// </summary>
    private void Cheques_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
        {
            ChequeNumber = Cheques.First().Cheque.Number;
        }
    }

    /// <summary>
    /// Selecting a cheque rebuilds StepItems from its history; setting null leaves the previous
    /// steps in place.
    /// </summary>
    public ChequeDto SelectedCheque
    {
        get => selectedCheque;
        set
        {
            SetProperty(ref selectedCheque, value);
            if (value != null)
            {
                SetSteps(value);
            }

        }
    }

    public bool IsVagozarEnabled
    {
        get => isVagozarEnabled;
        set => SetProperty(ref isVagozarEnabled, value);
    }

    public bool IsJaryan
    {
        get => isJaryan;
        set => SetProperty(ref isJaryan, value);
    }

    public bool IsVagozari
    {
        get => isVagozari;
        set => SetProperty(ref isVagozari, value);
    }

    public bool IsBack
    {
        get => isBack;
        set => SetProperty(ref isBack, value);
    }

    public bool IsVosul
    {
        get => isVosul;
        set => SetProperty(ref isVosul, value);
    }

    /// <summary>
    /// Chosen person; Submit copies its float item and group onto the new status, and PrintStatus
    /// names it when IsVagozari is set.
    /// </summary>
    public FloatItemGroupDto VagozarPerson
    {
        get => vagozarPerson;
        set => SetProperty(ref vagozarPerson, value);
    }

    public DateTime TransferDate
    {
        get => transferDate;
        set => SetProperty(ref transferDate, value);
    }

    /// <summary>
    /// Every non-null assignment reloads Persons and HavePersonFloat for that account, so code that
    /// reads Persons after setting Account, as TxType option 2 does, sees the new list.
    /// </summary>
    public AccountDto Account
    {
        get => account;
        set
        {
            SetProperty(ref account, value);
            if (value != null)
            {
                SetPersons(value.Account);
            }
        }
    }

    public bool IsJaryanEnabled
    {
        get => isJaryanEnabled;
        set => SetProperty(ref isJaryanEnabled, value);
    }

    public bool IsVagozarPersonEnabled
    {
        get => isVagozarPersonEnabled;
        set => SetProperty(ref isVagozarPersonEnabled, value);
    }


    public bool IsVosulEnabled
    {
        get => isVosulEnabled;
        set => SetProperty(ref isVosulEnabled, value);
    }

    /// <summary>
    /// Applies an option code. Codes 0 and 3 clear the account, while 1 and 2 preselect the account
    /// configured for ChequeWithPersonLaterToReceived or ChequeLaterToReceived. Each of these four
    /// codes sets exactly one of IsJaryan, IsVagozari, IsBack and IsVosul. Other codes only set
    /// Account from GetAccountByTx.
    /// </summary>
    private void TxType(object? obj)
    {
        if (obj != null)
        {
            // Preliminary account for the code; each branch below sets its own value, so this
            // assignment only stands for codes without a branch, such as 4.
            Account = GetAccountByTx(obj.ToString());
            if (obj.ToString() == "0")
            {
                IsVagozarPersonEnabled = false;
                Account = null;
                IsJaryan = true;
                IsVagozari = IsBack = IsVosul = false;
                IsVosulBankEnabled = false;
                IsAccountEnabled= true;
            }
            else if (obj.ToString() == "1")
            {
                IsVagozarPersonEnabled = true;
                // First throws if no selected account of type ChequeWithPersonLaterToReceived is
                // configured.
                Account = Accounts.FirstOrDefault(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.ChequeWithPersonLaterToReceived).AccountId);
                IsVagozari = true;
                IsBack = IsVosul = IsJaryan = false;
                IsVosulBankEnabled = false;
                IsAccountEnabled = true;
            }
            else if (obj.ToString() == "2")
            {
                IsVagozarPersonEnabled = true;
                Account = Accounts.FirstOrDefault(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.ChequeLaterToReceived).AccountId);
                IsBack = true;
                IsAccountEnabled = true;
                IsJaryan = IsVosul = IsVagozari = false;
                // Runs after Account was set above, so Persons already holds the new account's
                // people. The first cheque's PersonId is matched against them, giving null when
                // there is no match.
                VagozarPerson = Persons.Any() && Cheques.First().Cheque.PersonId.HasValue
                    ? Persons.FirstOrDefault(a => a.FloatItem.Id == Cheques.First().Cheque.PersonId)
                    : null;
                IsVosulBankEnabled = false;

            }
            else if (obj.ToString() == "3")
            {
                IsVagozarPersonEnabled = false;
                Account = null;
                IsVosul = true;
                IsJaryan = IsVagozari = IsBack = false;
                // Only option 3 enables the bank picker, whose setter then chooses the account.
                IsVosulBankEnabled= true;
                IsAccountEnabled = true;

            }

        }
    }

    /// <summary>
    /// Maps an option code to a leaf account. Code 1 uses the ChequeWithPersonLaterToReceived
    /// selected account, 2 and 4 use the ChequeLaterToReceived one, and 0, 3 or any other code give
    /// null. A configured id without a matching leaf account also gives null.
    /// </summary>
    private AccountDto GetAccountByTx(string? v)
    {
        if (v == "0")
        {
            return null;
        }
        else if (v == "1")
        {
            return Accounts.FirstOrDefault(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.ChequeWithPersonLaterToReceived).AccountId);
        }
        else if (v == "2")
        {
            return Accounts.FirstOrDefault(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.ChequeLaterToReceived).AccountId);
        }
        else if(v == "3")
        {
            return null;
        }
        else if(v == "4")
        {

            return Accounts.FirstOrDefault(a => a.Account.Id == allSelectedAccounts.First(e => e.SelectedAccountType == SelectedAccountTypes.ChequeLaterToReceived).AccountId);
        }
        return null;
    }

    private async void Submit()
    {
        // The checks run in order, so only the first failing rule is reported and nothing is
        // saved.
        if (IsVagozari && VagozarPerson == null)
        {
            dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است");
        }
        else if (IsBack && HavePersonFloat && VagozarPerson == null)
        {
            dialogService.ShowMessageDialog("هشدار", "شخص انتخاب نشده است");
        }
        else if (Account == null)
        {
            dialogService.ShowMessageDialog("هشدار", "کدینگ انتخاب نشده است");
        }
        else
        {
            // Received is only an initial value; the chain below always replaces it, falling back
            // to Spent when none of IsJaryan, IsVagozari or IsBack is set.
            var statusType = ChequeStatuses.Received;
            if (IsJaryan)
            {
                statusType = ChequeStatuses.LaterToReceived;
            }
            else if (IsVagozari)
            {
                statusType = ChequeStatuses.Transferred;
            }
            else if (IsBack)
            {
                statusType = ChequeStatuses.Back;
            }
            else
            {
                statusType = ChequeStatuses.Spent;
            }
            // Pairs each cheque with the status row the service returned, for PrintStatus after
            // the loop.
            Dictionary<ChequeDto, ExChequeStatuses> printItems = new Dictionary<ChequeDto, ExChequeStatuses>();
            try
            {
                foreach (var item in Cheques)
                {
                    // The latest status is the wrapper with the highest Row in the DTO's
                    // ChequeStatuses, not in the entity list that is appended to at the end of the
                    // loop.
                    var currentStatus = item.ChequeStatuses.OrderByDescending(a => a.ChequeStatus.Row).FirstOrDefault();

                    // Floats are gathered before any status is removed, because GetPreFloats looks
                    // up the document by this status's Id.
                    var floats = GetPreFloats(currentStatus.ChequeStatus, item.Cheque, statusType);

                    var accountId = Account.Account.Id;
                    // Moving a transferred cheque back passes the account configured for
                    // ChequeTransferred instead of the chosen one, while the new row still records
                    // Account.
                    if (currentStatus.ChequeStatus.ChequeStatus == ChequeStatuses.Transferred &&
                        statusType == ChequeStatuses.Back)
                    {
                        accountId = allSelectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.ChequeTransferred).AccountId;
                    }

                    // Person and float group come from VagozarPerson when one is chosen, otherwise
                    // they carry over from the current status. Row is one past the highest
                    // existing row, e.g. rows 1 and 2 give 3, and it is 1 when the list is null.
                    // The description always quotes the first cheque's number and receipt date,
                    // then Desc.
                    var currentStep = new ExChequeStatuses
                    {

                        ChequeId = item.Cheque.Id,
                        ChequeStatus = statusType,
                        Date = TransferDate,
                        FloatGroupId = VagozarPerson?.FloatGroup?.Id ?? currentStatus?.ChequeStatus?.FloatGroupId,
                        PersonId = VagozarPerson?.FloatItem?.Id ?? currentStatus?.ChequeStatus?.PersonId,
                        Row = item?.Cheque?.ChequeStatuses?.Max(a => a.Row) + 1 ?? 1,
                        UserId = ConstValues.User.Id,
                        AccountId = Account.Account.Id,
                        Desc = $"چک شماره {Cheques.First().Cheque.Number} سررسید {Cheques.First().ReceiptDate} - {Desc}",
                        Cheque = item.Cheque
                    };
                    // A back move from LaterToReceived first deletes that latest status and falls
                    // back to the status before it. That status's account from GetAccountId
                    // becomes the account passed to the service, or 0 when it maps to none.
                    if (statusType == ChequeStatuses.Back &&
                        currentStatus.ChequeStatus.ChequeStatus == ChequeStatuses.LaterToReceived)
                    {

                        await exService.RemoveLatestChequeStatus(currentStatus.ChequeStatus);
                        currentStatus = item.ChequeStatuses
                            .Where(a => a.ChequeStatus != currentStatus.ChequeStatus)
                            .OrderByDescending(a => a.ChequeStatus.Row).FirstOrDefault();
                        accountId = GetAccountId(currentStatus.ChequeStatus) ?? 0;
                    }
                    // The service gets the new row, the account chosen above, the account of the
                    // highest-row entity status, the status being left and the collected floats,
                    // and returns the stored row.
                    var status = await exService.AddChequeStatus(currentStep, accountId,
                        item.Cheque.ChequeStatuses.OrderByDescending(a => a.Row).First().AccountId,
                        currentStatus.ChequeStatus, floats);
                    printItems.Add(item,status);
                    // Appending keeps the entity history current, so later Row and account lookups
                    // on this cheque include the new row.
                    item.Cheque.ChequeStatuses.Add(status);
                }

                // Printing and closing happen only after every cheque succeeded; the dialog result
                // carries the target status and the full cheque list.
                PrintStatus(printItems);
                var parameters = new DialogParameters { { "targetStatus", statusType },
                    { "editedCheques" , Cheques.ToList() } };
                RequestClose.Invoke(new DialogResult(ButtonResult.Yes, parameters));
            }
            catch (Exception)
            {
                // Any exception leaves the dialog open, and statuses added for earlier cheques
                // before the failure stay added.
                dialogService.ShowMessageDialog("هشدار", "خطا در انجام عملیات، لطفا مجددا تلاش کنید");
            }

        }
    }

    /// <summary>
    /// Chooses the float articles that go with the new status. A cheque with a PersonId gets none,
    /// unless a Transferred cheque is going Back. In every other case, e.g. PersonId null, the
    /// articles come from the cycle-payment document referenced by the current status, or from a
    /// person the user picks.
    /// </summary>
    private List<FloatDocArticles> GetPreFloats(ExChequeStatuses chequeStatus, ExCheques cheque, ChequeStatuses newStatus)
    {
        if (cheque.PersonId != null && (chequeStatus.ChequeStatus != ChequeStatuses.Transferred
                                        || newStatus != ChequeStatuses.Back))
        {
            return new List<FloatDocArticles>();
        }

        var doc = accountService.GetDocFromReference(DocReferenceTypes.CyclePayment,
            chequeStatus.Id);

        // Without a document, the user chooses among people from every Person-type float group in
        // all group accounts, not only those linked to Account.
        if (doc == null)
        {
            var groups = allGroupAccounts.Where(a => a.FloatGroup.FloatType == FloatTypes.Person)
                .Select(a => a.FloatGroup);
            List<FloatItemGroups> itemGroups = groups.SelectMany(a => a.ItemGroups).ToList();
            itemGroups.ForEach(a =>
            {
                // Sets each item group's back reference so the DTOs built below carry their group.
                a.FloatGroup = groups.First(x => x.Id == a.FloatGroupId);
            });
            var persons = itemGroups.Select(a => new FloatItemGroupDto() { FloatGroup = a.FloatGroup, FloatItem = a.FloatItem })
                .Distinct().ToList();
            var dialogParameters = new DialogParameters { { "persons", persons } };
            var result = new List<FloatDocArticles>();
            // result is read after ShowDialog returns and stays empty unless the picker closes
            // with OK and returns a person.
            dialogService.ShowDialog("SelectPersonDView", dialogParameters, r =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    var person = r.Parameters.GetValue<FloatItemGroupDto>("person");
                    result = new List<FloatDocArticles>
                    {
                        new FloatDocArticles { FloatItemId = person.FloatItem.Id, FloatGroupId = person.FloatGroup.Id }
                    };
                }
            });
            return result;
        }

        // Copies only the float item and group ids of every article under the document's children
        // into new objects.
        return doc.Children
            .SelectMany(x => x.FloatDocArticles).ToList().
            Select(a => new FloatDocArticles { FloatItemId = a.FloatItemId, FloatGroupId = a.FloatGroupId })
            .ToList();
    }

    /// <summary>
    /// Converts a status back to its option code and resolves the account through GetAccountByTx.
    /// E.g. Received maps to 4 and yields the ChequeLaterToReceived account, while LaterToReceived
    /// and Spent map to 0 and 3 and yield null.
    /// </summary>
    private int? GetAccountId(ExChequeStatuses chequeStatus)
    {
        string? chequeType = null;
        switch (chequeStatus.ChequeStatus)
        {
            case ChequeStatuses.LaterToReceived:
                chequeType = "0";
                break;
            case ChequeStatuses.Transferred:
                chequeType = "1";
                break;
            case ChequeStatuses.Back:
                chequeType = "2";
                break;
            case ChequeStatuses.Spent:
                chequeType = "3";
                break;
            case ChequeStatuses.Received:
                chequeType = "4";
                break;
        }

        // A status outside the five listed values leaves the code null and throws.
        if (string.IsNullOrEmpty(chequeType))
        {
            throw new KeyNotFoundException($"AccountId not found with status {chequeStatus.Id}! ");
        }
        return GetAccountByTx(chequeType)?.Account?.Id;
    }

    /// <summary>
    /// Builds one report per printed cheque from the same template, then adds them all as
    /// sub-reports of a single report that is rendered and shown.
    /// </summary>
    private void PrintStatus(Dictionary<ChequeDto, ExChequeStatuses> printItems)
    {
        string path = "Reports/TransferChequeReport.mrt";
        List<StiReport> reports = new List<StiReport>();
        foreach (var statusPair in printItems)
        {
            StiReport report = new StiReport();
            report.Load(path);
            var cheque = statusPair.Key;
            var currentStatus = statusPair.Value;
            // When IsVagozari is set, the chosen person's name follows the status label.
            report.Dictionary.Variables["StatusName"].Value =
                IsVagozari ? GetStatusName(currentStatus.ChequeStatus) + " به " + VagozarPerson.FloatItem.Name :
                GetStatusName(currentStatus.ChequeStatus) ?? "";
            report.Dictionary.Variables["Date"].Value = currentStatus.Date.ConvertMiladiToShamsi("yyyy/MM/dd");
            report.Dictionary.Variables["ChequeUId"].Value = cheque.Cheque.UId.ToString();
            report.Dictionary.Variables["ChequeNumber"].Value = cheque.Cheque.Number.ToString();
            report.Dictionary.Variables["ChequeBankName"].Value = cheque.Cheque.BankName;
            report.Dictionary.Variables["ChequePrice"].Value = cheque.Cheque.Price.ToString();
            // The source status is the last entry in StepItems, built for the selected or first
            // cheque, so every printed cheque shows the same value.
            report.Dictionary.Variables["ChequeFromStatus"].Value = StepItems.Last().ModelText;
            // A name is printed only when the cheque has no VagozarPerson text; it prefers the
            // cheque's Person and falls back to the new status's Person.
            report.Dictionary.Variables["Person"].Value = string.IsNullOrEmpty(cheque.VagozarPerson) ?
                cheque.Person?.Name ?? currentStatus.Person?.Name : string.Empty;

            reports.Add(report);
        }
        StiReport report1 = new StiReport();
        foreach (var item in reports)
        {
            report1.SubReports.Add(item);
        }
        report1.RenderWithWpf();
        report1.ShowWithWpf();

    }


    public string Title => "مدیریت چک";
    public event Action<IDialogResult> RequestClose;

    /// <summary>
    /// Configured accounts per SelectedAccountTypes, loaded in OnDialogOpened; TxType and Submit
    /// call First on it, which throws when a needed type is absent.
    /// </summary>
    private IEnumerable<AccSelectedAccounts> allSelectedAccounts;
    private ChequeDto selectedCheque;
    private bool isVosulBankEnabled;
    private string desc;
    private ExBanks vosulBank;
    private bool isAccountEnabled;
    /// <summary>
    /// Links between float groups and accounts, filtered per account by SetPersons and across all
    /// accounts by GetPreFloats.
    /// </summary>
    private IEnumerable<FloatGroupAccounts> allGroupAccounts;
    private ExChequeStatuses preStatus;
    private string chequeNumber;
    private string chequeReceiptDate;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Load order matters. Accounts and allSelectedAccounts must be filled before SetVisibles,
    /// because TxType looks up accounts from both, and allGroupAccounts must be ready before any
    /// Account assignment triggers SetPersons.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        // Only leaf accounts, those without children, are offered, ordered by code.
        Accounts.AddRange((await accountService.GetRawAccountsWithParent(true))
            .Result.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code)
            .ToList());

        allGroupAccounts = await accountService.GetAllGroupAccounts();

        allSelectedAccounts = await accountService.GetAllSelectedAccounts();

        // The cheques list must not be empty, because the steps below read Cheques.First().
        Cheques.AddRange(parameters.GetValue<List<ChequeDto>>("cheques"));

        chequeStatus = parameters.GetValue<ChequeStatuses>("chequeStatus");

        var a = Banks;
        var colbanks = await exService.GetBanks();
        a.AddRange(colbanks);
            
        SetVisibles(chequeStatus);
        SetSteps(Cheques.First());
        Desc = Cheques.First().Cheque.Desc;
        ChequeReceiptDate = Cheques.First().ReceiptDate;
        IsLoaded = false;

    }

    /// <summary>
    /// Replaces StepItems with one item per entity status in list order, each with its label and a
    /// Shamsi MM/dd date, then raises a change notification for StepsFilled.
    /// </summary>
    private void SetSteps(ChequeDto cheque)
    {
        StepItems.Clear();
        StepItems.AddRange(cheque.Cheque.ChequeStatuses.Select(a => new StepViewItem
        {
            ModelText = GetStatusName(a.ChequeStatus),
            Date = a.Date.ConvertMiladiToShamsi("MM/dd")
        }));
        RaisePropertyChanged("StepsFilled");

    }

    /// <summary>
    /// Statuses outside the five listed give an empty label.
    /// </summary>
    private string GetStatusName(ChequeStatuses chequeStatus)
    {
        switch (chequeStatus)
        {
            case ChequeStatuses.Back:
                return "برگشت";
            case ChequeStatuses.Transferred:
                return "واگذاری";
            case ChequeStatuses.LaterToReceived:
                return "در جریان وصول";
            case ChequeStatuses.Received:
                return "دریافت شده";
            case ChequeStatuses.Spent:
                return "وصولی";
        }

        return string.Empty;
    }


    /// <summary>
    /// Received keeps all options and starts on option 0. LaterToReceived disables the Jaryan
    /// switch and starts on option 1. Transferred disables the Vagozar switch, disables Back when
    /// the first cheque has no PersonId, and starts on option 0. Back disables Vagozar, Vosul and
    /// Back and starts on option 0. Any other status leaves the defaults.
    /// </summary>
    private void SetVisibles(ChequeStatuses chequeStatus)
    {
        if (chequeStatus == ChequeStatuses.Received)
        {
            IsJaryan = true;
            IsVosulEnabled = true;
            TxType("0");
        }
        else if (chequeStatus == ChequeStatuses.LaterToReceived)
        {
            IsJaryanEnabled = false;
            IsVagozarPersonEnabled = true;
            IsVosulEnabled = true;
            IsVagozari = true;
            TxType("1");

        }
        else if (chequeStatus == ChequeStatuses.Transferred)
        {
            IsVagozarPersonEnabled = false;
            IsVagozarEnabled = false;
            IsJaryan = true;
            if (Cheques.First().Cheque.PersonId == null)
            {
                IsBackEnabled = false;
            }
            TxType("0");
        }
        else if (chequeStatus == ChequeStatuses.Back)
        {
            IsVagozarPersonEnabled = false;
            IsVagozarEnabled = false;
            IsJaryan = true;
            IsVosulEnabled = false;
            IsBackEnabled = false;
            TxType("0");
        }
        
    }

    /// <summary>
    /// Fills Persons with the person float items of Person-type groups linked to this account,
    /// wiring each item group's FloatGroup first, then sets HavePersonFloat. A null account leaves
    /// Persons empty.
    /// </summary>
    private void SetPersons(AccAccounts account)
    {
        Persons.Clear();
        if (account != null)
        {
            var groups = allGroupAccounts.Where(a => a.FloatGroup.FloatType == FloatTypes.Person
                                                     && a.AccountId == account.Id).Select(a => a.FloatGroup);
            List<FloatItemGroups> itemGroups = groups.SelectMany(a => a.ItemGroups).ToList();
            itemGroups.ForEach(a =>
            {
                a.FloatGroup = groups.First(x => x.Id == a.FloatGroupId);
            });
            Persons.AddRange(itemGroups.Select(a => new FloatItemGroupDto() { FloatGroup = a.FloatGroup, FloatItem = a.FloatItem }).Distinct());
        }

        HavePersonFloat = Persons.Any();

    }
}

/// <summary>
/// One row of the status history shown in the dialog: a status label and a short date.
/// </summary>
public class StepViewItem
{
    public string ModelText { get; set; }
    public string Date { get; set; }
}
