using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Models.Dto;
using Velviria.Modules.Accountant.Data.Repository;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Modules.Accountant.Data.Service.Contracts;

namespace Velviria.Modules.Accountant.Data.Services;

/// <summary>
/// Documents for the tools that work on many at once (merge, transfer, petty cash costs) and the
/// trial balance and matrix reports. Adding and listing documents go through the shared account
/// service.
/// </summary>
public class DocService : IDocService
{
    private readonly ISharedAccountService sharedService;
    private readonly IAccountRepository repository;
    private readonly DatabaseContext context;

    public DocService(ISharedAccountService sharedService, IAccountRepository repository, DatabaseContext context)
    {
        this.sharedService = sharedService;
        this.repository = repository;
        this.context = context;
    }

    public AccDocs AddDoc(AccDocs doc) => sharedService.AddDoc(doc);

    public Task<IEnumerable<DocDto>> GetDocs(DocFindRequest request) => sharedService.GetDocs(request);

    /// <summary>The current fiscal year's highest document number, deleted documents included.</summary>
    public int GetLatestDocUId() => repository.GetLatestDocUId(ConstValues.SaleMali.Id);

    /// <summary>Writes the documents' header fields (not their lines).</summary>
    public async Task UpdateDocs(IEnumerable<AccDocs> docs)
    {
        foreach (var doc in docs)
        {
            var entity = await context.AccDocs.FindAsync(doc.Id);
            if (entity != null && !ReferenceEquals(entity, doc))
                context.Entry(entity).CurrentValues.SetValues(doc);
        }
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// The trial balance at all levels: each account with debit or credit turnover in the period
    /// (its sub-accounts included), in chart order, indented with a tab per level.
    /// </summary>
    public async Task<IEnumerable<TarazDto>> GetTarazReport(DateTime from, DateTime until)
    {
        var tree = await AccQueries.LoadTree(context);
        var lines = await AccQueries.LiveArticles(context).InDates(from, until).Select(a => new { a.AccountId, a.Type, a.Amount }).ToListAsync();
        var own = lines.GroupBy(a => a.AccountId).ToDictionary(a => a.Key, a => (
            Bed: a.Where(x => x.Type == ArticleNature.Bed).Sum(x => x.Amount),
            Bes: a.Where(x => x.Type == ArticleNature.Bes).Sum(x => x.Amount)));
        var result = new List<TarazDto>();

        (decimal Bed, decimal Bes) Add(AccAccounts account, int depth)
        {
            var row = new TarazDto { Account = new string('\t', depth) + account.Desc, Code = account.Code };
            var index = result.Count;
            result.Add(row);
            var (bed, bes) = own.GetValueOrDefault(account.Id);
            foreach (var child in account.Children.OrderBy(a => a.Code))
            {
                var sums = Add(child, depth + 1);
                bed += sums.Bed;
                bes += sums.Bes;
            }
            row.BedAmount = bed;
            row.BesAmount = bes;
            if (bed == 0 && bes == 0) result.RemoveAt(index);
            return (bed, bes);
        }

        foreach (var root in tree.Where(a => a.Parent == null))
            Add(root, 0);
        return result;
    }

    /// <summary>The period's lines, of the accounts whose code starts with the given code (all when none), by date and number.</summary>
    public async Task<IEnumerable<MatrixArticleDto>> GetMatrixReport(DateTime from, DateTime until, string accountCode)
    {
        var code = string.IsNullOrEmpty(accountCode) ? null : accountCode;
        var lines = await AccQueries.LiveArticles(context).InDates(from, until)
            .Where(a => code == null || a.Account.Code.StartsWith(code))
            .Include(a => a.Doc)
            .Include(a => a.Account)
            .Include(a => a.FloatDocArticles).ThenInclude(a => a.FloatItem)
            .AsSplitQuery().AsNoTrackingWithIdentityResolution().ToListAsync();

        string Float(AccDocArticles line, FloatTypes type) => line.FloatDocArticles?.FirstOrDefault(f => f.FloatItem?.FloatType == type)?.FloatItem?.Name;

        return lines.OrderBy(a => a.Doc.DocDate.Date).ThenBy(a => a.Doc.UId).ThenBy(a => a.Row).Select(a => new MatrixArticleDto
        {
            DocUId = a.Doc.UId,
            DocDate = a.Doc.DocDate,
            PersianDocDate = a.Doc.DocDate.ConvertMiladiToShamsi(),
            DocDesc = a.Doc.Desc,
            Row = a.Row,
            AccountCode = a.Account?.Code,
            AccountDesc = a.Account?.Desc,
            Desc = a.Desc,
            Person = Float(a, FloatTypes.Person),
            Project = Float(a, FloatTypes.Project),
            CostCenter = Float(a, FloatTypes.CostCenter),
            Bed = a.Type == ArticleNature.Bed ? a.Amount : 0,
            Bes = a.Type == ArticleNature.Bes ? a.Amount : 0,
        }).ToList();
    }
}
