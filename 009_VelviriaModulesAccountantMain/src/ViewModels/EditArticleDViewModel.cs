/*
 * Edits one accounting article line in a dialog. The caller passes the article, the selectable
 * accounts, the chosen account and the links between accounts and float groups. The view model
 * splits the amount into debit and credit fields and restores the existing person, project and
 * cost-center selections. Choosing an account clears the three float-item lists and reloads only
 * the kinds that the links require for that account, with a version counter so that a slower load
 * for a previous account cannot fill them. Submit validates the fields, builds a new article and
 * returns it as the "article" parameter.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using static Velviria.Libs.Data.ConstValues;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class EditArticleDViewModel : ViewModelBase,IDialogAware
{
    private decimal bedAmount;
    private decimal besAmount;
    private AccDocArticles article;
    private IEnumerable<FloatGroupAccounts> floatGroupAccounts;
    private string articleDesc;
    private string articleStatus;
    private bool havePersonFloat;
    private bool haveProjectFloat;
    private bool haveCostCenterFloat;
    private FloatItemGroupDto personGroupDto;
    private FloatItemGroupDto projectGroupDto;
    private FloatItemGroupDto costCenterGroupDto;
    /// <summary>
    /// Incremented on every account change; each float-item load remembers the value it started
    /// with and stops adding items once the two no longer match.
    /// </summary>
    private int floatLoadVersion;

    public bool HavePersonFloat
    {
        get { return havePersonFloat; }
        set { SetProperty(ref havePersonFloat, value); }
    }
    public bool HaveCostCenterFloat
    {
        get { return haveCostCenterFloat; }
        set { SetProperty(ref haveCostCenterFloat, value); }
    }
    public bool HaveProjectFloat
    {
        get { return haveProjectFloat; }
        set { SetProperty(ref haveProjectFloat, value); }
    }

    public FloatItemGroupDto PersonGroupDto
    {
        get { return personGroupDto; }
        set { SetProperty(ref personGroupDto, value); }
    }
    public FloatItemGroupDto ProjectGroupDto
    {
        get { return projectGroupDto; }
        set { SetProperty(ref projectGroupDto, value); }
    }
    public FloatItemGroupDto CostCenterGroupDto
    {
        get { return costCenterGroupDto; }
        set { SetProperty(ref costCenterGroupDto, value); }
    }

    public decimal BedAmount
    {
        get { return bedAmount; }
        set { SetProperty(ref bedAmount, value); }
    }
    public decimal BesAmount
    {
        get { return besAmount; }
        set { SetProperty(ref besAmount, value); }
    }

    public AccDocArticles Article
    {
        get { return article; }
        // Setting the article also sets Account, which starts a float-item load, so the float
        // group links must already be assigned. Only the field matching the article's nature is
        // filled, so a credit of 500 gives BedAmount 0 and BesAmount 500.
        set
        {
            SetProperty(ref article, value);
            Account = new AccountDto { Account = value.Account };
            ArticleDesc = value.Desc;
            BedAmount = value.Type == ArticleNature.Debit ? value.Amount : decimal.Zero;
            BesAmount = value.Type == ArticleNature.Credit ? value.Amount : decimal.Zero;
        }
    }

    public string ArticleStatus
    {
        get { return articleStatus; }
        set { SetProperty(ref articleStatus, value); }
    }

    public string ArticleDesc
    {
        get { return articleDesc; }
        set { SetProperty(ref articleDesc, value); }
    }
    public event Action<IDialogResult> RequestClose;

    public DelegateCommand SubmitCommand { get; set; }

    private AccountDto account;
    public AccountDto Account
    {
        get { return account; }
        set
        {
            SetProperty(ref account, value);
            // Bumping the version before clearing makes any load still waiting on the repository
            // drop its results for the old account.
            floatLoadVersion++;
            Persons.Clear();
            CostCenters.Clear();
            Projects.Clear();
             
            if (value != null)
            {
               // The load is not awaited, so the setter returns at once and the lists fill as each
               // repository call completes.
               Task.FromResult( SetFloatItems(value));
            }
        }
    }

    public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new();
    public ObservableCollection<FloatItemGroupDto> Projects { get; set; } = new();
    public ObservableCollection<FloatItemGroupDto> CostCenters { get; set; } = new();
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();
    public override bool IsRepeat => true;

    public bool CanCloseDialog()
    {
        return true;
    }

    private readonly IAccountRepository accountRepository;
    public EditArticleDViewModel(IAccountRepository accountRepository)
    {
        SubmitCommand = new DelegateCommand(Submit);
        this.accountRepository = accountRepository;
    }

    private void Submit()
    {
        // Cleared first so a message from an earlier failed attempt does not remain after success;
        // each failed check sets its own message and returns without closing the dialog.
        ArticleStatus = string.Empty;

        if (Account is null)
        {
            ArticleStatus = "لطفا مقادیر خواسته شده را تکمیل کنید";
            return;
        }

        // Debit wins whenever BedAmount is positive: Bed 200 and Bes 0 give a debit of 200, Bed 0
        // and Bes 500 give a credit of 500, and two zeros give a credit of zero. The row number is
        // carried over from the original article.
        var article = new AccDocArticles()
        {
            AccountId = Account.Account.Id,
            Desc = ArticleDesc,
            Amount = BedAmount > decimal.Zero ? BedAmount : BesAmount,
            IsActive = true,
            Row = Article.Row,
            Type = BedAmount > decimal.Zero ? ArticleNature.Debit : ArticleNature.Credit,
            UserId = User.Id,
            Account = Account.Account,
            FloatDocArticles = new List<FloatDocArticles>()
        };

        // Every float kind the account requires must have a selected item; one entry is added per
        // required kind, in person, project, cost-center order.
        if (HavePersonFloat)
        {
            if (PersonGroupDto is null)
            {
                ArticleStatus = "شخص نمی تواند در این حساب خالی باشد";
                return;
            }
            article.FloatDocArticles.Add(new FloatDocArticles()
            {
                FloatGroup = PersonGroupDto.FloatGroup,
                FloatItem = PersonGroupDto.FloatItem,
            });
        }

        if (HaveProjectFloat)
        {
            if (ProjectGroupDto is null)
            {
                ArticleStatus = "پروژه نمی تواند در این حساب خالی باشد";
                return;
            }
            article.FloatDocArticles.Add(new FloatDocArticles()
            {
                FloatGroupId = ProjectGroupDto.FloatGroup.Id,
                FloatGroup = ProjectGroupDto.FloatGroup,
                FloatItem = ProjectGroupDto.FloatItem,
                FloatItemId = ProjectGroupDto.FloatItem.Id,
            });
        }

        if (HaveCostCenterFloat)
        {
            if (CostCenterGroupDto is null)
            {
                ArticleStatus = "مرکز هزینه نمی تواند در این حساب خالی باشد";
                return;
            }
                article.FloatDocArticles.Add(new FloatDocArticles()
            {
                FloatGroupId = CostCenterGroupDto.FloatGroup.Id,
                FloatGroup = CostCenterGroupDto.FloatGroup,
                FloatItem = CostCenterGroupDto.FloatItem,
                FloatItemId = CostCenterGroupDto.FloatItem.Id,
            });
        }

        var p = new DialogParameters();
        p.Add("article", article);

        // Only this path closes the dialog, and the caller receives the new article with the OK
        // result under the "article" key.
        RequestClose.Invoke(new DialogResult(ButtonResult.OK, p));
    }


    private async Task SetFloatItems(AccountDto value)
    {
        // Captured before any await so that later checks can tell whether Account changed while a
        // repository call was pending.
        var version = floatLoadVersion;
        if (value is not null)
        {
            // The three flags are set synchronously from the links passed at opening: a kind is
            // required when any link matches both this account's id and that float type.
            HavePersonFloat =
                                floatGroupAccounts.Any(a => a.AccountId == value.Account.Id
                                && a.FloatGroup.FloatType == FloatTypes.Person);
            HaveProjectFloat =
                                floatGroupAccounts.Any(a => a.AccountId == value.Account.Id
                                && a.FloatGroup.FloatType == FloatTypes.Project);
            HaveCostCenterFloat =
                                floatGroupAccounts.Any(a => a.AccountId == value.Account.Id
                                && a.FloatGroup.FloatType == FloatTypes.CostCenter);

        }

        // The lists load one after another, and a version mismatch after any call also stops the
        // loads that follow it.
        if (HavePersonFloat)
        {
            var persons = await accountRepository.GetFloatItemGroups(value.Account.Id, FloatTypes.Person);
            if (version != floatLoadVersion) return;
            Persons.AddRange(persons);
        }
        if (HaveProjectFloat)
        {
            var projects = await accountRepository.GetFloatItemGroups(value.Account.Id, FloatTypes.Project);
            if (version != floatLoadVersion) return;
            Projects.AddRange(projects);
        }
        if (HaveCostCenterFloat)
        {
            var costCenters = await accountRepository.GetFloatItemGroups(value.Account.Id, FloatTypes.CostCenter);
            if (version != floatLoadVersion) return;
            CostCenters.AddRange(costCenters);
        }
        
    }
    public void OnDialogClosed()
    {

    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        // Must be assigned before Article, whose setter starts a load that reads these links.
        floatGroupAccounts = parameters.GetValue<IEnumerable<FloatGroupAccounts>>("floatGroupAccounts");
        Article = parameters.GetValue<AccDocArticles>("article");
        Accounts.AddRange(parameters.GetValue<IEnumerable<AccountDto>>("accounts"));

        // Assigning the passed account bumps the version again, so the load started by the Article
        // setter is abandoned in favour of this one.
        Account = parameters.GetValue<AccountDto>("account");
        

        // Restores the existing selections: for each float type, the first attached entry whose
        // item has that type is used, and a type with no entry leaves its selection null.
        var items = Article.FloatDocArticles;
        if (items != null)
        {
            PersonGroupDto = items.Where(a => a.FloatItem?.FloatType == FloatTypes.Person).Select(a => new FloatItemGroupDto
            {
                FloatGroup = a.FloatGroup,
                FloatItem = a.FloatItem
            }).FirstOrDefault();

            CostCenterGroupDto= items.Where(a => a.FloatItem?.FloatType == FloatTypes.CostCenter).Select(a => new FloatItemGroupDto
            {
                FloatGroup = a.FloatGroup,
                FloatItem = a.FloatItem
            }).FirstOrDefault();

            ProjectGroupDto = items.Where(a => a.FloatItem?.FloatType == FloatTypes.Project).Select(a => new FloatItemGroupDto
            {
                FloatGroup = a.FloatGroup,
                FloatItem = a.FloatItem
            }).FirstOrDefault();
        }



    }

    
}
