using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Events;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Accountant.Main.ViewModels;

/// <summary>
/// Account review and the trial balances of one level (the menu entry's name picks the level;
/// "مرور حساب" starts at the root accounts). Each row sums the lines of the account and its
/// sub-accounts; a row with sub-accounts opens them, a leaf opens the ledger or floats choice.
/// </summary>
internal class AccReviewViewModel : ViewModelBase, INavigationAware
{
    private readonly IAccountRepository accountRepository;
    private readonly IDialogService dialogService;
    private readonly IRegionManager regionManager;
    private Dictionary<int, AccountDto> allAccounts = new();
    private Dictionary<int, Sums> sums = new();
    private AccFindRequest request;
    private AccEventItem floatsFilter;
    private AccountNatures? nature;
    private bool isLoaded;
    private bool isBusy;
    private bool isFilterByDate = true;
    private bool isSixColumns;
    private bool showZero;
    private DateTime? from = ConstValues.SaleMali.From;
    private DateTime? until = ConstValues.SaleMali.Until;
    private int? fromDocNum;
    private int? untilDocNum;
    private string floatsFilterText;
    private string summary;
    private AccountDto account;

    private class Sums
    {
        public decimal PreBed, PreBes, Bed, Bes;
    }

    public bool IsFilterByDate
    {
        get => isFilterByDate;
        set { SetProperty(ref isFilterByDate, value); RaisePropertyChanged(nameof(IsFilterByNumber)); }
    }

    public bool IsFilterByNumber
    {
        get => !isFilterByDate;
        set => IsFilterByDate = !value;
    }

    public DateTime? From { get => from; set => SetProperty(ref from, value); }
    public DateTime? Until { get => until; set => SetProperty(ref until, value); }
    public int? FromDocNum { get => fromDocNum; set => SetProperty(ref fromDocNum, value); }
    public int? UntilDocNum { get => untilDocNum; set => SetProperty(ref untilDocNum, value); }

    /// <summary>Six columns add the balance before the range; the remains then include it.</summary>
    public bool IsSixColumns
    {
        get => isSixColumns;
        set
        {
            SetProperty(ref isSixColumns, value);
            RaisePropertyChanged(nameof(IsFourColumns));
            HidePrePeriodColumns();
            ShowRows();
        }
    }

    private void HidePrePeriodColumns()
    {
        foreach (var column in AllColumns?.Where(a => a.MappingName?.StartsWith("PrePeriod") == true) ?? [])
            column.IsHidden = !IsSixColumns;
    }

    public bool IsFourColumns
    {
        get => !isSixColumns;
        set => IsSixColumns = !value;
    }

    public bool ShowZero
    {
        get => showZero;
        set { SetProperty(ref showZero, value); ShowRows(); }
    }

    public string FloatsFilter { get => floatsFilterText; set => SetProperty(ref floatsFilterText, value); }
    public string Summary { get => summary; set => SetProperty(ref summary, value); }
    public AccountDto Account { get => account; set => SetProperty(ref account, value); }
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();
    /// <summary>The accounts opened so far, from the level's row down to the one whose sub-accounts are shown.</summary>
    public ObservableCollection<AccountDto> Paths { get; set; } = new();
    public Columns AllColumns { get; set; }
    public Columns ActiveColumns { get; set; }

    public DelegateCommand FilterCommand { get; set; }
    public DelegateCommand FilterFloatsCommand { get; set; }
    public DelegateCommand<AccountDto> DrillDownCommand { get; set; }
    public DelegateCommand<AccountDto> BackToCommand { get; set; }
    public DelegateCommand<string> ReviewFloatsCommand { get; set; }
    public DelegateCommand GridSettingCommand { get; set; }
    public DelegateCommand GridExportCommand { get; set; }

    public AccReviewViewModel(IAccountRepository accountRepository, IDialogService dialogService,
        IRegionManager regionManager, IEventAggregator eventAggregator)
    {
        Title = "مرور حساب";
        this.accountRepository = accountRepository;
        this.dialogService = dialogService;
        this.regionManager = regionManager;
        eventAggregator.GetEvent<FilterAccReviewEvent>().Subscribe(FilterFloatsHandler);
        FilterCommand = new DelegateCommand(Filter);
        FilterFloatsCommand = new DelegateCommand(() => dialogService.Show("FilterReviewDView", r => { }));
        DrillDownCommand = new DelegateCommand<AccountDto>(DrillDown);
        BackToCommand = new DelegateCommand<AccountDto>(BackTo);
        ReviewFloatsCommand = new DelegateCommand<string>(ReviewFloats);
        GridSettingCommand = new DelegateCommand(GridSetting);
        GridExportCommand = new DelegateCommand(ExportGrid);
    }

    private void FilterFloatsHandler(AccEventItem item)
    {
        floatsFilter = item;
        FloatsFilter = item?.Floats;
        Filter();
    }

    private async void Filter()
    {
        if (isBusy) return;
        if (IsFilterByDate && (From is null || Until is null))
        {
            dialogService.ShowMessageDialog("هشدار", "بازه تاریخ انتخاب نشده است");
            return;
        }
        isBusy = true;
        try
        {
            // The lower bound stays open so the lines before it give the balance before the range.
            request = new AccFindRequest
            {
                Until = IsFilterByDate ? Until : null,
                UntilDocNum = IsFilterByDate ? null : UntilDocNum,
                PersonGroupId = floatsFilter?.PersonGroupId,
                PersonId = floatsFilter?.PersonId,
                ProjectGroupId = floatsFilter?.ProjectGroupId,
                ProjectId = floatsFilter?.ProjectId,
                CostCenterGroupId = floatsFilter?.CostCenterGroupId,
                CostCenterId = floatsFilter?.CostCenterId,
                CheckSaleMali = true,
            };
            var articles = await accountRepository.GetReviewAccountArticles(request);
            request.From = IsFilterByDate ? From : null;
            request.FromDocNum = IsFilterByDate ? null : FromDocNum;

            // Each line is added to its account and to every account above it.
            sums = new Dictionary<int, Sums>();
            foreach (var line in articles)
            {
                var before = IsFilterByDate ? line.Doc.DocDate.Date < From.Value.Date : FromDocNum != null && line.Doc.UId < FromDocNum;
                var bed = line.Type == ArticleNature.Bed ? line.Amount : 0;
                var bes = line.Type == ArticleNature.Bes ? line.Amount : 0;
                for (var acc = allAccounts.GetValueOrDefault(line.AccountId)?.Account; acc != null; acc = acc.Parent)
                {
                    if (!sums.TryGetValue(acc.Id, out var s)) sums[acc.Id] = s = new Sums();
                    if (before) { s.PreBed += bed; s.PreBes += bes; }
                    else { s.Bed += bed; s.Bes += bes; }
                }
            }
            ShowRows();
        }
        finally
        {
            isBusy = false;
        }
    }

    /// <summary>The rows of the opened account's sub-accounts, or of the level, from the last sums.</summary>
    private void ShowRows()
    {
        if (!isLoaded) return;
        var parent = Paths.LastOrDefault();
        IEnumerable<AccountDto> level = parent != null
            ? (parent.Account.Children ?? []).Select(a => allAccounts.GetValueOrDefault(a.Id)).Where(a => a != null)
            : allAccounts.Values.Where(a => nature == null ? a.Account.Parent == null : a.Account.Nature == nature);
        var rows = level.OrderBy(a => a.Account.Code).Select(a =>
        {
            var s = sums.GetValueOrDefault(a.Account.Id) ?? new Sums();
            return new AccountDto
            {
                Account = a.Account,
                NameWithParent = a.NameWithParent,
                PrePeriodBedAmount = IsSixColumns ? s.PreBed : 0,
                PrePeriodBesAmount = IsSixColumns ? s.PreBes : 0,
                TotalBedAmount = s.Bed,
                TotalBesAmount = s.Bes,
            };
        }).Where(a => ShowZero || a.PrePeriodBedAmount != 0 || a.PrePeriodBesAmount != 0 || a.TotalBedAmount != 0 || a.TotalBesAmount != 0).ToList();
        Account = null;
        Accounts.Clear();
        Accounts.AddRange(rows);
        Summary = $"جمع گردش بدهکار: {rows.Sum(a => a.TotalBedAmount):n0} - جمع گردش بستانکار: {rows.Sum(a => a.TotalBesAmount):n0}"
            + $" - جمع مانده بدهکار: {rows.Sum(a => a.SubtractBedAmount):n0} - جمع مانده بستانکار: {rows.Sum(a => a.SubtractBesAmount):n0}";
    }

    private void DrillDown(AccountDto row)
    {
        if (row is null) return;
        if (row.Account.Children?.Any() == true)
        {
            Paths.Add(row);
            ShowRows();
            return;
        }
        var p = new DialogParameters
        {
            { "account", row.Account },
            { "fromDate", From },
            { "untilDate", Until }
        };
        dialogService.ShowDialog("ReviewFloatsDView", p, r =>
        {
            if (r.Result != ButtonResult.Yes) return;
            if (r.Parameters.ContainsKey("ledger"))
            {
                var np = new NavigationParameters
                {
                    { "FromReview", true },
                    { "Account", allAccounts[row.Account.Id] },
                    { "fromDate", From },
                    { "untilDate", Until }
                };
                regionManager.RequestNavigate("ContentRegion", "LedgerView", np);
            }
            else if (r.Parameters.ContainsKey("floats"))
            {
                var np = new NavigationParameters
                {
                    { "requestFrom", "AccReview" },
                    { "account", row.Account },
                    { "floatType", r.Parameters.GetValue<FloatTypes>("floatType") },
                    { "fromDate", r.Parameters.GetValue<DateTime?>("fromDate") },
                    { "untilDate", r.Parameters.GetValue<DateTime?>("untilDate") }
                };
                regionManager.RequestNavigate("ContentRegion", "FloatsReviewView", np);
            }
        });
    }

    /// <summary>Back to the sub-accounts of an opened account; null goes back to the level.</summary>
    private void BackTo(AccountDto item)
    {
        while (Paths.Any() && Paths.Last() != item)
            Paths.RemoveAt(Paths.Count - 1);
        ShowRows();
    }

    /// <summary>The totals of each float of the type in the selected account's lines, by the last run's filters.</summary>
    private void ReviewFloats(string type)
    {
        if (Account is null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ حسابی انتخاب نشده است");
            return;
        }
        if (request is null)
        {
            dialogService.ShowMessageDialog("هشدار", "ابتدا گزارش را نمایش دهید");
            return;
        }
        FloatTypes floatType = type switch
        {
            "costCenter" => FloatTypes.CostCenter,
            "project" => FloatTypes.Project,
            _ => FloatTypes.Person,
        };
        var p = new DialogParameters
        {
            { "account", Account.Account },
            { "floatType", floatType },
            { "request", request }
        };
        dialogService.ShowDialog("ReviewDView", p, r => { });
    }

    private void GridSetting()
    {
        var p = new DialogParameters
        {
            { "title", Title },
            { "allColumns", AllColumns },
            { "activeColumns", ActiveColumns },
        };
        dialogService.ShowDialog("GridColumnSelectorDView", p, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                ActiveColumns = r.Parameters.GetValue<Columns>("activeColumns");
                ActiveColumnsChanged();
            }
        });
    }

    #region Navigation
    public override bool IsRepeat => true;

    /// <summary>Each menu entry opens its own screen, so an open one is never reused.</summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => false;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (isLoaded) return;
        var menuName = navigationContext.Parameters.GetValue<string>("menuName");
        nature = menuName switch
        {
            "تراز کل" => AccountNatures.Kol,
            "تراز معین" => AccountNatures.Moein,
            "تراز تفصیلی" => AccountNatures.Tafsili,
            _ => null,
        };
        Title = string.IsNullOrEmpty(menuName) ? "مرور حساب" : menuName;
        HidePrePeriodColumns();
        allAccounts = (await accountRepository.GetRawAccountsWithParent(true)).ToDictionary(a => a.Account.Id);
        isLoaded = true;
        ShowRows();
    }
    #endregion
}
