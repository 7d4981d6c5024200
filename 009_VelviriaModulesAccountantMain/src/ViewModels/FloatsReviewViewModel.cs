/*
 * Drives a float account-statement screen with two modes. In one, a single float item's documents
 * are loaded with a running Bed/Bes balance into ResultArticles; in the other, per-item totals for
 * a whole group go into ResultGroups. Choosing a float type cascades in order: it reloads the
 * groups, which selects the synthetic "all groups" entry (Id -1), which reloads the float items
 * and the selectable codings. Filter validates the selection, checks the user's role against the
 * group, builds a find request and fills the matching collection. Print, SendSMS and the grid
 * summary handlers then read those results. They also use state captured by the last filter run,
 * plus any row subset the view pushed in through SetFloatPrintItems or SetGroupPrintItems.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Clients;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Inputs;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Models.Dto;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Libs.Data.Shared.Services.Sms.Contracts;
using Velviria.Libs.Data;
using Stimulsoft.Report;
using Velviria.Models.Helpers;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class FloatsReviewViewModel : ViewModelBase, INavigationAware
{
    /// <summary>
    /// Derived from FloatTypeIndex by SetFloatType; it decides which group and item fields
    /// GenerateRequest fills and which items SetFloats loads.
    /// </summary>
    private FloatTypes floatType;
    private readonly IAccountRepository accountRepository;
    private readonly IDialogService dialogService;
    private readonly IRegionManager regionManager;
    private readonly IFloatService floatService;
    private readonly ISharedUserService userService;
    private readonly ISharedSmsService smsService;
    private bool isFilterByDate = true;
    /// <summary>
    /// Starts at -1, so no groups or floats are loaded until a type index is set.
    /// </summary>
    private int floatTypeIndex = -1;
    private bool isFloatBased = true;
    private List<AccountDto> allAccounts = new();
    private bool allCodings = true;
    private FloatGroups floatGroup;
    private bool removeZeroEnabled = true;
    private bool removeZeroRemains = true;
    private FloatItems @float;
    private DateTime? from = ConstValues.SaleMali.From;
    private DateTime? until = ConstValues.SaleMali.Until;
    private FloatReviewDto resultArticle;
    private AccountDto account;
    private bool fromBefore;
    /// <summary>
    /// Row subset pushed in by the view; while non-empty, SetSummaries and Print use it instead of
    /// ResultArticles. Filter and Print clear it.
    /// </summary>
    private List<FloatReviewDto> floatPrintItems = new();
    private List<FloatReviewGroupDto> groupPrintItems = new();
    private RemainTypes remainType;
    private IEnumerable<FloatItems> allFloats;
    /// <summary>
    /// floatName, floatId and floatGroupId are captured when a report is run, so Print and SendSMS
    /// describe the last report shown, not the current selection.
    /// </summary>
    private string floatName;
    private int floatId;
    private int floatGroupId;
    private MainProviences provience;
    private MainCities city;
    private bool isPerson;
    private bool showDetails;
    private FloatReviewGroupDto resultGroup;
    /// <summary>
    /// 0 sorts the group report by item name, 1 by remain descending, 2 by remain ascending; any
    /// other value keeps the repository's order.
    /// </summary>
    private int sortType;

    public bool RemoveZeroEnabled
    {
        get => removeZeroEnabled;
        set => SetProperty(ref removeZeroEnabled, value);
    }
    
    public FloatReviewGroupDto ResultGroup
    {
        get => resultGroup;
        set => SetProperty(ref resultGroup, value);
    }
    
    public bool ShowDetails
    {
        get => showDetails;
        set => SetProperty(ref showDetails, value);
    }
    
    public bool IsPerson
    {
        get => isPerson;
        set => SetProperty(ref isPerson, value);
    }

    public MainProviences Provience
    {
        get => provience;
        // Replaces the city list with the chosen province's cities; a null province leaves it
        // empty. The selected City is not reset here.
        set
        {
            SetProperty(ref provience, value);
            Cities.Clear();
            if (value != null)
            {
                Cities.AddRange(value.Cities);
            }
        }
    }

    public MainCities City
    {
        get => city;
        set => SetProperty(ref city, value);
    }

    public bool RemoveZeroRemains
    {
        get => removeZeroRemains;
        set => SetProperty(ref removeZeroRemains, value);
    }

    public bool FromBefore
    {
        get => fromBefore;
        // Carrying the earlier balance forward forces zero-remain removal on and locks that
        // checkbox. Turning it off unlocks the checkbox but keeps its current value.
        set
        {
            SetProperty(ref fromBefore, value);
            RemoveZeroEnabled = !value;
            if (value)
            {
                RemoveZeroRemains = true;
            }
        }
    }

    public bool AllCodings
    {
        get => allCodings;
        // Rebuilds the coding list for the current group, because that list depends on this flag.
        set
        {
            SetProperty(ref allCodings, value);
            SetCodings(FloatGroup);
        }
    }

    public AccountDto Account
    {
        get => account;
        set => SetProperty(ref account, value);
    }
    public FloatReviewDto ResultArticle
    {
        get => resultArticle;
        set => SetProperty(ref resultArticle, value);
    }

    public ObservableCollection<AccountDto> Accounts { get; set; } = new();

    public ObservableCollection<FloatGroups> FloatGroups { get; set; } = new();
    
    public ObservableCollection<FloatItems> Floats { get; set; } = new();
    
    public ObservableCollection<FloatReviewDto> ResultArticles { get; set; } = new();
    
    public ObservableCollection<FloatReviewGroupDto> ResultGroups { get; set; } = new();
    
    public ObservableCollection<Object> SelectedFloatGroups { get; set; } = new();

    public ObservableCollection<MainProviences> Proviences { get; set; } = new();

    public ObservableCollection<MainCities> Cities { get; set; } = new();
    
    public bool IsFloatBased
    {
        get => isFloatBased;
        set => SetProperty(ref isFloatBased, value);
    }
    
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
    
    public bool IsFilterByDate
    {
        get => isFilterByDate;
        set => SetProperty(ref isFilterByDate, value);
    }

    public int FloatTypeIndex
    {
        get => floatTypeIndex;
        // Order matters: floatType must be updated before SetFloatGroups, which loads groups of
        // that type and cascades into SetFloats and SetCodings. Index 0 is the person type, so
        // IsPerson is true only for 0.
        set
        {
            SetProperty(ref floatTypeIndex, value);
            floatType = SetFloatType(value);
            SetFloatGroups(floatType);
            IsPerson = value == 0;
        }
    }
    
    public FloatGroups FloatGroup
    {
        get => floatGroup;
        // A null group skips loading float items but still rebuilds the codings, which then fall
        // back to every leaf account.
        set
        {
            SetProperty(ref floatGroup, value);
            if (value != null)
            {
                SetFloats(value);
            }
            SetCodings(value);
        }
    }

    /// <summary>
    /// Fills Accounts by case. With no group or the "all groups" entry, it shows every leaf
    /// account. With a specific group and AllCodings on, it shows nothing, since no single coding
    /// is needed. Otherwise it shows only accounts whose Id is in the group's GroupAccounts.
    /// Example: a group linked to accounts 5 and 9 lists just those two.
    /// </summary>
    private void SetCodings(FloatGroups value)
    {
        Accounts.Clear();
        if (value == null || value.Id == -1)
        {
            Accounts.AddRange(allAccounts);
            return;
        }

        if (AllCodings)
        {
            Accounts.Clear();
            return;
        }
        
        Accounts.AddRange(allAccounts.Where(a => value.GroupAccounts.Select(b => b.AccountId).Contains(a.Account.Id)));
    }

    public FloatItems Float
    {
        get => @float;
        set => SetProperty(ref @float, value);
    }
    
    public DelegateCommand<string> SetSortTypeCommand { get; set; }
    
    public DelegateCommand FilterCommand { get; set; }
    
    public DelegateCommand<object> SetGroupSummariesCommand { get; set; }

    public DelegateCommand<object> SetSummariesCommand { get; set; }

    public DelegateCommand<FloatReviewDto> SelectRowCommand { get; set; }

    public DelegateCommand PrintCommand { get; set; }

    public DelegateCommand<object> SelectRemainsCommand { get; set; }

    public DelegateCommand SelectFloatFromGroupCommand { get; set; }

    public DelegateCommand SendSMSCommand { get; set; }

    public override bool IsRepeat => false;

    /// <summary>
    /// Returning false makes Prism create a fresh instance for each navigation, so lists filled in
    /// OnNavigatedTo start empty.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => false;

    public FloatsReviewViewModel(IAccountRepository accountRepository,
        IDialogService dialogService, IRegionManager regionManager, IFloatService floatService,ISharedUserService userService,ISharedSmsService smsService,SmsClient client)
    {
        Title = "صورتحساب شناورها";
        this.accountRepository = accountRepository;
        this.dialogService = dialogService;
        this.regionManager = regionManager;
        this.floatService = floatService;
        this.userService = userService;
        this.smsService = smsService;
        FilterCommand = new DelegateCommand(Filter);
        SetGroupSummariesCommand = new DelegateCommand<object>(SetGroupSummaries);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        SelectRowCommand = new DelegateCommand<FloatReviewDto>(SelectRow);
        SelectRemainsCommand = new DelegateCommand<object>(SelectRemains);
        SelectFloatFromGroupCommand = new DelegateCommand(SelectFloatFromGroup);
        SendSMSCommand = new DelegateCommand(SendSMS);
        PrintCommand = new DelegateCommand(Print);
        SetSortTypeCommand = new DelegateCommand<string>(SetSortType);
        // FromBefore is switched on only when the setting exists and its BoolValue is true;
        // otherwise it keeps its default of false.
        if (ConstValues.Settings.Any(a => a.Key == "IsFromBeforeByDefault"))
        {
            if (ConstValues.Settings.First(a => a.Key == "IsFromBeforeByDefault").BoolValue)
            {
                FromBefore = true;
            }
        }
    }

    /// <summary>
    /// Only the group report uses this. A non-numeric parameter resets it to name order (0).
    /// </summary>
    private void SetSortType(string obj)
    {
        if (int.TryParse(obj, out var type))
        {
            sortType = type;
        }

        else
        {
            sortType = 0;
        }
    }

    /// <summary>
    /// Needs a loaded report. In float mode it texts the single person behind the last float
    /// report; in group mode it texts each qualifying person of the last reported group.
    /// </summary>
    private async void SendSMS()
    {
        if (ResultArticles.Count == 0 && ResultGroups.Count == 0)
        {
            dialogService.ShowMessageDialog("هشدار", "گزارش یافت نشد");
            return;
        }

        if (IsFloatBased)
        {
            // Uses floatId saved by the last GetFloatReport, so the text matches the report on
            // screen even if Float has since changed.
            var person = await floatService.GetPerson(floatId);
            if (string.IsNullOrEmpty(person.Mobile))
            {
                dialogService.ShowMessageDialog("هشدار", "شماره موبایل برای شخص تعریف نشده است");
                return;
            }

            await SensSms(person);
        }

        else
        {
            // floatGroupId is -1 after an "all groups" report and 0 if no group report has run;
            // both are refused.
            if (floatGroupId <= 0)
            {
                dialogService.ShowMessageDialog("هشدار","امکان ارسال پیامک زمانی که همه گروه ها انتخاب شده اند، وجود ندارد");
                return;

            }
            // Only persons with a mobile number and a row in the shown report get a text. Each send
            // shows its own result dialog.
            var persons = await floatService.GetFloatItemsByGroup(floatGroupId, FloatTypes.Person);
            var tasks = new List<Task>();
            persons.Where(a=>!string.IsNullOrEmpty(a.Person?.Mobile) && ResultGroups.Any(r => r.FloatItemId == a.Id)).ToList().ForEach(a =>
            {
                tasks.Add(SensSms(a.Person));
            });

            // The combined wait is started on the thread pool and not awaited, so SendSMS returns
            // before the sends finish.
            _=Task.Run(() => Task.WhenAll(tasks)).ConfigureAwait(false);
        }
    }

    private async Task SensSms(FloatPersons person)
    {
        var mobile = person.Mobile;
        // A single float uses the last running balance. A group send uses that person's row in the
        // shown report.
        var remain = IsFloatBased ? ResultArticles.LastOrDefault()?.RemainAmount : ResultGroups.FirstOrDefault(a => a.FloatItemId == person.FloatItemId)?.RemainAmount;
        // Pattern variables are numbered 1 to 4: item name, company name, Until as a Shamsi date,
        // and the remain amount formatted with thousands separators. A null remain gives an empty
        // value.
        var variables = new List<VariableInput>()
        {
            new (1,person.FloatItem.Name),
            new (2,ConstValues.CompanyName),
            new (3,DateTimeExtensions.ConvertMiladiToShamsi(until.GetValueOrDefault())),
            new (4,$"{remain:N0}")
        };
        var input = new PayamakInput(ConstValues.CompanyName, PatternTypes.FloatReview, variables, mobile, person.FloatItemId);

        var result = await smsService.SendSms(input);
        // Any non-success status shows the service message together with the payload message, if
        // there is one.
        if (result.Status != ResponseStatus.Success)
        {
            dialogService.ShowMessageDialog("هشدار", $"{result.Message} : {result.Payload?.Message}");
            return;
        }

        dialogService.ShowMessageDialog("پیغام", "پیام با موفقیت ارسال شد");
    }

    /// <summary>
    /// Jumps from a group row to that item's own statement. The row's FloatItemId must be present
    /// in Floats, which holds the current group's items.
    /// </summary>
    private void SelectFloatFromGroup()
    {
        if (ResultGroup == null)
        {
            return;
        }

        IsFloatBased = true;
        Float = Floats.First(a => a.Id == ResultGroup.FloatItemId);
        FilterCommand.Execute();
    }

    /// <summary>
    /// A null parameter means all remains; otherwise the parameter text is parsed as the enum's
    /// integer value.
    /// </summary>
    private void SelectRemains(object obj)
    {
        if (obj == null)
        {
            remainType = RemainTypes.All;
            return;
        }
        remainType = (RemainTypes)int.Parse(obj.ToString());
    }

    private async void Print()
    {
       
        var reportFile = "";
        if (IsFloatBased)
        {
            // With no subset pushed in by the view, all loaded rows are printed.
            if (floatPrintItems.Any() == false)
            {
                floatPrintItems.AddRange(ResultArticles);
            }

            if (ResultArticles == null || ResultArticles.Count<=0)
            {
                return;
            }
            reportFile = "Reports/FloatsReport.mrt";
            var report = new StiReport();
            report.Load(reportFile);
            report.Dictionary.Variables["Date"].Value = DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd");
            report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
            report.Dictionary.Variables["FloatName"].Value = floatName;
            report.Dictionary.Variables["FromDate"].Value = From.GetValueOrDefault().ConvertMiladiToShamsi();
            report.Dictionary.Variables["ToDate"].Value = Until.GetValueOrDefault().ConvertMiladiToShamsi();
            // The last row holds the final running balance, so its Remain text is the closing
            // balance.
            report.Dictionary.Variables["RemainType"].Value = floatPrintItems.Last().Remain;
            report.Dictionary.Variables["Coding"].Value = Account?.NameWithCode;
            var finalItems = new List<FloatPrintModel>();
            var factors = new List<AccDocReferences>();
            // Sell-factor details are fetched only for accounting-document rows and only when
            // details are shown.
            if (ShowDetails)
            {
                factors = await accountRepository.ExtractFactorFromDoc(floatPrintItems
                    .Where(a => a.DocCat == DocCats.AccDoc).Select(a => a.DocId).ToList());
            }
            for (int i = 0; i < floatPrintItems.Count; i++)
            {
                var item = floatPrintItems[i];
                // The side label comes from RemainBedAmount being positive, otherwise Bes. By
                // position, the label fills RemainValue and the amount fills RemainType;
                // FactorItems starts null.
                var finalItem = new FloatPrintModel(item.PersianDocCat,
                    item.DocUId, item.PersianDate, item.AccountDesc, item.Description, item.BedAmount, item.BesAmount,
                    item.RemainBedAmount > 0 ? "بد" : "بس",
                    item.RemainBedAmount > 0 ? item.RemainBedAmount : item.RemainBesAmount, null);
                if (item.DocCat == DocCats.AccDoc && factors.Any(x=>x.DocId == item.DocId) && ShowDetails)
                {
                    // Each factor article becomes a detail line; its Tax column is Tax plus
                    // Avarez.
                    var factorItems = factors.First(x=>x.DocId == item.DocId).SellFactor.Articles.Select(article =>
                        new FloatPrintItemsModel(article.Discount, article.FinalPrice, article.Price, article.Product.Name,
                            article.Quantity, article.Tax+article.Avarez, article.TotalPrice, article.Product.BaseUnit.Name)).ToList();
                    finalItem = finalItem with { FactorItems = factorItems };
                }
                
                finalItems.Add(finalItem);
            }
            report.RegBusinessObject("Items", finalItems);
            report.ShowWithWpf();
            // Clearing the subset after printing makes later summaries and prints fall back to the
            // full ResultArticles.
            floatPrintItems.Clear();
        }
        else
        {
            if (ResultGroups.Any() == false)
            {
                return;
            }
            
            // Any subset pushed in by SetGroupPrintItems is replaced by all current group rows
            // before printing.
            groupPrintItems.Clear();
            groupPrintItems.AddRange(ResultGroups);
            reportFile = "Reports/FloatsGroupReport.mrt";
            var persons = await accountRepository.GetSimplePersons();
            var report = new StiReport();
            report.Load(reportFile);
            report.Dictionary.Variables["Date"].Value = PersianDateTime.Now.ToString();
            report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
            report.Dictionary.Variables["FloatType"].Value = GetFloatType(FloatTypeIndex);
            report.Dictionary.Variables["FromDate"].Value = From.GetValueOrDefault().ConvertMiladiToShamsi();
            report.Dictionary.Variables["UntilDate"].Value = Until.GetValueOrDefault().ConvertMiladiToShamsi();
            report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
            report.Dictionary.Variables["FloatGroup"].Value = FloatGroup.Name;
            // Net balance is total Bed minus total Bes; a positive result is labelled Bed, zero or
            // negative is labelled Bes. Example: Bed 500 and Bes 800 give -300 with the Bes label.
            var remainAmount = groupPrintItems.Sum(a => a.TotalBedAmount) - groupPrintItems.Sum(a => a.TotalBesAmount);
            var remainValue = $"{remainAmount:n0} {(remainAmount > 0 ? "بد" : "بس")}";
            report.Dictionary.Variables["TotalRemain"].Value = remainValue;
            report.Dictionary.Variables["Coding"].Value = Account?.NameWithCode;
            // The print code is looked up per row from the simple persons by FloatItemId; it is
            // null when no person matches.
            report.RegBusinessObject("Items",groupPrintItems.Select(a => new
             {
                 FloatItemName = a.FloatItemName,
                 TotalBed = a.TotalBedAmount,
                 TotalBes = a.TotalBesAmount,
                 Remain = a.Remain,
                 UId = persons.FirstOrDefault(x => x.FloatItemId == a.FloatItemId)?.UId,
             }));
           
            report.ShowWithWpf();
        }
    }

    /// <summary>
    /// Only index 0 has a printable type name; other indexes print an empty string.
    /// </summary>
    private string GetFloatType(int floatTypeIndex)
    {
        return floatTypeIndex switch
        {
            0 => "اشخاص",
            _ => ""
        };
    }

    /// <summary>
    /// Opens the row's document for editing in the main content region, keyed by DocUId.
    /// </summary>
    private void SelectRow(FloatReviewDto obj)
    {
        var parameters = new NavigationParameters();
        parameters.Add("docUId",obj.DocUId);
        parameters.Add("isEdit",true);
        regionManager.RequestNavigate("ContentRegion","AddDocView",parameters);
    }

    /// <summary>
    /// Fills the grid's summary row for the float report, preferring the pushed subset when it is
    /// non-empty. Remain is not summed; it is the last row's running-balance text. Other columns
    /// are left unhandled.
    /// </summary>
    private void SetSummaries(object obj)
    {
        var args = (GridUnBoundRowEventsArgs)obj;
        var resultTemp = floatPrintItems.Any() ? floatPrintItems : ResultArticles.ToList();
        if (args.Column.MappingName == "BedAmount")
        {
            args.Value = $"{resultTemp.Sum(a => a.BedAmount):n0}";
            args.Handled = true;
        }

        else if (args.Column.MappingName == "BesAmount")
        {
            args.Value = $"{resultTemp.Sum(a => a.BesAmount):n0}";
            args.Handled = true;
        }
        else if (args.Column.MappingName == "Remain")
        {
            args.Value = resultTemp.LastOrDefault()?.Remain;
            args.Handled = true;
        }
    }

    /// <summary>
    /// Group version of the summary handler. Remain is recomputed as total Bed minus total Bes with
    /// a side label, as Print does.
    /// </summary>
    private void SetGroupSummaries(object obj)
    {
        var args = (GridUnBoundRowEventsArgs)obj;
        var resultTemp = groupPrintItems.Any() ? groupPrintItems : ResultGroups.ToList();
        if (args.Column.MappingName == "TotalBedAmount")
        {
            args.Value = $"{resultTemp.Sum(a => a.TotalBedAmount):n0}";
            args.Handled = true;
        }

        else if (args.Column.MappingName == "TotalBesAmount")
        {
            args.Value = $"{resultTemp.Sum(a => a.TotalBesAmount):n0}";
            args.Handled = true;
        }
        else if (args.Column.MappingName == "Remain")
        {
            decimal remainAmount = resultTemp.Sum(a => a.TotalBedAmount) - resultTemp.Sum(a => a.TotalBesAmount);

            args.Value = $"{remainAmount:n0} {(remainAmount > 0 ? "بد" : "بس")}";
            args.Handled = true;
        }
    }

    private async void Filter()
    {
        if (IsFloatBased)
        {
            // The group path runs the same coding check inside GetGroupReport; here it must run
            // before the subset is cleared.
            if (AllCodings == false && Account == null)
            {
                dialogService.ShowMessageDialog("هشدار", "کدینگ انتخاب نشده است");
                return;
            }
            // Clearing the pushed subset first makes summaries reflect the fresh results.
            floatPrintItems.Clear();
            await GetFloatReport();
        }
        else
        {
            groupPrintItems.Clear();
            await GetGroupReport();
        }
    }

    private async Task GetGroupReport()
    {
        if (AllCodings == false && Account == null)
        {
            dialogService.ShowMessageDialog("هشدار", "کدینگ انتخاب نشده است");
            return;
        }

        if (FloatGroup == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ گروهی انتخاب نشده است");
            return;
        }

        var roleId = ConstValues.User.RoleId;
        // A group is closed to the user when AvailableForAllRoles is false and it has a non-empty
        // role list without the user's RoleId. Groups with null or empty role lists stay open. For
        // "all groups", any single closed group blocks the whole report.
        if (FloatGroup.Id == -1)
        {
            if (FloatGroups.Where(a=>a.Id!=-1).Any(x => x.AvailableForAllRoles == false
                                                        && x.FloatGroupRoles != null && x.FloatGroupRoles!.Any() &&
                                                        !x.FloatGroupRoles!.Any(z => z.RoleId == roleId)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به یک یا چند گروه شناور دسترسی گزارش گیری ندارید");
                return;
            }
        }
        else if(FloatGroup.AvailableForAllRoles == false && FloatGroup.FloatGroupRoles != null
                                      && FloatGroup.FloatGroupRoles!.Any() && !FloatGroup.FloatGroupRoles!.Any(x=>x.RoleId == roleId))
        {
            dialogService.ShowMessageDialog("هشدار", "شما دسترسی گزارش گیری از این گروه شناور را ندارید");
            return;
        }
        // Saved only after the access checks pass, so SendSMS targets a group the user may report
        // on.
        floatGroupId = FloatGroup.Id;
        // From is omitted when FromBefore is set, so totals include everything before the period;
        // it is also omitted when date filtering is off. Until is sent as given.
        var request = new AccFindRequest
        {
            From = FromBefore == false ? (IsFilterByDate ? From != null ? From : null : null) : null,
            Until = IsFilterByDate ? Until != null ? Until : null : null,
            ProvienceId = Provience?.Id,
            CityId = City?.Id
        };

        if (Account != null && AllCodings == false)
        {
            request.Codings = new List<int>()
            {
                Account.Account.Id
            };
        }
        // Adds the group filter for the current float type; the group report carries no single
        // item id.
        GenerateRequest(ref request);
        var result = (await accountRepository.GetGroupReviewReport(request, GetTypeOfFloat(FloatTypeIndex))).ToList();
        ResultGroups.Clear();
        if (sortType == 0)
        {
            result = result.OrderBy(a => a.FloatItemName).ToList();
        }
        else if (sortType == 1)
        {
            result = result.OrderByDescending(a => a.RemainAmount).ToList();
        }
        else if (sortType == 2)
        {
            result = result.OrderBy(a => a.RemainAmount).ToList();
        }
        
        // This keeps only non-zero balances, both debit and credit.
        if (RemoveZeroRemains)
        {
            result = result.Where(a => a.RemainAmount != 0).ToList();
        }
        ResultGroups.AddRange(result);
    }

    /// <summary>
    /// Same index mapping as SetFloatType: 0 Person, 1 Project, 2 Activity, 3 CostCenter, anything
    /// else Person.
    /// </summary>
    private FloatTypes GetTypeOfFloat(int floatTypeIndex)
    {
        return floatTypeIndex switch
        {
            0 => FloatTypes.Person,
            1 => FloatTypes.Project,
            3 => FloatTypes.CostCenter,
            2 => FloatTypes.Activity,
            _ => FloatTypes.Person
        };
    }

    private async Task GetFloatReport()
    {
        if (Float == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ شناوری انتخاب نشده است");
            return;
        }

        
        var roleId = ConstValues.User.RoleId;
        // Same role rule as GetGroupReport; FloatGroup is set whenever a Float is chosen.
        if (FloatGroup.Id == -1)
        {
            if (FloatGroups.Where(a=>a.Id!=-1).Any(x => x.AvailableForAllRoles == false
                                                        && x.FloatGroupRoles != null && x.FloatGroupRoles!.Any() &&
                                                        !x.FloatGroupRoles!.Any(z => z.RoleId == roleId)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به یک یا چند گروه شناور دسترسی گزارش گیری ندارید");
                return;
            }
        }
        else if(FloatGroup.AvailableForAllRoles == false && FloatGroup.FloatGroupRoles != null
                                      && FloatGroup.FloatGroupRoles!.Any() && !FloatGroup.FloatGroupRoles!.Any(x=>x.RoleId == roleId))
        {
            dialogService.ShowMessageDialog("هشدار", "شما دسترسی گزارش گیری از این گروه شناور را ندارید");
            return;
        }
        floatName = Float.Name;
        floatId = Float.Id;
        // Until is pushed to the last tick of its day, so a date picked at midnight still includes
        // that whole day. WithPreAmount follows FromBefore, so CalculateItems can fold rows before
        // From into one carried-forward row.
        var request = new DocFindRequest
        {
            From = IsFilterByDate ? From != null ? From : null : null,
            Until = IsFilterByDate ? Until != null ? Until?.AddDays(1).AddTicks(-1) : null : null,
            AccountId = Account?.Account.Id,
            WithPreAmount = FromBefore
        };
        GenerateRequest(ref request);
        var result = (await accountRepository.GetFloatReviewReport(request)).ToList();
        var result2 = CalculateItems(result);
        ResultArticles.Clear();
        ResultArticles.AddRange(result2);
        ResultArticles.Refresh();
    }

    /// <summary>
    /// Sorts rows by date and computes each row's running balance, optionally folding rows before
    /// From into one opening row. It changes the passed rows in place, so remains are reset first
    /// and repeated runs on the same rows do not accumulate.
    /// </summary>
    private List<FloatReviewDto> CalculateItems(IEnumerable<FloatReviewDto> items)
    {
        var result = items.OrderBy(a => a.Date).ToList();

        result.ForEach(a =>
        {
            a.RemainBedAmount = 0;
            a.RemainBesAmount = 0;
        });

        if (FromBefore)
        {
            var fromDate = From.GetValueOrDefault();
            // Earlier rows with a Bed amount count toward bedSum; earlier rows with no Bed amount
            // count toward besSum.
            var bedSum = result.Where(a => a.Date.Date < fromDate.Date && a.BedAmount > 0).Sum(a => a.BedAmount);
            var besSum = result.Where(a => a.Date.Date < fromDate && a.BedAmount == 0 && a.BesAmount >= 0)
                .Sum(a => a.BesAmount);
            var itemsBackUp = result.ToList();
            var amount = Math.Abs(besSum - bedSum);
            // The net sits on whichever side is larger; equal sums give a zero Bes row. Example:
            // earlier Bed 1000 and Bes 400 give one row of Bed 600, dated the day before From.
            var nature = bedSum - besSum > 0 ? ArticleNature.Bed : ArticleNature.Bes;
            result.Clear();
            result.Add(new FloatReviewDto()
                { Description = "منقول از قبل", Date = fromDate.AddDays(-1),
                    BedAmount = nature == ArticleNature.Bed ? amount : 0,
                    BesAmount = nature == ArticleNature.Bes ? amount : 0,
                    DocCat = DocCats.IncomingDoc});
            result.AddRange(itemsBackUp.Where(a => a.Date.Date >= fromDate));
        }
        
        for (int i = 0; i < result.Count; i++)
        {
            var item = result.ElementAt(i);
            // A positive MergingDocUId replaces DocUId, so merged documents show under the merging
            // document's number.
            if (item.MergingDocUId > 0)
            {
                item.DocUId = item.MergingDocUId;
            }
            if (i == 0)
            {
                // The first row's balance is simply its own amounts.
                item.RemainBedAmount += item.BedAmount;
                item.RemainBesAmount += item.BesAmount;
            }
            else
            {
                // The previous balance side is Bed only when its RemainBedAmount is positive; a
                // zero balance counts as Bes. A row with any Bed amount is treated as a Bed entry,
                // otherwise as a Bes entry.
                var prevNature = result[i - 1].RemainBedAmount > 0 ? ArticleNature.Bed : ArticleNature.Bes;
                if (item.BedAmount > 0)
                {
                    if (prevNature == ArticleNature.Bed)
                    {
                        result[i].RemainBedAmount = item.BedAmount + result[i - 1].RemainBedAmount;
                    }
                    else
                    {
                        // An opposite-side entry either shrinks the previous balance or flips it.
                        // Example: previous Bes 300 and a Bed entry of 500 gives Bed 200; a Bed
                        // entry of 200 gives Bes 100.
                        if (result[i - 1].RemainBesAmount > item.BedAmount)
                        {
                            result[i].RemainBesAmount = result[i - 1].RemainBesAmount - item.BedAmount;
                        }
                        else
                        {
                            result[i].RemainBedAmount = Math.Abs(result[i - 1].RemainBesAmount - item.BedAmount);
                        }
                    }
                }
                else
                {
                    if (prevNature == ArticleNature.Bes)
                    {
                        result[i].RemainBesAmount = item.BesAmount + result[i - 1].RemainBesAmount;
                    }
                    else
                    {
                        if (result[i - 1].RemainBedAmount > item.BesAmount)
                        {
                            result[i].RemainBedAmount = result[i - 1].RemainBedAmount - item.BesAmount;
                        }
                        else
                        {
                            result[i].RemainBesAmount = Math.Abs(result[i - 1].RemainBedAmount - item.BesAmount);
                        }
                    }
                }

                // Only one side may stay non-zero after the first row, so the other side is
                // cleared.
                if (result[i].RemainBedAmount > 0)
                {
                    result[i].RemainBesAmount = 0;
                }
                else
                {
                    result[i].RemainBedAmount = 0;
                }
            }

            // RemainAmount is signed: positive for Bed and negative for Bes. Remain shows the
            // absolute value with the side label, and zero is labelled Bes.
            result[i].RemainAmount = result[i].RemainBedAmount > 0 ? result[i].RemainBedAmount : -result[i].RemainBesAmount;
            result[i].Remain = result[i].RemainBedAmount > 0 ? $"{Math.Abs(result[i].RemainAmount):n0}" + " بد" : $"{Math.Abs(result[i].RemainAmount):n0}" +" بس";
        }

        return result;
    }

    private void GenerateRequest(ref DocFindRequest request)
    {
        // The "all groups" entry (-1) means no group filter is sent.
        int? groupId = FloatGroup.Id != -1 ? FloatGroup.Id : null;
        // Float must be set; the item id pins the report to one float item.
        var itemId = Float.Id;
        switch (floatType)
        {
            case FloatTypes.Person:
                request.PersonGroupId = groupId;
                request.PersonId = itemId;
                break;
            case FloatTypes.CostCenter:
                request.CostCenterGroupId = groupId;
                request.CostCenterId = itemId;
                break;
            case FloatTypes.Project:
                request.ProjectGroupId = groupId;
                request.ProjectId = itemId;
                break;
            case FloatTypes.Activity:
                request.ActivityGroupId = groupId;
                request.ActivityId = itemId;
                break;
        }
    }

    /// <summary>
    /// Only the group is set, so the report covers every item of the group, or every item of the
    /// type for "all groups".
    /// </summary>
    private void GenerateRequest(ref AccFindRequest request)
    {
        int? groupId = FloatGroup.Id != -1 ? FloatGroup.Id : null;
        switch (floatType)
        {
            case FloatTypes.Person:
                request.PersonGroupId = groupId;
                break;
            case FloatTypes.CostCenter:
                request.CostCenterGroupId = groupId;
                break;
            case FloatTypes.Project:
                request.ProjectGroupId = groupId;
                break;
            case FloatTypes.Activity:
                request.ActivityGroupId = groupId;
                break;
        }
    }

    private void SetFloats(FloatGroups value)
    {
        // The previous selection is dropped so Float never points at an item missing from the new
        // list.
        Float = null;
        Floats.Clear();
        
        if (value.Id == -1)
        {
            // The "all groups" entry becomes a null group id, which loads the items of every group
            // of the current type.
            value = null;
        }
        // The repository call is awaited synchronously, so the setter that triggers it returns
        // with Floats already filled.
        var result = AsyncHelpers.RunSync(async () => (await accountRepository.GetFloatItems(floatType, value?.Id)).ToList());
        Floats.AddRange(result);
    }

    private FloatTypes SetFloatType(int value)
    {
        return value switch
        {
            0 => FloatTypes.Person,
            1 => FloatTypes.Project,
            2 => FloatTypes.Activity,
            3 => FloatTypes.CostCenter,
            _ => FloatTypes.Person
        };
    }

    private void SetFloatGroups(FloatTypes floatType)
    {
        // Resetting to null first rebuilds the codings before the old groups are removed.
        FloatGroup = null;
        FloatGroups.Clear();
        // The synthetic "all groups" entry with Id -1 always sits first; several methods test for
        // that Id.
        FloatGroups.Add(new FloatGroups() { Name="همه گروه ها",Id = -1 });
        var result =
            AsyncHelpers.RunSync(async () => (await accountRepository.GetFloatGroupsAsync(floatType)).ToList());
        FloatGroups.AddRange(result);
        // Selecting the first entry makes "all groups" the default, which loads every item of this
        // type.
        FloatGroup = FloatGroups.FirstOrDefault();
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        
    }    
    
    /// <summary>
    /// Recomputes running balances over the subset shown by the view and swaps each row into
    /// ResultArticles. Each item must match a row there by DocId, Type and ArticleId.
    /// </summary>
    public void SetFloatPrintItems(IEnumerable<FloatReviewDto> items)
    {
        floatPrintItems = CalculateItems(items);
        foreach (var fpi in floatPrintItems)
        {
            ResultArticles[ResultArticles.IndexOf(ResultArticles.First(a =>
                a.DocId == fpi.DocId && a.Type == fpi.Type && a.ArticleId == fpi.ArticleId))] = fpi;
        }

        ResultArticles.Refresh();
    }
    
    /// <summary>
    /// The subset is used by SetGroupSummaries until the next Filter or group Print replaces it.
    /// </summary>
    public void SetGroupPrintItems(IEnumerable<FloatReviewGroupDto> items)
    {
        groupPrintItems.Clear();
        groupPrintItems.AddRange(items);
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        allFloats = floatService.GetFloatItems().ToList();
        var temp = await accountRepository.GetRawAccountsWithParent(true);
        // Only leaf accounts with no children are offered as codings, ordered by account code.
        allAccounts.AddRange(temp.Where(a => a.Children == null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));

        Proviences.AddRange(await userService.GetAllProviences());
        // Coming from the account review, it opens in group mode with a specific coding.
        // FloatTypeIndex must be set before picking the group and account, because it reloads the
        // groups and, through them, the codings that Account is matched against.
        if (navigationContext.Parameters.ContainsKey("requestFrom") && navigationContext.Parameters["requestFrom"].ToString() == "AccReview")
        {
            AllCodings = false;
            IsFloatBased = false;
            RaisePropertyChanged("SetGroupAsSelected");
            var acc = navigationContext.Parameters.GetValue<AccAccounts>("account");
            var type = navigationContext.Parameters.GetValue<FloatTypes>("floatType");
            From = navigationContext.Parameters.GetValue<DateTime?>("fromDate");
            Until = navigationContext.Parameters.GetValue<DateTime?>("untilDate");
            FloatTypeIndex = GetFloatType(type);
            // Takes the "all groups" entry, so every leaf account is in Accounts for the match
            // below.
            FloatGroup = FloatGroups.First();
            Account = Accounts.FirstOrDefault(a => a.Account.Id == acc.Id);
            await GetGroupReport();
        }
        if (navigationContext.Parameters.ContainsKey("floatId"))
        {
            IsFloatBased = true;
            // The first group of the requested type is selected, which loads its items; the float
            // is then looked up among those items.
            FloatGroup = FloatGroups.FirstOrDefault(a => a.FloatType == navigationContext.Parameters.GetValue<FloatTypes>("floatType"));
            if (FloatGroup != null)
            {
                Float = Floats.FirstOrDefault(a => a.Id == navigationContext.Parameters.GetValue<int>("floatId"));
                await GetFloatReport();
            }
        }
    }

    /// <summary>
    /// Inverse of SetFloatType, used to turn a navigation parameter back into an index.
    /// </summary>
    private int GetFloatType(FloatTypes floatType)
    {
        return floatType switch
        {
            FloatTypes.Person => 0,
            FloatTypes.Project => 1,
            FloatTypes.CostCenter => 3,
            FloatTypes.Activity => 2,
            _ => 0
        };
    }

    private enum RemainTypes
    {
        All,
        Bed,
        Bes
    }
    /// <summary>
    /// Row shape bound to the float report's Items data source; FactorItems is filled only when
    /// details are shown.
    /// </summary>
    public record FloatPrintModel(string DocType, int DocUId, string Date, string Account, string Desc, decimal Bed, decimal Bes, string RemainValue, decimal RemainType,List<FloatPrintItemsModel> FactorItems);

    /// <summary>
    /// One sell-factor article line printed under its document row.
    /// </summary>
    public record FloatPrintItemsModel(decimal Discount,decimal FinalPrice,decimal Price,string Product,decimal Quantity,decimal Tax,decimal TotalPrice,string Unit);
}
