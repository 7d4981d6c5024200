using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Models;

namespace Velviria.Modules.Accountant.Data.Repository;

public partial class AccountRepository
{
    /// <summary>Highest number in the fiscal year, deleted documents included (their numbers stay taken); 0 when none.</summary>
    public int GetLatestDocUId(int saleMaliId) =>
        context.AccDocs.IgnoreQueryFilters().Where(a => a.SaleMaliId == saleMaliId).Max(a => (int?)a.UId) ?? 0;

    public Task<int?> GetLatestDocUIdAsync(int saleMaliId) =>
        context.AccDocs.IgnoreQueryFilters().Where(a => a.SaleMaliId == saleMaliId).MaxAsync(a => (int?)a.UId);

    /// <summary>Each number of the current fiscal year, true when only deleted documents hold it.</summary>
    public async Task<IReadOnlyDictionary<int, bool>> GetAllDocUIds()
    {
        var saleMaliId = AccQueries.CurrentSaleMaliId;
        var docs = await context.AccDocs.IgnoreQueryFilters().Where(a => a.SaleMaliId == saleMaliId)
            .Select(a => new { a.UId, a.IsDeleted }).ToListAsync();
        return docs.GroupBy(a => a.UId).ToDictionary(a => a.Key, a => a.All(x => x.IsDeleted));
    }

    public Task<bool> GetAnyDocCat(DocCats cat)
    {
        var saleMaliId = AccQueries.CurrentSaleMaliId;
        return context.AccDocs.AnyAsync(a => a.SaleMaliId == saleMaliId && a.Cat == cat);
    }

    private IQueryable<AccDocs> WithLines(IQueryable<AccDocs> query) => query
        .Include(a => a.Children).ThenInclude(a => a.Account).ThenInclude(a => a.Parent)
        .Include(a => a.Children).ThenInclude(a => a.FloatDocArticles).ThenInclude(a => a.FloatItem)
        .Include(a => a.Children).ThenInclude(a => a.FloatDocArticles).ThenInclude(a => a.FloatGroup)
        .Include(a => a.MergingArticles).ThenInclude(a => a.Account).ThenInclude(a => a.Parent)
        .Include(a => a.MergingArticles).ThenInclude(a => a.FloatDocArticles).ThenInclude(a => a.FloatItem)
        .Include(a => a.MergingArticles).ThenInclude(a => a.FloatDocArticles).ThenInclude(a => a.FloatGroup)
        .Include(a => a.User)
        .AsSplitQuery().AsNoTrackingWithIdentityResolution();

    /// <summary>A merged document shows the lines merged into it; any other its own lines.</summary>
    private static DocDto ToDocDto(AccDocs doc) => new()
    {
        Doc = doc,
        Articles = ((doc.IsCreateFromMerge ? doc.MergingArticles : doc.Children) ?? [])
            .OrderBy(a => a.Row).Select(a => new DocArticleDto { Article = a }).ToList()
    };

    public Task<AccDocs> GetDoc(int uId)
    {
        var saleMaliId = AccQueries.CurrentSaleMaliId;
        return WithLines(context.AccDocs.Where(a => a.SaleMaliId == saleMaliId && a.UId == uId)).FirstOrDefaultAsync();
    }

    public Task<AccDocs> GetFullDocById(int docId) => WithLines(context.AccDocs.Where(a => a.Id == docId)).FirstOrDefaultAsync();

    public async Task<DocDto> GetDocDto(int docId)
    {
        var doc = await GetFullDocById(docId);
        return doc == null ? null : ToDocDto(doc);
    }

    public async Task<IEnumerable<DocDto>> GetDocs(List<int> docIds)
    {
        var docs = await WithLines(context.AccDocs.Where(a => docIds.Contains(a.Id))).ToListAsync();
        return docs.Select(ToDocDto).ToList();
    }

    /// <summary>
    /// The current fiscal year's documents that are not merged into another, by the request's
    /// filters. Line filters look at a merged document's merged lines as well as its own.
    /// </summary>
    private IQueryable<AccDocs> FilterDocs(DocFindRequest r)
    {
        var saleMaliId = AccQueries.CurrentSaleMaliId;
        var from = r.From?.Date;
        var until = r.Until?.Date;
        var query = string.IsNullOrEmpty(r.Query) ? null : r.Query;
        var subject = string.IsNullOrEmpty(r.DocSubject) ? null : r.DocSubject;
        var justTemp = r.JustTempDocs == true;
        var docs = context.AccDocs.Where(a => a.MergingDocId == null && a.SaleMaliId == saleMaliId
            && (from == null || a.DocDate.Date >= from) && (until == null || a.DocDate.Date <= until)
            && (query == null || a.Desc.Contains(query))
            && (subject == null || a.Subject.Contains(subject))
            && (r.FromNum == null || a.UId >= r.FromNum) && (r.UntilNum == null || a.UId <= r.UntilNum)
            && (r.Cat == null || a.Cat == r.Cat)
            && (r.UserId == null || a.UserId == r.UserId)
            && (!justTemp || a.Status == DocStatus.PreDoc)
            && (r.AccountId == null || a.Children.Any(x => x.AccountId == r.AccountId) || a.MergingArticles.Any(x => x.AccountId == r.AccountId)));
        foreach (var id in new[] { r.PersonGroupId, r.ProjectGroupId, r.CostCenterGroupId }.Where(a => a != null))
            docs = docs.Where(a => a.Children.Any(x => x.FloatDocArticles.Any(f => f.FloatGroupId == id)) || a.MergingArticles.Any(x => x.FloatDocArticles.Any(f => f.FloatGroupId == id)));
        foreach (var id in new[] { r.PersonId, r.ProjectId, r.CostCenterId }.Where(a => a != null))
            docs = docs.Where(a => a.Children.Any(x => x.FloatDocArticles.Any(f => f.FloatItemId == id)) || a.MergingArticles.Any(x => x.FloatDocArticles.Any(f => f.FloatItemId == id)));
        return docs;
    }

    public async Task<IEnumerable<DocListDto>> GetDocList(DocFindRequest request)
    {
        var docs = await FilterDocs(request).OrderBy(a => a.UId)
            .Skip(request.Skip ?? 0).Take(request.Take ?? int.MaxValue)
            .Include(a => a.Children).ThenInclude(a => a.Account)
            .Include(a => a.MergingArticles).ThenInclude(a => a.Account)
            .Include(a => a.User)
            .AsSplitQuery().AsNoTrackingWithIdentityResolution().ToListAsync();
        return docs.Select(a => new DocListDto(a, ((a.IsCreateFromMerge ? a.MergingArticles : a.Children) ?? []).OrderBy(x => x.Row).ToList())).ToList();
    }

    public int GetAllDocsCount(DocFindRequest request) => FilterDocs(request).Count();

    /// <summary>A copy of the line for inserting: scalar values and the ids of its account and floats.</summary>
    private static AccDocArticles NewLine(AccDocArticles line)
    {
        var copy = line.ShallowCopy();
        copy.Id = 0;
        copy.DocId = 0;
        copy.Doc = null;
        copy.AccountId = line.Account?.Id > 0 ? line.Account.Id : line.AccountId;
        copy.Account = null;
        copy.User = null;
        copy.UpdatedBy = null;
        copy.MergingDoc = null;
        copy.MergingDocId = null;
        copy.FloatDocArticles = (line.FloatDocArticles ?? []).Select(f => new FloatDocArticles
        {
            FloatItemId = f.FloatItem?.Id > 0 ? f.FloatItem.Id : f.FloatItemId,
            FloatGroupId = f.FloatGroup?.Id > 0 ? f.FloatGroup.Id : f.FloatGroupId,
        }).ToList();
        return copy;
    }

    public async Task<int> InsertDocAsync(AccDocs doc)
    {
        var entity = doc.ShallowCopy();
        entity.Id = 0;
        entity.SaleMali = null;
        entity.User = null;
        entity.UpdatedBy = null;
        entity.MergingDoc = null;
        entity.MergingArticles = null;
        entity.MergedDocs = null;
        entity.DocReferences = null;
        entity.Children = (doc.Children ?? []).Select(NewLine).ToList();
        await SaveAsync(() => context.AccDocs.AddAsync(entity).AsTask());
        doc.Id = entity.Id;
        return entity.Id;
    }

    /// <summary>
    /// Writes the document's header and replaces its stored lines, wholesale, by the lines it now
    /// holds.
    /// </summary>
    public Task UpdateDocAsync(AccDocs doc)
    {
        var lines = (doc.Children ?? []).Select(NewLine).ToList();
        return SaveAsync(async () =>
        {
            var entity = await context.AccDocs.FindAsync(doc.Id);
            entity.Desc = doc.Desc;
            entity.DocDate = doc.DocDate;
            entity.Status = doc.Status;
            entity.Cat = doc.Cat;
            entity.Subject = doc.Subject;
            entity.UpdatedAt = DateTime.Now;
            var old = await context.AccDocArticles.Where(a => a.DocId == doc.Id).Include(a => a.FloatDocArticles).ToListAsync();
            context.FloatDocArticles.RemoveRange(old.SelectMany(a => a.FloatDocArticles ?? []));
            context.AccDocArticles.RemoveRange(old);
            lines.ForEach(a => a.DocId = doc.Id);
            await context.AccDocArticles.AddRangeAsync(lines);
        });
    }

    /// <summary>Flags the document deleted; its number stays taken.</summary>
    public void DeleteDoc(AccDocs doc) => Save(() =>
    {
        var entity = context.AccDocs.Find(doc.Id);
        if (entity != null) entity.IsDeleted = true;
    });

    /// <summary>
    /// Saves the new document and points the given documents, and their lines, at it: they leave
    /// the document list and their lines appear under the merged document.
    /// </summary>
    public async Task<DocDto> MergeDocs(AccDocs mergedDoc, List<DocDto> docs)
    {
        var ids = docs.Select(a => a.Doc.Id).ToList();
        var entity = mergedDoc.ShallowCopy();
        entity.Id = 0;
        entity.IsCreateFromMerge = true;
        entity.SaleMali = null;
        entity.User = null;
        entity.UpdatedBy = null;
        entity.MergingDoc = null;
        entity.Children = null;
        entity.MergingArticles = null;
        entity.MergedDocs = null;
        entity.DocReferences = null;
        await SaveAsync(async () =>
        {
            context.AccDocs.Add(entity);
            await context.SaveChangesAsync();
            (await context.AccDocs.Where(a => ids.Contains(a.Id)).ToListAsync()).ForEach(a => a.MergingDocId = entity.Id);
            (await context.AccDocArticles.Where(a => ids.Contains(a.DocId) || (a.MergingDocId != null && ids.Contains(a.MergingDocId.Value))).ToListAsync())
                .ForEach(a => a.MergingDocId = entity.Id);
        });
        mergedDoc.Id = entity.Id;
        return await GetDocDto(entity.Id);
    }

    /// <summary>Gives the merged documents and their lines back to the list and deletes the merged document.</summary>
    public Task UnmergeDoc(AccDocs mergedDoc) => SaveAsync(async () =>
    {
        (await context.AccDocs.Where(a => a.MergingDocId == mergedDoc.Id).ToListAsync()).ForEach(a => a.MergingDocId = null);
        (await context.AccDocArticles.Where(a => a.MergingDocId == mergedDoc.Id).ToListAsync()).ForEach(a => a.MergingDocId = null);
        var entity = await context.AccDocs.FindAsync(mergedDoc.Id);
        entity.IsDeleted = true;
    });

    /// <summary>Renumbers the current fiscal year's documents 1..n by date (then by old number).</summary>
    public void ReOrderDocs() => Save(() =>
    {
        var saleMaliId = AccQueries.CurrentSaleMaliId;
        var docs = context.AccDocs.IgnoreQueryFilters().Where(a => a.SaleMaliId == saleMaliId).ToList()
            .OrderBy(a => a.DocDate).ThenBy(a => a.UId).ToList();
        for (int i = 0; i < docs.Count; i++)
            docs[i].UId = i + 1;
    });

    public bool CloseDocExists(int saleMaliId, out int docUId) => DocOfCatExists(saleMaliId, DocCats.Close, out docUId);

    public bool PLDocExists(int saleMaliId, out int docUId) => DocOfCatExists(saleMaliId, DocCats.PLClose, out docUId);

    private bool DocOfCatExists(int saleMaliId, DocCats cat, out int docUId)
    {
        var uId = context.AccDocs.Where(a => a.SaleMaliId == saleMaliId && a.Cat == cat).Select(a => (int?)a.UId).FirstOrDefault();
        docUId = uId ?? 0;
        return uId != null;
    }

    /// <summary>Live lines by the request's filters, with their account, document and floats.</summary>
    public async Task<IEnumerable<AccDocArticles>> GetReviewAccountArticles(AccFindRequest r)
    {
        var query = AccQueries.LiveArticles(context, r.CheckSaleMali == true)
            .InDates(r.From, r.Until)
            .InDocNumbers(r.FromDocNum, r.UntilDocNum)
            .WithFloats(r.PersonGroupId, r.PersonId, r.ProjectGroupId, r.ProjectId, r.CostCenterGroupId, r.CostCenterId)
            .Where(a => (r.AccountType == null || a.Account.Type == r.AccountType)
                && (r.DocCat == null || a.Doc.Cat == r.DocCat)
                && (r.ExcludeCat == null || a.Doc.Cat != r.ExcludeCat));
        if (r.Codings?.Any() == true)
            query = query.Where(a => r.Codings.Contains(a.AccountId));
        return await query
            .Include(a => a.Account)
            .Include(a => a.Doc)
            .Include(a => a.FloatDocArticles).ThenInclude(a => a.FloatItem)
            .Include(a => a.FloatDocArticles).ThenInclude(a => a.FloatGroup)
            .AsSplitQuery().AsNoTrackingWithIdentityResolution().ToListAsync();
    }

    /// <summary>The sell factor references of the documents, with the factors' lines, products and units.</summary>
    public Task<List<AccDocReferences>> ExtractFactorFromDoc(List<int> docIds) => context.AccDocReferences
        .Where(a => docIds.Contains(a.DocId) && a.SellFactorId != null)
        .Include(a => a.SellFactor).ThenInclude(a => a.Articles).ThenInclude(a => a.Product).ThenInclude(a => a.BaseUnit)
        .AsSplitQuery().AsNoTrackingWithIdentityResolution().ToListAsync();

    public IEnumerable<AccDocAutoDescs> GetDocAutoDescs() => context.AccDocAutoDescs.AsNoTracking().OrderBy(a => a.Id).ToList();

    public AccDocAutoDescs InsertDocAutoDesc(AccDocAutoDescs autoDesc)
    {
        var entity = new AccDocAutoDescs { Desc = autoDesc.Desc, DocSection = autoDesc.DocSection };
        Save(() => context.AccDocAutoDescs.Add(entity));
        return entity;
    }

    public AccDocAutoDescs UpdateDocAutoDesc(AccDocAutoDescs autoDesc)
    {
        AccDocAutoDescs entity = null;
        Save(() =>
        {
            entity = context.AccDocAutoDescs.Find(autoDesc.Id);
            entity.Desc = autoDesc.Desc;
            entity.DocSection = autoDesc.DocSection;
        });
        return entity;
    }

    public void RemoveDocAutoDesc(AccDocAutoDescs autoDesc) => Save(() => context.AccDocAutoDescs.Remove(context.AccDocAutoDescs.Find(autoDesc.Id)));
}
