using System.Globalization;
using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Accountant;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Repository;
using Velviria.Modules.Accountant.Data.Service.Contracts;

namespace Velviria.Modules.Accountant.Data.Services;

/// <summary>
/// Codings, selected codings, petty cash (tankhah) and the accounting reports. The raw account
/// list, float group accounts, float items with groups, selected accounts and tankhah list come
/// from the shared account service.
/// </summary>
public class AccountService : IAccountService
{
    private static readonly PersianCalendar calendar = new();
    private readonly ISharedAccountService sharedService;
    private readonly DatabaseContext context;

    public AccountService(ISharedAccountService sharedService, DatabaseContext context)
    {
        this.sharedService = sharedService;
        this.context = context;
    }

    #region Codings
    public Task<ListResponseBase<AccountDto>> GetRawAccountsWithParent(bool withCode = true) => sharedService.GetRawAccountsWithParent(withCode);

    public Task<ListResponseBase<FloatGroupAccounts>> GetFloatGroupAccounts() => sharedService.GetFloatGroupAccounts();

    public async Task<IEnumerable<FloatItemGroupDto>> GetFloatItemGroups() => (await sharedService.GetFloatItemGroupDtos()).Payload;

    public async Task<ListResponseBase<AccSelectedAccounts>> GetSelectedAccounts() => ListResponseBase<AccSelectedAccounts>.Success(await sharedService.GetAllSelectedAccounts());

    /// <summary>
    /// Stores one account per given type: an entry without an account clears that type. Types
    /// not in the list keep their accounts.
    /// </summary>
    public Response<IEnumerable<AccSelectedAccounts>> SetSelectedCodings(List<AccSelectedAccounts> selectedAccounts)
    {
        try
        {
            var types = selectedAccounts.Select(a => a.SelectedAccountType).Distinct().ToList();
            var stored = context.AccSelectedAccounts.Where(a => types.Contains(a.SelectedAccountType)).ToList();
            foreach (var item in selectedAccounts)
            {
                var accountId = item.Account?.Id ?? (item.AccountId > 0 ? item.AccountId : (int?)null);
                var rows = stored.Where(a => a.SelectedAccountType == item.SelectedAccountType && context.Entry(a).State != EntityState.Deleted).ToList();
                if (accountId == null)
                {
                    context.AccSelectedAccounts.RemoveRange(rows);
                    continue;
                }
                if (rows.Count == 0)
                {
                    var row = new AccSelectedAccounts { SelectedAccountType = item.SelectedAccountType, AccountId = accountId.Value };
                    context.AccSelectedAccounts.Add(row);
                    stored.Add(row);
                    continue;
                }
                rows[0].AccountId = accountId.Value;
                context.AccSelectedAccounts.RemoveRange(rows.Skip(1));
            }
            context.SaveChanges();
            return Response<IEnumerable<AccSelectedAccounts>>.Success(context.AccSelectedAccounts.AsNoTracking().ToList());
        }
        catch (Exception ex)
        {
            return Response<IEnumerable<AccSelectedAccounts>>.Failure(ResponseStatus.Exception, ex.InnerException?.Message ?? ex.Message);
        }
    }
    #endregion

    #region Tankhah
    public Task<IEnumerable<AccTankhah>> GetTankhahItems() => sharedService.GetTankhahItems();

    /// <summary>The number the next fund takes: the highest so far plus one.</summary>
    public async Task<int> GetLatestTankhahUId() => (await context.AccTankhah.IgnoreQueryFilters().MaxAsync(a => (int?)a.UId) ?? 0) + 1;

    public async Task<AccTankhah> InsertTankhah(AccTankhah tankhah)
    {
        var entity = new AccTankhah
        {
            AccountId = tankhah.Account?.Id ?? tankhah.AccountId,
            Desc = tankhah.Desc,
            UId = tankhah.UId,
            CostCenterGroupId = tankhah.CostCenterGroup?.Id ?? tankhah.CostCenterGroupId,
            CostCenterItemId = tankhah.CostCenterItem?.Id ?? tankhah.CostCenterItemId,
        };
        context.AccTankhah.Add(entity);
        await context.SaveChangesAsync();
        context.Entry(entity).State = EntityState.Detached;
        return await context.AccTankhah.Where(a => a.Id == entity.Id).Include(a => a.Account).AsNoTracking().FirstAsync();
    }

    private IQueryable<AccTankhahPaymentMethods> PaymentMethods() => context.AccTankhahPaymentMethods
        .Include(a => a.Account)
        .Include(a => a.Floats).ThenInclude(a => a.FloatItem)
        .Include(a => a.Floats).ThenInclude(a => a.FloatGroup)
        .AsSplitQuery().AsNoTrackingWithIdentityResolution();

    public async Task<IEnumerable<TankhahPaymentMethodDto>> GetTankhahPaymentMethods() =>
        (await PaymentMethods().OrderBy(a => a.Id).ToListAsync()).Select((a, i) => new TankhahPaymentMethodDto { PaymentMethod = a, Row = i + 1 }).ToList();

    public async Task<AccTankhahPaymentMethods> InsertTankhahPaymentMethod(AccTankhahPaymentMethods paymentMethod)
    {
        var entity = new AccTankhahPaymentMethods
        {
            Name = paymentMethod.Name,
            AccountId = paymentMethod.Account?.Id ?? paymentMethod.AccountId,
            Floats = (paymentMethod.Floats ?? []).Select(a => new AccTankhahPaymentMethodFloats
            {
                FloatItemId = a.FloatItem?.Id ?? a.FloatItemId,
                FloatGroupId = a.FloatGroup?.Id ?? a.FloatGroupId,
            }).ToList()
        };
        context.AccTankhahPaymentMethods.Add(entity);
        await context.SaveChangesAsync();
        entity.Floats.ToList().ForEach(a => context.Entry(a).State = EntityState.Detached);
        context.Entry(entity).State = EntityState.Detached;
        return await PaymentMethods().FirstAsync(a => a.Id == entity.Id);
    }

    public async Task RemovePaymentMethod(AccTankhahPaymentMethods paymentMethod)
    {
        var entity = await context.AccTankhahPaymentMethods.Include(a => a.Floats).FirstOrDefaultAsync(a => a.Id == paymentMethod.Id);
        if (entity == null) return;
        context.AccTankhahPaymentMethodFloats.RemoveRange(entity.Floats ?? []);
        context.AccTankhahPaymentMethods.Remove(entity);
        await context.SaveChangesAsync();
    }
    #endregion

    #region Reports
    private record Line(int AccountId, ArticleNature Type, decimal Amount, DocCats Cat, DateTime DocDate, int DocId, int DocUId, string DocDesc);

    private Task<List<Line>> Lines(IQueryable<AccDocArticles> query) => query
        .Select(a => new Line(a.AccountId, a.Type, a.Amount, a.Doc.Cat, a.Doc.DocDate, a.DocId, a.Doc.UId, a.Doc.Desc)).ToListAsync();

    private static decimal Bed(IEnumerable<Line> lines) => lines.Where(a => a.Type == ArticleNature.Bed).Sum(a => a.Amount);
    private static decimal Bes(IEnumerable<Line> lines) => lines.Where(a => a.Type == ArticleNature.Bes).Sum(a => a.Amount);

    /// <summary>The line's kol account (the account itself when it is above the kol level).</summary>
    private static AccAccounts Kol(Dictionary<int, AccAccounts> accounts, int accountId) =>
        AccQueries.AncestorOf(accounts[accountId], AccountNatures.Kol) ?? accounts[accountId];

    /// <summary>Profit and loss lines of the current fiscal year, the profit and loss closing document left out.</summary>
    private Task<List<Line>> PLLines(DateTime? from = null, DateTime? until = null) =>
        Lines(AccQueries.LiveArticles(context).InDates(from, until).Where(a => a.Account.Type == AccountTypes.PL && a.Doc.Cat != DocCats.PLClose));

    /// <summary>
    /// The profit and loss statement: each kol account of profit and loss type with its debit and
    /// credit in the period, by code; FinalRemainValue runs down the rows (debit positive), so the
    /// last row holds the result.
    /// </summary>
    public async Task<ListResponse<AccountDto>> GetReviewAccountsForPLReport(DateTime? from, DateTime? until)
    {
        var accounts = (await AccQueries.LoadTree(context)).ToDictionary(a => a.Id);
        var lines = await PLLines(from, until);
        decimal running = 0;
        var rows = lines.GroupBy(a => Kol(accounts, a.AccountId)).OrderBy(a => a.Key.Code)
            .Select(g => new AccountDto { Account = g.Key, TotalBedAmount = Bed(g), TotalBesAmount = Bes(g) }).ToList();
        rows.ForEach(a => a.FinalRemainValue = running += a.TotalBedAmount - a.TotalBesAmount);
        return ListResponse<AccountDto>.Success(rows.AsQueryable());
    }

    private static Seasons SeasonOf(int month) => month switch
    {
        <= 3 => Seasons.Spring,
        <= 6 => Seasons.Summer,
        <= 9 => Seasons.Autumn,
        _ => Seasons.Winter
    };

    /// <summary>Profit and loss debit and credit per Shamsi season of the current fiscal year.</summary>
    public async Task<ListResponseBase<SeasonDto>> GetReviewSeasons()
    {
        var lines = await PLLines();
        var seasons = new[] { Seasons.Spring, Seasons.Summer, Seasons.Autumn, Seasons.Winter }.Select(s =>
        {
            var inSeason = lines.Where(a => SeasonOf(calendar.GetMonth(a.DocDate)) == s).ToList();
            return new SeasonDto { Season = s, TotalBedAmount = Bed(inSeason), TotalBesAmount = Bes(inSeason) };
        }).ToList();
        return ListResponseBase<SeasonDto>.Success(seasons);
    }

    /// <summary>Profit and loss debit and credit per Shamsi month of the current fiscal year.</summary>
    public async Task<ListResponseBase<SeasonDto>> GetReviewMonths()
    {
        var lines = await PLLines();
        var months = Enumerable.Range(1, 12).Select(m =>
        {
            var inMonth = lines.Where(a => calendar.GetMonth(a.DocDate) == m).ToList();
            return new SeasonDto { Season = SeasonOf(m), Month = MonthModel.Names[m - 1], TotalBedAmount = Bed(inMonth), TotalBesAmount = Bes(inMonth) };
        }).ToList();
        return ListResponseBase<SeasonDto>.Success(months);
    }

    /// <summary>
    /// The general ledger: for each kol account (by code), its debit and credit in each document
    /// of the period, by date, with the account's running balance.
    /// </summary>
    public async Task<IEnumerable<KolLedgerDto>> GetKolLedger(DateTime from, DateTime until)
    {
        var accounts = (await AccQueries.LoadTree(context)).ToDictionary(a => a.Id);
        var lines = await Lines(AccQueries.LiveArticles(context).InDates(from, until));
        var result = new List<KolLedgerDto>();
        foreach (var kol in lines.GroupBy(a => Kol(accounts, a.AccountId)).OrderBy(a => a.Key.Code))
        {
            decimal remain = 0;
            foreach (var doc in kol.GroupBy(a => new { a.DocId, a.DocUId, a.DocDate, a.DocDesc }).OrderBy(a => a.Key.DocDate.Date).ThenBy(a => a.Key.DocUId))
            {
                var bed = Bed(doc);
                var bes = Bes(doc);
                remain += bed - bes;
                result.Add(new KolLedgerDto
                {
                    AccountCode = kol.Key.Code,
                    AccountDesc = kol.Key.Desc,
                    DocUId = doc.Key.DocUId,
                    DocDate = doc.Key.DocDate,
                    PersianDocDate = doc.Key.DocDate.ConvertMiladiToShamsi(),
                    Desc = doc.Key.DocDesc,
                    Bed = bed,
                    Bes = bes,
                    RemainBed = remain > 0 ? remain : 0,
                    RemainBes = remain < 0 ? -remain : 0,
                });
            }
        }
        return result;
    }

    /// <summary>
    /// The summary (sarjam) report per kol account of the current fiscal year: index 0 the
    /// opening document, 1 to 12 the Shamsi months (other documents), 13 the profit and loss
    /// closing document and 14 the closing document.
    /// </summary>
    public async Task<IEnumerable<TotalBalanceDto>> GetTotalBalance(int monthIndex, bool hasOpenning, bool hasPL, bool hasClosing)
    {
        var accounts = (await AccQueries.LoadTree(context)).ToDictionary(a => a.Id);
        var special = new[] { DocCats.Open, DocCats.PLClose, DocCats.Close };
        var lines = (await Lines(AccQueries.LiveArticles(context))).Where(a =>
            hasOpenning ? a.Cat == DocCats.Open
            : hasPL ? a.Cat == DocCats.PLClose
            : hasClosing ? a.Cat == DocCats.Close
            : !special.Contains(a.Cat) && calendar.GetMonth(a.DocDate) == monthIndex);
        return lines.GroupBy(a => Kol(accounts, a.AccountId)).OrderBy(a => a.Key.Code)
            .Select(g => new TotalBalanceDto { AccountCode = g.Key.Code, AccountDesc = g.Key.Desc, TotalBed = Bed(g), TotalBes = Bes(g) })
            .ToList();
    }

    /// <summary>
    /// The journal: the current fiscal year's documents of the period by date and number, each
    /// with its lines summed per kol account and side.
    /// </summary>
    public async Task<IEnumerable<DocDto>> GetDailyReport(DateTime from, DateTime until)
    {
        var accounts = (await AccQueries.LoadTree(context)).ToDictionary(a => a.Id);
        var saleMaliId = AccQueries.CurrentSaleMaliId;
        var fromDate = from.Date;
        var untilDate = until.Date;
        var docs = await context.AccDocs
            .Where(a => a.SaleMaliId == saleMaliId && !a.IsCreateFromMerge && a.DocDate.Date >= fromDate && a.DocDate.Date <= untilDate)
            .Include(a => a.Children)
            .AsNoTracking().ToListAsync();
        return docs.OrderBy(a => a.DocDate.Date).ThenBy(a => a.UId).Select(doc => new DocDto
        {
            Doc = doc,
            Articles = (doc.Children ?? []).GroupBy(a => new { Kol = Kol(accounts, a.AccountId), a.Type })
                .OrderBy(a => a.Key.Type).ThenBy(a => a.Key.Kol.Code)
                .Select((g, i) => new DocArticleDto
                {
                    Article = new AccDocArticles
                    {
                        Row = i + 1, Doc = doc, DocId = doc.Id, Account = g.Key.Kol, AccountId = g.Key.Kol.Id,
                        Type = g.Key.Type, Amount = g.Sum(a => a.Amount), Desc = g.Key.Kol.Desc
                    }
                }).ToList()
        }).ToList();
    }
    #endregion
}
