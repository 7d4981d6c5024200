/*
 * Merges several existing documents, handed in through the dialog parameters, into one new
 * document. On opening, it stores the incoming documents, builds a default description from their
 * numbers, and proposes the next free document number. Submit packs the edited number, date and
 * description into a new document record. It passes that record with the stored list to the
 * repository merge and returns the outcome to the caller under the "result" parameter.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Prism.Commands;
using Prism.Services.Dialogs;
using static Velviria.Libs.Data.ConstValues;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class DocMergeDViewModel : ViewModelBase,IDialogAware
{
    private List<DocDto> docs = new();
    private DateTime? docDate = DateTime.Now;
    private int docNum;
    private int firstFreeDocNum;
    private string docDesc;
    public bool CanCloseDialog()
    {
        return true;
    }

    public event Action<IDialogResult> RequestClose;

    public DelegateCommand SubmitCommand { get; set; }

    public int DocNum
    {
        get { return docNum; }
        set { SetProperty(ref docNum, value); }
    }
    public int FirstFreeDocNum
    {
        get { return firstFreeDocNum; }
        set { SetProperty(ref firstFreeDocNum, value); }
    }
    public DateTime? DocDate
    {
        get { return docDate; }
        set { SetProperty(ref docDate, value); }
    }

    public string DocDesc
    {
        get { return docDesc; }
        set { SetProperty(ref docDesc, value); }
    }

    public override bool IsRepeat => true;

    private readonly IAccountRepository accountRepository;
    public DocMergeDViewModel(IAccountRepository accountRepository)
    {
        SubmitCommand = new DelegateCommand(Submit);
        this.accountRepository =accountRepository;
    }

    /// <summary>
    /// The new record is marked both as created from a merge and as automatic, and a cleared date
    /// falls back to the current time.
    /// </summary>
    private async void Submit()
    {
        AccDocs accDocs = new()
        {
            SaleMaliId = SaleMali.Id,
            IsCreateFromMerge = true,
            IsAuto = true,
            UId = DocNum,
            Cat = DocCats.Normal,
            UserId = User.Id,
            Desc = DocDesc,
            DocDate = DocDate ?? DateTime.Now,
            IsActiveReport = true,
            Status = DocStatus.Created
        };

        var res = await accountRepository.MergeDocs(accDocs, docs);

        var p = new DialogResult(ButtonResult.OK);
        p.Parameters.Add("result", res);
        RequestClose.Invoke(p);
    }

    public void OnDialogClosed()
    {
        
    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        docs.AddRange(parameters.GetValue<IEnumerable<DocDto>>("docs"));

        DocDesc = "ادغام اسناد ";
        foreach (var doc in docs)
        {
            DocDesc += $"{doc.Doc.UId}-";
        }
        // Drops the final character, which is the "-" after the last number, so numbers 12 and 15
        // give the prefix followed by "12-15".
        DocDesc = DocDesc[..(DocDesc.Length - 1)];

        
        // With nullable arithmetic, a null from the call stays null after + 1 and the number
        // becomes 1, while a latest number of 41 gives 42.
        FirstFreeDocNum = await accountRepository.GetLatestDocUIdAsync(SaleMali.Id) + 1 ?? 1;
        DocNum = FirstFreeDocNum;
    }
}
