/*
 * Builds a ledger for one chosen account. On its first navigation it loads all accounts once and
 * lists those of the selected level (Kol, Moein or Tafsili). On Filter it asks
 * AccountRepository.GetLedgerReport for the matching articles, merges them per document and
 * account when asked, carries a running remaining balance on the Bed or Bes side, and publishes
 * the rows as ResultArticles. The request object is shared state: FilterFloatsHandler replaces it
 * with person, cost-center and project filters from FilterAccReviewEvent and then runs Filter.
 * Print and the grid summaries read FilteredItems when it has entries and ResultArticles
 * otherwise.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Events;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Models.Dto;
using Velviria.Modules.Accountant.Data.Repository;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DocCats = Velviria.Models.Enums.Entities.DocCats;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class LedgerViewModel : ViewModelBase, INavigationAware
{
    /// <summary>
    /// Query reused across Filter runs; it stays null until the first Filter or FilterFloatsHandler
    /// call creates it.
    /// </summary>
    DocFindRequest request;
    bool isNumberBase;
    /// <summary>
    /// Every account, sorted by code and set in OnNavigatedTo; LedgerTypeSelect filters this
    /// sequence, so it depends on that load having finished.
    /// </summary>
    IEnumerable<AccountDto> allAccounts;
    /// <summary>
    /// Makes the one-time account load in OnNavigatedTo run at most once per instance.
    /// </summary>
    bool isLoaded;
    bool isBusy;
    private readonly AccountRepository accountRepository;
    private readonly IDialogService dialogService;
    private readonly IRegionManager regionManager;
    /// <summary>
    /// Chooses between a date range (FromToDate) and a document-number range; any other value makes
    /// Filter and Print use FromNum and UntilNum and null out the dates.
    /// </summary>
    public ReportFilterTypes FilterType
    {
        get => filterType;
        set => SetProperty(ref filterType, value);
    }
    ReportFilterTypes filterType;
    public bool WithPreAmount
    {
        get => withPreAmount;
        set => SetProperty(ref withPreAmount, value);
    }
    public bool IsKolChecked
    {
        get => isKolChecked;
        set => SetProperty(ref isKolChecked, value);
    }

    public bool IsMoeinChecked
    {
        get => isMoeinChecked;
        set => SetProperty(ref isMoeinChecked, value);
    }

    public bool IsTafsiliChecked
    {
        get => isTafsiliChecked;
        set => SetProperty(ref isTafsiliChecked, value);
    }
    /// <summary>
    /// True keeps one row per article; false makes Filter merge the articles of the same document
    /// and account into one row.
    /// </summary>
    public bool SeparateArticles { get; set; } = true;
    public DateTime? From
    {
        get => from;
        set => SetProperty(ref from, value);
    }

    public DateTime? Until
    {
        get => until;
        set => SetProperty(ref until, value);
    }

    public int? FromNum { get; set; }
    public int? UntilNum { get; set; }
    /// <summary>
    /// Read only when Filter first creates the request and for the report's filter-type label;
    /// which range is actually sent is decided by FilterType.
    /// </summary>
    public bool IsNumberBase { get => isNumberBase; set => SetProperty(ref isNumberBase, value); }
    /// <summary>
    /// The selected categories go to the repository as their enum values cast to int.
    /// </summary>
    public ObservableCollection<EnumModel<DocCats>> SelectedCats { get; set; } = new();
    public LedgerDto ResultArticle
    {
        get => resultArticle;
        set
        {
            SetProperty(ref resultArticle, value);
        }
    }
    public AccountDto Account
    {
        get => account;
        set
        {
            SetProperty(ref account, value);
        }
    }
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();
    public List<EnumModel<DocCats>> DocCats { get; set; } = EnumModel<DocCats>.Items;
    public IReadOnlyCollection<LedgerDto> ResultArticles
    {
        get => resultArticles;
        set => SetProperty(ref resultArticles, value);
    }
    public DelegateCommand FilterCommand { get; set; }

    public LedgerViewModel(AccountRepository accountRepository,
        IDialogService dialogService,
        IEventAggregator eventAggregator,
        IRegionManager regionManager)
    {
        // Subscribed in the constructor so that each FilterAccReviewEvent rebuilds the request and
        // runs a new search.
        eventAggregator.GetEvent<FilterAccReviewEvent>().Subscribe(FilterFloatsHandler);
        Title = "دفاتر حسابداری";
        LedgerTypeSelectCommand = new DelegateCommand<string>(LedgerTypeSelect);
        FilterCommand = new DelegateCommand(Filter);
        PrintCommand = new DelegateCommand(Print);
        this.accountRepository = accountRepository;
        this.dialogService = dialogService;
        this.regionManager = regionManager;
        FilterFloatsCommand = new DelegateCommand(FilterFloats);
        EditDocCommand = new DelegateCommand<LedgerDto>(EditDoc);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
    }

    /// <summary>
    /// Grid unbound-row handler, so the command parameter must be a GridUnBoundRowEventsArgs. It
    /// fills only the BedAmount and BesAmount columns with totals in n0 format (e.g. 1234567.8
    /// becomes "1,234,568"), summing FilteredItems when it has entries and ResultArticles
    /// otherwise; Handled stops the grid from computing its own value.
    /// </summary>
    private void SetSummaries(object obj)
    {
        var e = ((GridUnBoundRowEventsArgs)obj);
        if (e.Column.MappingName == "BedAmount")
        {
            e.Value = FilteredItems.Any() ? string.Format("{0:n0}", FilteredItems.Sum(a => a.BedAmount)) : string.Format("{0:n0}", ResultArticles.Sum(a => a.BedAmount));
            e.Handled = true;
        }
        else if (e.Column.MappingName == "BesAmount")
        {
            e.Value = FilteredItems.Any() ? string.Format("{0:n0}", FilteredItems.Sum(a => a.BesAmount)) : string.Format("{0:n0}", ResultArticles.Sum(x => x.BesAmount));
            e.Handled = true;
        }
    }
    public DelegateCommand<LedgerDto> EditDocCommand { get; set; }
    /// <summary>
    /// Opens the row's document in AddDocView in edit mode; a null row is ignored. DocUId may
    /// already hold the MergingDocUId set in Filter, so that document is the one opened.
    /// </summary>
    private void EditDoc(LedgerDto obj)
    {
        if (obj is null)
        {
            return;
        }

        var p = new NavigationParameters
        {
            { "isEdit",true},
            { "docUId",obj.DocUId},
        };
        regionManager.RequestNavigate("ContentRegion", "AddDocView", p);
    }
    public DelegateCommand<string> LedgerTypeSelectCommand { get; set; }
    public DelegateCommand PrintCommand { get; set; }
    public DelegateCommand FilterFloatsCommand { get; set; }

    /// <summary>
    /// Replaces any earlier request with a new one carrying the event's person, cost-center and
    /// project ids. Only one pair of bounds is kept: the dates for FromToDate, the numbers
    /// otherwise, with the other pair null. WithPreAmount is left unset here because Filter
    /// reassigns it before querying.
    /// </summary>
    private void FilterFloatsHandler(AccFindRequest req)
    {
        request = new()
        {
            AccNature = nature,
            Separated = SeparateArticles,
            From = FilterType == ReportFilterTypes.FromToDate ? From : null,
            Until = FilterType == ReportFilterTypes.FromToDate ? Until : null,
            FromNum = FilterType != ReportFilterTypes.FromToDate ? FromNum : null,
            UntilNum = FilterType != ReportFilterTypes.FromToDate ? UntilNum : null,
            PersonGroupId = req.PersonGroupId,
            PersonId = req.PersonId,
            CostCenterGroupId = req.CostCenterGroupId,
            CostCenterId = req.CostCenterId,
            ProjectGroupId = req.ProjectGroupId,
            ProjectId = req.ProjectId,
        };

        FilterCommand.Execute();
    }

    private void FilterFloats()
    {
        // Show is non-modal and returns at once; the search itself is started through
        // FilterAccReviewEvent.
        dialogService.Show("FilterReviewDView", (r) =>
        {
            var res = r.Result;
        });
    }
    /// <summary>
    /// Does nothing without results; otherwise it loads the report template from a relative path,
    /// fills its variables, registers the rows as the Items business object and shows the WPF
    /// viewer.
    /// </summary>
    private void Print()
    {
        if (ResultArticles is null || ResultArticles.Count <= 0)
        {
            return;
        }

        var reportPath = $"Reports/AccLedgeReport.mrt";
        StiReport report = new();
        report.Load(reportPath);
        report.Dictionary.Variables["ReportDate"].Value = PersianDateTime.Now.ToString();
        report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
        report.Dictionary.Variables["LedgerType"].Value = GetAccountLevel();
        report.Dictionary.Variables["Account"].Value = Account.NameWithCode;
        // Taken from the last row of ResultArticles: the Bed label when its RemainBedAmount is
        // positive, the Bes label otherwise, including a zero balance.
        report.Dictionary.Variables["LatestRemainType"].Value = ResultArticles.Last().RemainBedAmount > 0 ? "بد" : "بس";
        report.Dictionary.Variables["FilterType"].Value = IsNumberBase ? "شماره سند" : "تاریخ";
        // Shows the document number when not filtering by date, where a null number becomes an
        // empty string; otherwise the Shamsi form of the date, or null when none is set.
        report.Dictionary.Variables["From"].Value = FilterType != ReportFilterTypes.FromToDate ? FromNum.ToString() : (From.HasValue ? From.Value.ConvertMiladiToShamsi() : null);
        report.Dictionary.Variables["Until"].Value = FilterType != ReportFilterTypes.FromToDate ? UntilNum.ToString() : (Until.HasValue ? Until.Value.ConvertMiladiToShamsi() : null);


        var dataSource = new List<Object>();

        var lst = FilteredItems.Any() ? FilteredItems : ResultArticles.ToList();

        for (int i = 0; i < lst.Count(); i++)
        {
            var item = lst[i];
            // RemainVal takes whichever side Filter left positive, so a row with RemainBedAmount 0
            // prints its Bes amount under the Bes label.
            dataSource.Add(new
            {
                item.PersianDocDate,
                item.DocUId,
                item.Description,
                item.BedAmount,
                item.BesAmount,
                Remain = item.RemainBedAmount > 0 ? "بد" : "بس",
                RemainVal = item.RemainBedAmount > 0 ? item.RemainBedAmount : item.RemainBesAmount
            });
        }


        report.RegBusinessObject("Items", dataSource);
        report.ShowWithWpf();

        string GetAccountLevel()
        {
            // Maps the current level to the report's ledger title; any other value gives an empty
            // string.
            return nature switch
            {
                AccountNatures.Kol => "دفتر کل",
                AccountNatures.Moein => "دفتر معین",
                AccountNatures.Tafsili => "دفتر تفصیلی",
                _ => string.Empty,
            };
        }
    }

    /// <summary>
    /// Cleared at the start of every Filter run; when it has entries it takes precedence over
    /// ResultArticles for totals and printing.
    /// </summary>
    public List<LedgerDto> FilteredItems { get; internal set; } = new();

    /// <summary>
    /// Needs a selected Account, otherwise it warns and leaves the previous ResultArticles in
    /// place. The rows are built, balanced and then published in a single assignment.
    /// </summary>
    private async void Filter()
    {
        FilteredItems.Clear();
        if (Account is null)
        {
            dialogService.ShowMessageDialog("هشدار", "کدینگ انتخاب نشده است", ButtonOptions.Ok);
            return;
        }

        // The request is kept between runs. The person, cost-center and project filters set by
        // FilterFloatsHandler survive here, while the level, date, number, separation and
        // pre-amount fields are reapplied on every run.
        request ??= new()
        {
            AccNature = nature,
            Separated = SeparateArticles,
            FromNum = IsNumberBase ? FromNum : default,
            UntilNum = IsNumberBase ? UntilNum : default,
            WithPreAmount = WithPreAmount
        };

        request.From = FilterType == ReportFilterTypes.FromToDate ? From : null;
        // Widens Until to the last tick of its day, so a midnight value becomes 23:59:59.9999999
        // of that day and articles dated during the Until day are included.
        request.Until = FilterType == ReportFilterTypes.FromToDate ? Until is null ? null : Until.Value.AddDays(1).AddTicks(-1) : null;
        request.FromNum = FilterType != ReportFilterTypes.FromToDate ? FromNum : null;
        request.UntilNum = FilterType != ReportFilterTypes.FromToDate ? UntilNum : null;
        request.Separated = SeparateArticles;
        request.WithPreAmount = WithPreAmount;
        request.AccNature = nature;

        var accounts = await accountRepository.GetLedgerReport(request, Account.Account, SelectedCats.Select(a => (int)a.Value).ToList());

        List<LedgerDto> lst = new();

        // Groups by DocUId and AccountId in the order the repository returned them. Descriptions
        // are joined with newlines, Bed and Bes amounts are summed, and the other fields come from
        // the group's first article.
        if (!SeparateArticles)
        {
            lst = accounts.GroupBy(a => new { a.DocUId, a.AccountId })
                .Select(a => new LedgerDto
                {
                    AccountId = a.Key.AccountId,
                    DocUId = a.Key.DocUId,
                    DocDate = a.First().DocDate,
                    DocCat = a.First().DocCat,
                    Description = string.Join("\n", a.Select(x => x.Description)),
                    BedAmount = a.Sum(b => b.BedAmount),
                    BesAmount = a.Sum(b => b.BesAmount),
                    Type = a.First().Type,
                    MergingDocUId = a.First().MergingDocUId,
                    Id = a.First().Id
                }).ToList();
        }
        else
        {
            lst = accounts.ToList();

            lst.ForEach(a =>
            {
                // Cuts each description at its first hyphen when the hyphen is past index 0, e.g.
                // "Sale - invoice 12" becomes "Sale "; a leading hyphen or none leaves the text as
                // is.
                a.Description = a.Description.IndexOf("-") > 0 ? a.Description.Substring(0, a.Description.IndexOf("-")) : a.Description;
            });

        }


        // Running balance: each row's remainder builds on the previous row's, so the result
        // depends on the list order.
        for (int i = 0; i < lst.Count(); i++)
        {
            var item = lst.ElementAt(i);

            if (i == 0)
            {
                // The first row has no predecessor, so its own remain values are added onto the
                // remainder fields it came with.
                item.RemainBedAmount += item.BedRemainValue;
                item.RemainBesAmount += item.BesRemainValue;
            }
            else
            {
                // The previous balance counts as Bed only when RemainBedAmount is positive; a zero
                // balance is treated as Bes.
                var prevRemainNature = lst[i - 1].RemainBedAmount > 0 ? ArticleNature.Bed : ArticleNature.Bes;

                // A positive BedRemainValue moves the balance on the Bed side; otherwise the row
                // is treated as Bes and BesRemainValue is used.
                if (item.BedRemainValue > 0)
                {
                    switch (prevRemainNature)
                    {
                        case ArticleNature.Bed:
                            lst[i].RemainBedAmount = item.BedRemainValue + lst[i - 1].RemainBedAmount;
                            break;
                        case ArticleNature.Bes:
                            // Bed against a Bes balance: previous Bes 500 with row Bed 200 gives
                            // Bes 300, and with Bed 800 it gives Bed 300. An exact match (500 and
                            // 500) gives Bed 0, which the clearing below shows as Bes 0.
                            if (lst[i - 1].RemainBesAmount > item.BedRemainValue)
                            {
                                lst[i].RemainBesAmount = lst[i - 1].RemainBesAmount - item.BedRemainValue;
                            }
                            else
                            {
                                lst[i].RemainBedAmount = Math.Abs(lst[i - 1].RemainBesAmount - item.BedRemainValue);
                            }
                            break;
                    }
                }
                else
                {
                    switch (prevRemainNature)
                    {
                        case ArticleNature.Bed:
                            // Bes against a Bed balance: previous Bed 500 with row Bes 200 gives
                            // Bed 300, and with Bes 700 it gives Bes 200.
                            if (lst[i - 1].RemainBedAmount > item.BesRemainValue)
                            {
                                lst[i].RemainBedAmount = lst[i - 1].RemainBedAmount - item.BesRemainValue;
                            }
                            else
                            {
                                lst[i].RemainBesAmount = Math.Abs(lst[i - 1].RemainBedAmount - item.BesRemainValue);
                            }
                            break;
                        case ArticleNature.Bes:
                            lst[i].RemainBesAmount = item.BesRemainValue + lst[i - 1].RemainBesAmount;
                            break;
                    }
                }

                // Each branch above writes only one side, so the other side is zeroed here to keep
                // just one nonzero remainder per row.
                if (lst[i].RemainBedAmount > 0)
                {
                    lst[i].RemainBesAmount = 0;
                }
                else
                {
                    lst[i].RemainBedAmount = 0;
                }

            }

            var remainVal = lst[i].RemainBedAmount > 0 ? lst[i].RemainBedAmount : lst[i].RemainBesAmount;

            // Shows the amount with thousands separators plus the side label, e.g. a Bed remainder
            // of 1500 shows as "1,500" followed by the Bed label.
            lst[i].Remain = lst[i].RemainBedAmount > 0 ? String.Format("{0:n0}", remainVal) + " بد" : String.Format("{0:n0}", remainVal) + " بس";

            if (lst[i].MergingDocUId is not null)
            {
                // Done after balancing and after any grouping by the original DocUId, so only
                // display, printing and EditDoc see the merging document's id.
                lst[i].DocUId = (int)lst[i].MergingDocUId;
            }
        }


        // A new read-only wrapper is assigned so the property-change notification refreshes the
        // grid.
        ResultArticles = lst.AsReadOnly();
    }

    public DelegateCommand<object> SetSummariesCommand { get; set; }

    private AccountNatures nature = AccountNatures.Kol;
    /// <summary>
    /// Starts at the fiscal period bounds; GetValueOrDefault turns a missing bound into
    /// DateTime.MinValue rather than null.
    /// </summary>
    private DateTime? from = ConstValues.SaleMali.From.GetValueOrDefault();
    private DateTime? until = ConstValues.SaleMali.Until.GetValueOrDefault();
    private bool isKolChecked;
    private bool isMoeinChecked;
    private bool isTafsiliChecked;
    private bool withPreAmount;
    private LedgerDto resultArticle;
    private AccountDto account;
    /// <summary>
    /// Starts as an empty list, not null, so SetSummaries and Print can count and sum before the
    /// first search.
    /// </summary>
    private IReadOnlyCollection<LedgerDto> resultArticles = Enumerable.Empty<LedgerDto>().ToList().AsReadOnly();

    /// <summary>
    /// Clears the account and results for any argument. Only "kol", "moein" and "tafsili" change
    /// the level and rebuild Accounts; any other string leaves both as they were.
    /// </summary>
    private void LedgerTypeSelect(string obj)
    {
        Account = null;
        ResultArticles = Enumerable.Empty<LedgerDto>().ToList().AsReadOnly();
        switch (obj)
        {
            case "kol":
                nature = AccountNatures.Kol;
                Accounts.Clear();
                Accounts.AddRange(allAccounts.Where(a => a.Account.Nature == AccountNatures.Kol));
                break;
            case "moein":
                nature = AccountNatures.Moein;
                Accounts.Clear();
                Accounts.AddRange(allAccounts.Where(a => a.Account.Nature == AccountNatures.Moein));
                break;
            case "tafsili":
                nature = AccountNatures.Tafsili;
                Accounts.Clear();
                Accounts.AddRange(allAccounts.Where(a => a.Account.Nature == AccountNatures.Tafsili));
                break;
            default:
                break;
        }
    }

    public override bool IsRepeat => false;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning false makes Prism create a fresh view and view model for each navigation
        // instead of reusing this one.
        return false;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // A FromReview key means the caller also passes an AccountDto under "Account" and optional
        // fromDate and untilDate values.
        var fromReview = navigationContext.Parameters.ContainsKey("FromReview");

        if (!isLoaded)
        {
            isBusy = true;
            var allData = await accountRepository.GetRawAccountsWithParent(true);
            allAccounts = allData.OrderBy(a => a.Account.Code);
            nature = AccountNatures.Kol;

            if (fromReview)
            {
                var acc = (AccountDto)navigationContext.Parameters["Account"];
                nature = acc.Account.Nature;

                switch (nature)
                {
                    case AccountNatures.Kol:
                        IsKolChecked = true;
                        break;
                    case AccountNatures.Moein:
                        IsMoeinChecked = true;
                        break;
                    case AccountNatures.Tafsili:
                        IsTafsiliChecked = true;
                        break;
                    default:
                        break;
                }

                // Missing dates clear From and Until instead of keeping the fiscal-period
                // defaults.
                var from = navigationContext.Parameters.GetValue<DateTime?>("fromDate");
                var until = navigationContext.Parameters.GetValue<DateTime?>("untilDate");
                From = from.HasValue ? from.Value : null;
                Until = until.HasValue ? until.Value : null;
            }

            Accounts.AddRange(allAccounts.Where(a => a.Account.Nature == nature));


            if (fromReview)
            {
                var acc = (AccountDto)navigationContext.Parameters["Account"];
                Accounts.Clear();
                Accounts.AddRange(allAccounts.Where(a => a.Account.Nature == acc.Account.Nature));
                // Single requires exactly one listed account with the passed id, otherwise it
                // throws.
                Account = Accounts.Single(a => a.Account.Id == acc.Account.Id);
                // The search is started without awaiting, so isLoaded and isBusy are set before
                // its results arrive.
                FilterCommand.Execute();
            }

            isLoaded = true;
            isBusy = false;
        }
    }
}
