/*
 * A Prism dialog view model that creates or edits a bank record along with its cheque notebooks.
 * OnDialogOpened loads the leaf accounts, then either fills the fields from a passed-in bank (edit
 * mode) or fetches a UId for a new bank. Notebooks are built locally with generated page numbers;
 * deleting one that is already stored removes it through the exchequer service straight away.
 * Submit checks the required fields, updates or inserts the bank with every listed notebook, and
 * closes the dialog with the saved bank under the "bank" key. OnDialogOpened must run before
 * Submit, because it sets isEdit and preBank.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Core.Extensions;

namespace Velviria.Modules.Exchequer.ViewModels;
internal class AddBankDViewModel : BindableBase, IDialogAware
{
    #region Fields
    string subject, name, branchCode, number, cardNumber, shebaNumber, status;
    int uId;

    AccountDto bankAccount, payableAccount, uponReceptAccount;

    private readonly ISharedAccountService accountService;
    private readonly IExchequerService exchequerService;
    private readonly IDialogService dialogService;

    /// <summary>
    /// The bank received in edit mode. Submit changes it in place and passes it to UpdateBank; in
    /// create mode it stays null and is not used.
    /// </summary>
    ExBanks preBank;
    /// <summary>
    /// Set only when the open parameters contain an "isEdit" key; it decides whether Submit updates
    /// or inserts.
    /// </summary>
    bool isEdit;
    #endregion

    /// <summary>
    /// Input fields for the next notebook. AddNotebook clears them after each successful add.
    /// </summary>
    string notebookName, firstPageNumber;
    int pagesCount;


    #region Properties
    public string NotebookName
    {
        get => notebookName;
        set => SetProperty(ref notebookName, value);
    }
    public string FirstPageNumber
    {
        get => firstPageNumber;
        set => SetProperty(ref firstPageNumber, value);
    }
    public int PagesCount
    {
        get => pagesCount;
        set => SetProperty(ref pagesCount, value);
    }
    public string Status
    {
        get => status;
        set => SetProperty(ref status, value);
    }
    public string Name
    {
        get => name;
        set => SetProperty(ref name, value);
    }
    public string BranchCode
    {
        get => branchCode;
        set => SetProperty(ref branchCode, value);
    }
    public string Number
    {
        get => number;
        set => SetProperty(ref number, value);
    }
    public string CardNumber
    {
        get => cardNumber;
        set => SetProperty(ref cardNumber, value);
    }
    public string ShebaNumber
    {
        get => shebaNumber;
        set => SetProperty(ref shebaNumber, value);
    }
    public string Subject
    {
        get => subject;
        set => SetProperty(ref subject, value);
    }
    public int UId
    {
        get => uId;
        set => SetProperty(ref uId, value);
    }
    public AccountDto BankAccount
    {
        get => bankAccount;
        set => SetProperty(ref bankAccount, value);
    }
    public AccountDto PayableAccount
    {
        get => payableAccount;
        set => SetProperty(ref payableAccount, value);
    }
    public AccountDto UponReceptAccount
    {
        get => uponReceptAccount;
        set => SetProperty(ref uponReceptAccount, value);
    }

    public DelegateCommand<NotebookDto> DeleteNotebookCommand { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand AddNotebookCommand { get; set; }
    /// <summary>
    /// Row is the 1-based position at the moment a notebook is added or loaded; deleting a notebook
    /// does not renumber the others.
    /// </summary>
    public ObservableCollection<NotebookDto> Notebooks { get; set; } = new();

    /// <summary>
    /// Holds only accounts with no children. The three selected account properties are looked up in
    /// this list when editing.
    /// </summary>
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();
    #endregion

    #region Ctor
    public AddBankDViewModel(
        ISharedAccountService accountService,
        IExchequerService exchequerService,
        IDialogService dialogService)
    {
        #region Commands
        SubmitCommand = new(Submit);
        AddNotebookCommand = new(AddNotebook);
        DeleteNotebookCommand = new(DeleteNotebook);
         #endregion

        #region Services
        this.accountService = accountService;
        this.exchequerService = exchequerService;
        this.dialogService = dialogService;
        #endregion
    }
    #endregion

    /// <summary>
    /// A null argument does nothing. An Id of 0 means the notebook was never stored, so it is only
    /// dropped from the list. A stored notebook must first pass CanNotebookDeleted and is then
    /// removed from storage immediately, independent of Submit.
    /// </summary>
    void DeleteNotebook(NotebookDto notebook)
    {
        if (notebook == null)
            return;
        dialogService.ShowMessageDialog("هشدار", "آیا از حذف این دسته چک اطمینان دارید؟",
            MessageDialogType.YesNo,
            async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    if (notebook.Notebook.Id != 0)
                    {
                        if (!await exchequerService.CanNotebookDeleted(notebook.Notebook.Id))
                        {
                            dialogService.ShowMessageDialog("هشدار", "امکان حذف این دسته چک وجود ندارد", MessageDialogType.Ok);
                            return;
                        }

                        await exchequerService.RemoveNotebook(notebook.Notebook);
                    }

                    // Runs for both unsaved notebooks and stored ones that were removed
                    // successfully; a refused deletion returns before reaching this line.
                    Notebooks.Remove(notebook);
                }
            });
    }

    void AddNotebook()
    {
        // The first page number must end in at least one digit, because GetNotebookPages
        // increments only that trailing digit run. For example "AB0099" passes and "AB" fails.
        if (string.IsNullOrEmpty(NotebookName) || string.IsNullOrEmpty(FirstPageNumber) || PagesCount <= 0
            || !Regex.IsMatch(FirstPageNumber, @"\d+$"))
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید", MessageDialogType.Ok);
            return;
        }

        ExCheckNotebooks notebook = new()
        {
            Name = NotebookName,
            PagesCount = PagesCount,
        };

        var pages = GetNotebookPages(FirstPageNumber, PagesCount);
        notebook.Pages = pages;
        Notebooks.Add(new NotebookDto()
        {
            Notebook = notebook,
            Row = Notebooks.Count + 1
        });

        // Resets the inputs so the next notebook starts empty; PagesCount returns to 0.
        NotebookName = FirstPageNumber = string.Empty;
        PagesCount = default;

    }

    /// <summary>
    /// Keeps everything before the trailing digits and increments only those digits. The digits are
    /// held as a BigInteger, so long serials cannot overflow, and they are left-padded to the
    /// original width. Example: "AB0099" with 3 pages gives suffix "0099" (width 4) and start 99,
    /// producing AB0099, AB0100 and AB0101 on pages 1 to 3.
    /// </summary>
    List<ExCheckNotebookPages> GetNotebookPages(string firstPageNumber, int pagesCount)
    {
        List<ExCheckNotebookPages> pages = new();
        string suffix = Regex.Match(firstPageNumber, @"\d+$").Value;
        var suffixCount = suffix.Count();
        BigInteger firstVal = BigInteger.Parse(suffix);

        for (int i = 0; i < pagesCount; i++)
        {
            pages.Add(new ExCheckNotebookPages()
            {
                IsUsed = false,
                Page = i + 1,
                Number = Regex.Replace(firstPageNumber, @"\d+$", firstVal.ToString().PadLeft(suffixCount, '0'))
            });
            firstVal += 1;
        }

        return pages;
    }

    /// <summary>
    /// Status is cleared first so an earlier validation message does not remain visible. Only Name
    /// and the three accounts are required; the number, branch, card and sheba fields may be empty.
    /// </summary>
    async void Submit()
    {
        Status = string.Empty;
        if (string.IsNullOrEmpty(Name) || BankAccount == null || PayableAccount == null || UponReceptAccount == null)
        {
            Status = "لطفا مقادیر مورد نیاز را تکمیل کنید";
            return;
        }

        ExBanks bank;
        if (isEdit)
        {
            // In edit mode the existing entity is updated in place, and its UId is left as it was
            // loaded.
            preBank.AcountNumber = Number;
            preBank.BankAccount = BankAccount.Account;
            preBank.BranchCode = BranchCode;
            preBank.CardNumber = CardNumber;
            preBank.Name = Name;
            preBank.PayableAccount = PayableAccount.Account;
            preBank.ShebaNumber = ShebaNumber;
            preBank.UponReceptAccount = UponReceptAccount.Account;
            // Every notebook currently in the list is sent with the bank. Removed notebooks were
            // already deleted by DeleteNotebook.
            preBank.Notebooks = Notebooks.Select(a => a.Notebook).ToList();

            bank = await exchequerService.UpdateBank(preBank);
        }
        else
        {
            bank = new()
            {
                AcountNumber = Number,
                BankAccount = BankAccount.Account,
                BranchCode = BranchCode,
                CardNumber = CardNumber,
                Name = Name,
                PayableAccount = PayableAccount.Account,
                ShebaNumber = ShebaNumber,
                UId = UId,
                UponReceptAccount = UponReceptAccount.Account,
                Notebooks = Notebooks.Select(a => a.Notebook).ToList()
            };

            bank = await exchequerService.InsertBank(bank);
        }

        // The caller receives the entity returned by the service, not the object built here.
        DialogParameters param = new();
        param.Add("bank", bank);

        RequestClose(new DialogResult(ButtonResult.Yes, param));
    }

    #region IDialogAware Implementation
    public string Title => "مدیریت بانک";

    public event Action<IDialogResult> RequestClose;

    /// <summary>
    /// Closing is never blocked, whether or not the bank was submitted.
    /// </summary>
    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {

    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        var accounts = await accountService.GetRawAccountsWithParent(true);

        // Keeps only accounts whose Children is null or empty, sorted by account code.
        Accounts.AddRange(accounts.Result.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));

        // Edit mode depends only on the "isEdit" key being present, not on its value. A "bank"
        // parameter must then be supplied as well.
        if (parameters.ContainsKey("isEdit"))
        {
            isEdit = true;

            Subject = "ویرایش بانک";
            preBank = parameters.GetValue<ExBanks>("bank");

            Name = preBank.Name;
            Number = preBank.AcountNumber;
            CardNumber = preBank.CardNumber;
            ShebaNumber = preBank.ShebaNumber;
            BranchCode = preBank.BranchCode;
            UId = preBank.UId;
            // Single throws if the stored account Id does not match exactly one leaf account.
            BankAccount = Accounts.Single(a => a.Account.Id == preBank.BankAccountId);
            PayableAccount = Accounts.Single(a => a.Account.Id == preBank.PayableAccountId);
            UponReceptAccount = Accounts.Single(a => a.Account.Id == preBank.UponReceptAccountId);

            // Notebooks are loaded from the service by bank Id and numbered 1, 2, … in the order
            // returned.
            var notebooks = await exchequerService.GetBankNotebooks(preBank.Id);
            Notebooks.AddRange(notebooks.Select((a,i) => new NotebookDto()
            { Notebook = a, Row = i + 1 }));

        }
        else
        {
            Subject = "تعریف بانک جدید";
            // This UId is used only by the insert path in Submit.
            UId = await exchequerService.GetLatestBankUId();
        }
    }

    #endregion
}
