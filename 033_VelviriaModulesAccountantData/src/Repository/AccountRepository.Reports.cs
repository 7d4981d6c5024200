using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Models.Dto;

namespace Velviria.Modules.Accountant.Data.Repository;

public partial class AccountRepository
{
    /// <summary>The live lines of the account and its sub-accounts in the current fiscal year, by the request's filters.</summary>
    private async Task<IQueryable<AccDocArticles>> LedgerLines(DocFindRequest r, AccAccounts account)
    {
        var tree = await AccQueries.LoadTree(context);
        var ids = AccQueries.SelfAndDescendants(tree.FirstOrDefault(a => a.Id == account.Id) ?? account).ToList();
        return AccQueries.LiveArticles(context)
            .Where(a => ids.Contains(a.AccountId))
            .InDocNumbers(r.FromNum, r.UntilNum)
            .WithFloats(r.PersonGroupId, r.PersonId, r.ProjectGroupId, r.ProjectId, r.CostCenterGroupId, r.CostCenterId);
    }

    /// <summary>
    /// One row per line, by date and number. With WithPreAmount, the lines before From are
    /// summed into one first row, "منقول از قبل", dated the day before From.
    /// </summary>
    public async Task<IEnumerable<LedgerDto>> GetLedgerReport(DocFindRequest request, AccAccounts account, List<int> docCats)
    {
        var lines = await LedgerLines(request, account);
        if (docCats?.Any() == true)
            lines = lines.Where(a => docCats.Contains((int)a.Doc.Cat));
        var rows = (await lines.InDates(request.From, request.Until)
            .Select(a => new { a.Id, a.AccountId, a.Type, a.Amount, a.Desc, a.Row, a.Doc.UId, a.Doc.DocDate, a.Doc.Cat, DocDesc = a.Doc.Desc, MergingUId = (int?)a.Doc.MergingDoc.UId })
            .ToListAsync())
            .OrderBy(a => a.DocDate.Date).ThenBy(a => a.UId).ThenBy(a => a.Row)
            .Select(a => new LedgerDto
            {
                Id = a.Id,
                AccountId = a.AccountId,
                DocUId = a.UId,
                MergingDocUId = a.MergingUId,
                DocDate = a.DocDate,
                DocCat = a.Cat,
                Description = string.IsNullOrEmpty(a.Desc) ? a.DocDesc ?? string.Empty : a.Desc,
                Type = a.Type,
                BedAmount = a.Type == ArticleNature.Bed ? a.Amount : 0,
                BesAmount = a.Type == ArticleNature.Bes ? a.Amount : 0,
            }).ToList();
        if (request.WithPreAmount == true && request.From != null)
        {
            var from = request.From.Value.Date;
            var before = await lines.Where(a => a.Doc.DocDate.Date < from).Select(a => new { a.Type, a.Amount }).ToListAsync();
            if (before.Any())
            {
                var net = before.Where(a => a.Type == ArticleNature.Bed).Sum(a => a.Amount) - before.Where(a => a.Type == ArticleNature.Bes).Sum(a => a.Amount);
                rows.Insert(0, new LedgerDto
                {
                    AccountId = account.Id,
                    DocDate = from.AddDays(-1),
                    DocCat = DocCats.IncomingDoc,
                    Description = "منقول از قبل",
                    Type = net > 0 ? ArticleNature.Bed : ArticleNature.Bes,
                    BedAmount = net > 0 ? net : 0,
                    BesAmount = net < 0 ? -net : 0,
                });
            }
        }
        return rows;
    }

    /// <summary>The lines of the account and its sub-accounts with their documents and floats; withPreAmount drops the From bound.</summary>
    public async Task<IEnumerable<DocArticleDto>> GetLedgerArticles(DocFindRequest request, AccAccounts account, bool withPreAmount)
    {
        var lines = await (await LedgerLines(request, account))
            .InDates(withPreAmount ? null : request.From, request.Until)
            .Include(a => a.Doc)
            .Include(a => a.Account)
            .Include(a => a.FloatDocArticles).ThenInclude(a => a.FloatItem)
            .Include(a => a.FloatDocArticles).ThenInclude(a => a.FloatGroup)
            .AsSplitQuery().AsNoTrackingWithIdentityResolution().ToListAsync();
        return lines.OrderBy(a => a.Doc.DocDate).ThenBy(a => a.Doc.UId).ThenBy(a => a.Row).Select(a => new DocArticleDto { Article = a }).ToList();
    }

    /// <summary>
    /// The statement of one float: its lines in the current fiscal year (of one account, when
    /// given). With WithPreAmount the From bound is not applied, so the caller can carry the
    /// earlier lines forward.
    /// </summary>
    public async Task<IEnumerable<FloatReviewDto>> GetFloatReviewReport(DocFindRequest r)
    {
        var saleMaliId = AccQueries.CurrentSaleMaliId;
        var itemId = r.PersonId ?? r.ProjectId ?? r.CostCenterId ?? r.ActivityId;
        var groupId = r.PersonGroupId ?? r.ProjectGroupId ?? r.CostCenterGroupId ?? r.ActivityGroupId;
        var from = r.WithPreAmount == true ? null : r.From?.Date;
        var until = r.Until?.Date;
        var rows = await context.FloatDocArticles
            .Where(f => !f.DocArticle.IsDeleted && !f.DocArticle.Doc.IsDeleted && f.DocArticle.Doc.SaleMaliId == saleMaliId
                && (itemId == null || f.FloatItemId == itemId) && (groupId == null || f.FloatGroupId == groupId)
                && (r.AccountId == null || f.DocArticle.AccountId == r.AccountId)
                && (from == null || f.DocArticle.Doc.DocDate.Date >= from) && (until == null || f.DocArticle.Doc.DocDate.Date <= until))
            .Select(f => new
            {
                f.DocArticleId, f.DocArticle.DocId, f.DocArticle.Doc.UId, MergingUId = (int?)f.DocArticle.Doc.MergingDoc.UId,
                f.DocArticle.Doc.DocDate, f.DocArticle.Doc.Cat, f.DocArticle.Type, f.DocArticle.Amount, f.DocArticle.Row,
                AccountCode = f.DocArticle.Account.Code, AccountDesc = f.DocArticle.Account.Desc, f.DocArticle.Desc, DocDesc = f.DocArticle.Doc.Desc
            }).ToListAsync();
        return rows.DistinctBy(a => a.DocArticleId)
            .OrderBy(a => a.DocDate).ThenBy(a => a.UId).ThenBy(a => a.Row)
            .Select(a => new FloatReviewDto
            {
                ArticleId = a.DocArticleId,
                DocId = a.DocId,
                DocUId = a.UId,
                MergingDocUId = a.MergingUId ?? 0,
                Date = a.DocDate,
                DocCat = a.Cat,
                Type = a.Type,
                AccountDesc = a.AccountCode + " - " + a.AccountDesc,
                Description = string.IsNullOrEmpty(a.Desc) ? a.DocDesc : a.Desc,
                BedAmount = a.Type == ArticleNature.Bed ? a.Amount : 0,
                BesAmount = a.Type == ArticleNature.Bes ? a.Amount : 0,
            }).ToList();
    }

    /// <summary>
    /// Each float of the type with its debit and credit totals in the current fiscal year, by the
    /// group of the type, the accounts (Codings), the dates and the person's province and city.
    /// </summary>
    public async Task<IEnumerable<FloatReviewGroupDto>> GetGroupReviewReport(AccFindRequest r, FloatTypes floatType)
    {
        var saleMaliId = AccQueries.CurrentSaleMaliId;
        int? groupId = floatType switch
        {
            FloatTypes.Person => r.PersonGroupId,
            FloatTypes.Project => r.ProjectGroupId,
            FloatTypes.CostCenter => r.CostCenterGroupId,
            FloatTypes.Activity => r.ActivityGroupId,
            _ => null
        };
        var codings = r.Codings?.Any() == true ? r.Codings : null;
        var from = r.From?.Date;
        var until = r.Until?.Date;
        var rows = await context.FloatDocArticles
            .Where(f => !f.DocArticle.IsDeleted && !f.DocArticle.Doc.IsDeleted && f.DocArticle.Doc.SaleMaliId == saleMaliId
                && f.FloatItem.FloatType == floatType && (groupId == null || f.FloatGroupId == groupId)
                && (codings == null || codings.Contains(f.DocArticle.AccountId))
                && (from == null || f.DocArticle.Doc.DocDate.Date >= from) && (until == null || f.DocArticle.Doc.DocDate.Date <= until)
                && (r.ProvienceId == null || f.FloatItem.Person.ProvienceId == r.ProvienceId)
                && (r.CityId == null || f.FloatItem.Person.CityId == r.CityId))
            .Select(f => new { f.FloatItemId, f.FloatItem.Name, f.DocArticleId, f.DocArticle.Type, f.DocArticle.Amount })
            .ToListAsync();
        return rows.DistinctBy(a => (a.FloatItemId, a.DocArticleId))
            .GroupBy(a => new { a.FloatItemId, a.Name })
            .Select(g => new FloatReviewGroupDto
            {
                FloatItemId = g.Key.FloatItemId,
                FloatItemName = g.Key.Name,
                TotalBedAmount = g.Where(a => a.Type == ArticleNature.Bed).Sum(a => a.Amount),
                TotalBesAmount = g.Where(a => a.Type == ArticleNature.Bes).Sum(a => a.Amount),
            }).OrderBy(a => a.FloatItemName).ToList();
    }
}
