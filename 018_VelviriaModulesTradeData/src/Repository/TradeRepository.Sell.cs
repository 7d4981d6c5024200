using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Models.Helpers.Extensions;
using BackOfSellDto = Velviria.Modules.Trade.Data.Models.Dto.BackOfSellDto;

namespace Velviria.Modules.Trade.Data.Repository;

public partial class TradeRepository
{
    #region Sell factors

    public int GetLatestSellFactorUId() =>
        Next(context.TrSellFactors.Where(a => a.SaleMaliId == SaleMaliId).Max(a => (int?)a.UId));

    public int GetLatestFormalFactorUId() =>
        Next(context.TrSellFactors.Where(a => a.SaleMaliId == SaleMaliId).Max(a => (int?)a.FormalUId));

    public async Task<bool> HasFormalUIdBefore(int formalUId) =>
        await context.TrSellFactors.AnyAsync(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId && a.FormalUId == formalUId);

    public int GetLatestCashNumber(int customerId) =>
        Next(context.TrSellFactors.Where(a => a.SaleMaliId == SaleMaliId && a.CustomerId == customerId).Max(a => (int?)a.CashNumber));

    public async Task<TrSellFactors> InsertSellFactor(TrSellFactors sellFactor) => await InsertAsync(sellFactor);

    public void InsertSellFactors(List<TrSellFactors> factors)
    {
        context.TrSellFactors.AddRange(factors);
        context.SaveChanges();
    }

    public TrSellFactors UpdateSellFactor(TrSellFactors editedFactor) => Update(editedFactor);

    public async Task<IEnumerable<TrSellFactors>> UpdateSellFactors(IEnumerable<TrSellFactors> sellFactors)
    {
        var list = sellFactors.ToList();
        await UpdateRangeAsync(list);
        return list;
    }

    public async Task UpdateSellFactors(List<SellFactorDto> selectedItems) =>
        await UpdateRangeAsync(selectedItems.Select(a => a.SellFactor));

    public void RemoveSellArticles(List<TrSellFactorArticles> articlesToRemove)
    {
        context.TrSellFactorArticles.RemoveRange(articlesToRemove);
        context.SaveChanges();
    }

    // Marks the factors as having their accounting document.
    public async Task UpdateSellFactorStatus(IEnumerable<int> enumerable)
    {
        var ids = enumerable.ToList();
        var factors = await context.TrSellFactors.Where(a => ids.Contains(a.Id)).ToListAsync();
        factors.ForEach(a => a.HasDoc = true);
        await context.SaveChangesAsync();
    }

    public async Task<IEnumerable<SellFactorDto>> GetSellFactors(SellFactorFindRequest request) =>
        Numbered(await Page(SellFactorsQuery(request), request, WithGraph), request);

    public int GetAllSellFactorsCount(SellFactorFindRequest request) => Count(SellFactorsQuery(request), request);

    public async Task<List<SellFactorDto>> GetSellFactors(IEnumerable<int> sellFactorIds, bool asNoTracking = false)
    {
        var ids = sellFactorIds.ToList();
        var query = WithGraph(context.TrSellFactors.Where(a => ids.Contains(a.Id)));
        if (asNoTracking)
            query = query.AsNoTracking();
        return (await query.ToListAsync()).Select(a => new SellFactorDto { SellFactor = a }).ToList();
    }

    public async Task<SellFactorDto> GetSellFactor(int sellFactorId)
    {
        var factor = await WithGraph(context.TrSellFactors.Where(a => a.Id == sellFactorId)).FirstOrDefaultAsync();
        return factor == null ? null : new SellFactorDto { SellFactor = factor };
    }

    public async Task<SellFactorDto> GetSellFactorByUId(int sellFactorUId)
    {
        var factor = await WithGraph(context.TrSellFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId && a.UId == sellFactorUId))
            .FirstOrDefaultAsync();
        return factor == null ? null : new SellFactorDto { SellFactor = factor };
    }

    public async Task<IEnumerable<TrSellFactorArticles>> GetSellFactorArticles(int factorUId) =>
        await context.TrSellFactorArticles
            .Include(a => a.Product).Include(a => a.Unit).Include(a => a.UserUnit).Include(a => a.Warehouse)
            .Where(a => !a.IsDeleted && a.SellFactor.SaleMaliId == SaleMaliId && a.SellFactor.UId == factorUId)
            .OrderBy(a => a.Row)
            .ToListAsync();

    public async Task<IEnumerable<SellFactorDto>> GetCashierSellFactors(int? userId, DateTime date) =>
        (await WithGraph(context.TrSellFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId && a.Date.Date == date.Date &&
                                                         (userId == null || a.UserId == userId)))
            .ToListAsync())
        .OrderBy(a => a.Time).Select((a, i) => new SellFactorDto { SellFactor = a, Row = i + 1 });

    // A factor is incomplete while it has no accounting document.
    public async Task<IEnumerable<SellFactorDto>> GetUncompleteSellOrders() =>
        (await WithGraph(context.TrSellFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId && !a.HasDoc))
            .ToListAsync())
        .OrderBy(a => a.Date).ThenBy(a => a.Time).Select((a, i) => new SellFactorDto { SellFactor = a, Row = i + 1 });

    public async Task<List<TrSellFactors>> GetSimpleSellFactors() =>
        await context.TrSellFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId).ToListAsync();

    public async Task<IEnumerable<SellListDto>> GetSellFactorList(SellFactorFindRequest request)
    {
        var factors = await Page(SellFactorsQuery(request), request, q => q
            .Include(a => a.Customer).Include(a => a.User).Include(a => a.UpdatedBy)
            .Include(a => a.DocReference).ThenInclude(a => a.Doc)
            .Include(a => a.TaxFactors)
            .Include(a => a.Articles).ThenInclude(a => a.Product).ThenInclude(a => a.Cat)
            .Include(a => a.Articles).ThenInclude(a => a.Unit)
            .Include(a => a.Articles).ThenInclude(a => a.Warehouse)
            .AsSplitQuery());
        return factors.Select(a => new SellListDto
        {
            Id = a.Id,
            UId = a.UId,
            FormalUId = a.FormalUId,
            Date = a.Date,
            Time = a.Time,
            IsFormal = a.IsFormal,
            IsCash = a.IsCash,
            Cost = a.Cost,
            Extra = a.Extra,
            Discount = a.Discount,
            Desc = a.Desc,
            Serial = a.Serial,
            FactorType = a.FactorType,
            ExpireDate = a.ExpireDate,
            UpdatedAt = a.UpdatedAt,
            Customer = a.Customer?.Name,
            User = a.User?.Name,
            Updater = a.UpdatedBy?.Name,
            DocUId = a.DocReference?.Doc?.UId ?? 0,
            HasTaxFactor = a.TaxFactors?.Any(x => x.IsSuccess && !x.IsCancelled) == true,
            Articles = a.Articles.Where(x => !x.IsDeleted).OrderBy(x => x.Row).Select(x => new SellArticleListDto
            {
                Id = x.Id,
                Row = x.Row,
                Product = x.Product?.Name,
                Cat = x.Product?.Cat?.Name,
                Unit = x.Unit?.Name,
                Warehouse = x.Warehouse?.Name,
                Quantity = x.Quantity,
                Price = x.Price,
                Discount = x.Discount,
                Tax = x.Tax,
                Avarez = x.Avarez,
                TotalPrice = x.TotalPrice,
                FinalPrice = x.FinalPrice
            }).ToList()
        }).ToList();
    }

    // Every filter left null is not applied. The price range is checked after loading, since the
    // final price is computed from the articles.
    private IQueryable<TrSellFactors> SellFactorsQuery(SellFactorFindRequest r)
    {
        var q = context.TrSellFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId);
        if (r == null)
            return q;
        if (r.HasDoc != null) q = q.Where(a => a.HasDoc == r.HasDoc);
        if (r.IsTemp != null) q = q.Where(a => (a.Status == SellFactorStatuses.Temporary) == r.IsTemp);
        if (r.Date != null) q = q.Where(a => a.Date.Date == r.Date.Value.Date);
        if (r.FromDate != null) q = q.Where(a => a.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.Date.Date <= r.UntilDate.Value.Date);
        if (r.PersonId != null) q = q.Where(a => a.CustomerId == r.PersonId);
        if (r.FloatGroupId != null) q = q.Where(a => a.FloatGroupId == r.FloatGroupId);
        if (r.FloatGroups != null) q = q.Where(a => a.FloatGroupId != null && r.FloatGroups.Contains(a.FloatGroupId.Value));
        if (r.WarehouseId != null) q = q.Where(a => a.Articles.Any(x => x.WarehouseId == r.WarehouseId));
        if (r.WarehouseIds != null) q = q.Where(a => a.Articles.Any(x => r.WarehouseIds.Contains(x.WarehouseId)));
        if (r.ProductId != null) q = q.Where(a => a.Articles.Any(x => x.ProductId == r.ProductId));
        if (r.FromUId != null) q = q.Where(a => a.UId >= r.FromUId);
        if (r.UntilUId != null) q = q.Where(a => a.UId <= r.UntilUId);
        if (r.FromFormalUId != null) q = q.Where(a => a.FormalUId >= r.FromFormalUId);
        if (r.UntilFormalUId != null) q = q.Where(a => a.FormalUId <= r.UntilFormalUId);
        if (r.UserId != null) q = q.Where(a => a.UserId == r.UserId);
        if (r.FactorType != null) q = q.Where(a => a.FactorType == r.FactorType);
        if (r.FactorReason != null) q = q.Where(a => a.FactorReason == r.FactorReason);
        if (r.MarketerId != null) q = q.Where(a => a.SellFactorMarketer != null && a.SellFactorMarketer.MarketerId == r.MarketerId);
        if (r.Status != null) q = q.Where(a => a.Status == r.Status);
        if (r.OnlyExpired == true) q = q.Where(a => a.ExpireDate != null && a.ExpireDate < DateTime.Today);
        if (r.OuterType != null) q = q.Where(a => a.OuterType == r.OuterType);
        if (r.CashNum != null) q = q.Where(a => a.CashNumber == r.CashNum);
        if (r.SourceType != null) q = q.Where(a => a.SourceType == r.SourceType);
        if (r.HasTaxFactor != null) q = q.Where(a => a.TaxFactors.Any(x => x.IsSuccess && !x.IsCancelled) == r.HasTaxFactor);
        if (r is TaxFactorFindRequest t)
        {
            if (!string.IsNullOrEmpty(t.TaxUId)) q = q.Where(a => a.TaxFactors.Any(x => x.UId == t.TaxUId));
            if (!string.IsNullOrEmpty(t.TaxReferenceId)) q = q.Where(a => a.TaxFactors.Any(x => x.ReferenceId == t.TaxReferenceId));
        }
        return q;
    }

    private static IQueryable<TrSellFactors> WithGraph(IQueryable<TrSellFactors> query) => query
        .Include(a => a.Customer).ThenInclude(a => a.Person)
        .Include(a => a.FloatGroup)
        .Include(a => a.User)
        .Include(a => a.DocReference).ThenInclude(a => a.Doc)
        .Include(a => a.TaxFactors)
        .Include(a => a.SellFactorMarketer).ThenInclude(a => a.Marketer)
        .Include(a => a.SellFactorMarketer).ThenInclude(a => a.MarketerGroup)
        .Include(a => a.Articles).ThenInclude(a => a.Product).ThenInclude(a => a.BaseUnit)
        .Include(a => a.Articles).ThenInclude(a => a.Unit)
        .Include(a => a.Articles).ThenInclude(a => a.UserUnit)
        .Include(a => a.Articles).ThenInclude(a => a.Warehouse)
        .Include(a => a.Articles).ThenInclude(a => a.Vars)
        .AsSplitQuery();

    private static bool HasPriceRange(SellFactorFindRequest r) => r?.FromFinalPrice != null || r?.UntilFinalPrice != null;

    private static decimal FinalPriceOf(TrSellFactors f) => f.Articles.Sum(a => a.FinalPrice) + f.Extra + f.Cost - f.Discount;

    // Newest first; paging runs in the database unless a price range forces it after loading.
    private static async Task<List<TrSellFactors>> Page(IQueryable<TrSellFactors> query, SellFactorFindRequest r,
        Func<IQueryable<TrSellFactors>, IQueryable<TrSellFactors>> include)
    {
        var ordered = query.OrderByDescending(a => a.Date).ThenByDescending(a => a.UId);
        if (!HasPriceRange(r))
        {
            IQueryable<TrSellFactors> paged = ordered;
            if (r?.Skip != null) paged = paged.Skip(r.Skip.Value);
            if (r?.Take != null) paged = paged.Take(r.Take.Value);
            return await include(paged).ToListAsync();
        }
        var all = (await include(ordered).ToListAsync())
            .Where(a => (r.FromFinalPrice == null || FinalPriceOf(a) >= r.FromFinalPrice) &&
                        (r.UntilFinalPrice == null || FinalPriceOf(a) <= r.UntilFinalPrice));
        if (r.Skip != null) all = all.Skip(r.Skip.Value);
        if (r.Take != null) all = all.Take(r.Take.Value);
        return all.ToList();
    }

    private int Count(IQueryable<TrSellFactors> query, SellFactorFindRequest r)
    {
        if (!HasPriceRange(r))
            return query.Count();
        return query.Include(a => a.Articles).AsSplitQuery().ToList()
            .Count(a => (r.FromFinalPrice == null || FinalPriceOf(a) >= r.FromFinalPrice) &&
                        (r.UntilFinalPrice == null || FinalPriceOf(a) <= r.UntilFinalPrice));
    }

    private static IEnumerable<SellFactorDto> Numbered(List<TrSellFactors> factors, SellFactorFindRequest r) =>
        factors.Select((a, i) => new SellFactorDto { SellFactor = a, Row = (r?.Skip ?? 0) + i + 1 }).ToList();

    #endregion

    #region Tax

    // Tax invoices are sent for formal factors only.
    public async Task<IEnumerable<SellFactorDto>> GetTaxSellFactors(TaxFactorFindRequest request) =>
        Numbered(await Page(SellFactorsQuery(request).Where(a => a.IsFormal), request, WithGraph), request);

    public int GetTaxSellFactorsCount(TaxFactorFindRequest request) => Count(SellFactorsQuery(request).Where(a => a.IsFormal), request);

    public List<TrSellFactors> ExplicitLoadTaxFactors(List<TrSellFactors> factors)
    {
        var ids = factors.Select(a => a.Id).ToList();
        return WithGraph(context.TrSellFactors.Where(a => ids.Contains(a.Id))).ToList()
            .OrderBy(a => ids.IndexOf(a.Id)).ToList();
    }

    public async Task InsertTaxFactors(List<TrTaxFactors> taxFactors) => await InsertRangeAsync(taxFactors);

    public async Task UpdateTaxFactors(List<TrTaxFactors> updatedFactors) => await UpdateRangeAsync(updatedFactors);

    public void RemoveFactorsFromTax(IEnumerable<int> factorIds)
    {
        var ids = factorIds.ToList();
        context.Set<TrTaxFactors>().RemoveRange(context.Set<TrTaxFactors>().Where(a => ids.Contains(a.SellFactorId)).ToList());
        context.SaveChanges();
    }

    // The latest tax record of a sell factor (the highest Row).
    public async Task<TrTaxFactors> GetSellTaxFactor(int id) =>
        await context.Set<TrTaxFactors>().Where(a => a.SellFactorId == id).OrderByDescending(a => a.Row).FirstOrDefaultAsync();

    public async Task<IEnumerable<TrTaxFactors>> GetSellTaxFactors(int id) =>
        await context.Set<TrTaxFactors>().Where(a => a.SellFactorId == id).OrderBy(a => a.Row).ToListAsync();

    #endregion

    #region Service factors

    public int GetLatestServiceFactorUId() =>
        Next(context.TrServiceFactors.Where(a => a.SaleMaliId == SaleMaliId).Max(a => (int?)a.UId));

    public async Task<TrServiceFactors> InsertServiceFactor(TrServiceFactors serviceFactor) => await InsertAsync(serviceFactor);

    public TrServiceFactors UpdateServiceFactor(TrServiceFactors editedFactor) => Update(editedFactor);

    public async Task<IEnumerable<ServiceFactorDto>> GetServiceFactors(SellFactorFindRequest request) =>
        ServiceDtos(await PageServices(ServiceFactorsQuery(request), request), request);

    public int GetServiceFactorsCount(SellFactorFindRequest request) => ServiceFactorsQuery(request).Count();

    public async Task<IEnumerable<ServiceFactorDto>> GetTaxServiceFactors(TaxFactorFindRequest request) =>
        ServiceDtos(await PageServices(ServiceFactorsQuery(request).Where(a => a.IsFormal), request), request);

    public int GetTaxServiceFactorsCount(TaxFactorFindRequest request) => ServiceFactorsQuery(request).Count(a => a.IsFormal);

    public List<TrServiceFactors> ExplicitLoadTaxServiceFactors(List<TrServiceFactors> factors)
    {
        var ids = factors.Select(a => a.Id).ToList();
        return WithGraph(context.TrServiceFactors.Where(a => ids.Contains(a.Id))).ToList()
            .OrderBy(a => ids.IndexOf(a.Id)).ToList();
    }

    public async Task InsertServiceTaxFactors(List<TrTaxServiceFactors> taxFactors) => await InsertRangeAsync(taxFactors);

    public async Task UpdateServiceTaxFactors(List<TrTaxServiceFactors> updatedFactors) => await UpdateRangeAsync(updatedFactors);

    public void RemoveServiceFactorsFromTax(IEnumerable<int> factorIds)
    {
        var ids = factorIds.ToList();
        context.TrTaxServiceFactors.RemoveRange(context.TrTaxServiceFactors.Where(a => ids.Contains(a.ServiceFactorId)).ToList());
        context.SaveChanges();
    }

    private IQueryable<TrServiceFactors> ServiceFactorsQuery(SellFactorFindRequest r)
    {
        var q = context.TrServiceFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId);
        if (r == null)
            return q;
        if (r.Date != null) q = q.Where(a => a.Date.Date == r.Date.Value.Date);
        if (r.FromDate != null) q = q.Where(a => a.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.Date.Date <= r.UntilDate.Value.Date);
        if (r.PersonId != null) q = q.Where(a => a.CustomerId == r.PersonId);
        if (r.FloatGroupId != null) q = q.Where(a => a.FloatGroupId == r.FloatGroupId);
        if (r.FromUId != null) q = q.Where(a => a.UId >= r.FromUId);
        if (r.UntilUId != null) q = q.Where(a => a.UId <= r.UntilUId);
        if (r.UserId != null) q = q.Where(a => a.UserId == r.UserId);
        if (r.IsDraft != null) q = q.Where(a => a.IsDraft == r.IsDraft);
        if (r.HasTaxFactor != null) q = q.Where(a => a.TaxServiceFactors.Any(x => x.IsSuccess) == r.HasTaxFactor);
        if (r is TaxFactorFindRequest t)
        {
            if (!string.IsNullOrEmpty(t.TaxUId)) q = q.Where(a => a.TaxServiceFactors.Any(x => x.UId == t.TaxUId));
            if (!string.IsNullOrEmpty(t.TaxReferenceId)) q = q.Where(a => a.TaxServiceFactors.Any(x => x.RefrenceId == t.TaxReferenceId));
        }
        return q;
    }

    private static IQueryable<TrServiceFactors> WithGraph(IQueryable<TrServiceFactors> query) => query
        .Include(a => a.Customer).ThenInclude(a => a.Person)
        .Include(a => a.FloatGroup)
        .Include(a => a.DocReference).ThenInclude(a => a.Doc)
        .Include(a => a.TaxServiceFactors)
        .Include(a => a.ServiceFactorArticles).ThenInclude(a => a.Service).ThenInclude(a => a.Unit)
        .AsSplitQuery();

    private static async Task<List<TrServiceFactors>> PageServices(IQueryable<TrServiceFactors> query, SellFactorFindRequest r)
    {
        IQueryable<TrServiceFactors> paged = query.OrderByDescending(a => a.Date).ThenByDescending(a => a.UId);
        if (r?.Skip != null) paged = paged.Skip(r.Skip.Value);
        if (r?.Take != null) paged = paged.Take(r.Take.Value);
        return await WithGraph(paged).ToListAsync();
    }

    private static IEnumerable<ServiceFactorDto> ServiceDtos(List<TrServiceFactors> factors, SellFactorFindRequest r) =>
        factors.Select((a, i) => new ServiceFactorDto { ServiceFactor = a, Row = (r?.Skip ?? 0) + i + 1 }).ToList();

    #endregion

    #region Back of sells

    // The return recorded against the given sell factor, with what its voucher needs.
    public async Task<BackOfSellDto> GetBackOfSell(int sellFactorId)
    {
        var backOfSell = await WithGraph(context.TrBackOfSells.Where(a => !a.IsDeleted && a.SellFactorId == sellFactorId))
            .OrderByDescending(a => a.Id).FirstOrDefaultAsync();
        return backOfSell == null ? null : new BackOfSellDto { BackOfSell = backOfSell };
    }

    public async Task<TrBackOfSells> InsertBackOfSell(TrBackOfSells backOfSell)
    {
        await InsertAsync(backOfSell);
        await LoadBackOfSellGraph(backOfSell);
        return backOfSell;
    }

    public async Task<TrBackOfSells> UpdateBackOfSell(TrBackOfSells backOfSell)
    {
        await UpdateAsync(backOfSell);
        await LoadBackOfSellGraph(backOfSell);
        return backOfSell;
    }

    public void RemoveBackOfSell(TrBackOfSells backOfSell)
    {
        backOfSell.IsDeleted = true;
        Update(backOfSell);
    }

    public async Task<IEnumerable<BackOfSellDto>> GetBackOfSells(SellFactorFindRequest request)
    {
        IQueryable<TrBackOfSells> query = BackOfSellsQuery(request).OrderByDescending(a => a.Date).ThenByDescending(a => a.Id);
        if (request?.Skip != null) query = query.Skip(request.Skip.Value);
        if (request?.Take != null) query = query.Take(request.Take.Value);
        return (await WithGraph(query).ToListAsync()).Select(a => new BackOfSellDto { BackOfSell = a }).ToList();
    }

    public int GetAllBackSellCount(SellFactorFindRequest request) => BackOfSellsQuery(request).Count();

    // Returned amount per customer (lines after their own discount, tax and Avarez, less the
    // return's discount).
    public async Task<Dictionary<int, decimal>> GetBackOfSellsDic(SellFactorFindRequest request)
    {
        var backs = await BackOfSellsQuery(request).Include(a => a.SellFactor).Include(a => a.Articles).AsSplitQuery().ToListAsync();
        return backs.GroupBy(a => a.SellFactor.CustomerId)
            .ToDictionary(g => g.Key, g => g.Sum(b => b.Articles.Where(x => !x.IsDeleted)
                .Sum(x => x.Price * x.Quantity - x.Discount + x.Tax + x.Avarez) - b.Discount));
    }

    public async Task<List<int>> GetBackOfSellFactors(IEnumerable<int> sellFactorIds)
    {
        var ids = sellFactorIds.ToList();
        return await context.TrBackOfSells.Where(a => !a.IsDeleted && ids.Contains(a.SellFactorId))
            .Select(a => a.SellFactorId).Distinct().ToListAsync();
    }

    public async Task<List<TrBackOfSellArticles>> GetBackOfSellArticles(SellFactorFindRequest r) =>
        await context.Set<TrBackOfSellArticles>()
            .Include(a => a.BackOfSell).ThenInclude(a => a.SellFactor).ThenInclude(a => a.SellFactorMarketer)
            .Include(a => a.SellFactorArticle)
            .Where(a => !a.IsDeleted && !a.BackOfSell.IsDeleted && a.BackOfSell.SaleMaliId == SaleMaliId &&
                        (r.FromDate == null || a.BackOfSell.Date.Date >= r.FromDate.Value.Date) &&
                        (r.UntilDate == null || a.BackOfSell.Date.Date <= r.UntilDate.Value.Date) &&
                        (r.FloatGroupId == null || a.BackOfSell.SellFactor.FloatGroupId == r.FloatGroupId) &&
                        (r.PersonId == null || a.BackOfSell.SellFactor.CustomerId == r.PersonId))
            .AsSplitQuery()
            .ToListAsync();

    private IQueryable<TrBackOfSells> BackOfSellsQuery(SellFactorFindRequest r)
    {
        var q = context.TrBackOfSells.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId);
        if (r == null)
            return q;
        if (r.FromDate != null) q = q.Where(a => a.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.Date.Date <= r.UntilDate.Value.Date);
        if (r.PersonId != null) q = q.Where(a => a.SellFactor.CustomerId == r.PersonId);
        if (r.FloatGroupId != null) q = q.Where(a => a.SellFactor.FloatGroupId == r.FloatGroupId);
        if (r.UserId != null) q = q.Where(a => a.UserId == r.UserId);
        if (r.FromUId != null) q = q.Where(a => a.SellFactor.UId >= r.FromUId);
        if (r.UntilUId != null) q = q.Where(a => a.SellFactor.UId <= r.UntilUId);
        if (r.ProductId != null) q = q.Where(a => a.Articles.Any(x => x.SellFactorArticle.ProductId == r.ProductId));
        return q;
    }

    private static IQueryable<TrBackOfSells> WithGraph(IQueryable<TrBackOfSells> query) => query
        .Include(a => a.SellFactor).ThenInclude(a => a.Customer)
        .Include(a => a.DocReference).ThenInclude(a => a.Doc)
        .Include(a => a.Articles).ThenInclude(a => a.SellFactorArticle).ThenInclude(a => a.Product)
        .AsSplitQuery();

    // The voucher of a return reads the sell factor, each article's sell line with its product,
    // and the sell factor of that line.
    private async Task LoadBackOfSellGraph(TrBackOfSells backOfSell)
    {
        var entry = context.Entry(backOfSell);
        await entry.Reference(a => a.SellFactor).LoadAsync();
        foreach (var article in backOfSell.Articles ?? new List<TrBackOfSellArticles>())
        {
            var articleEntry = context.Entry(article);
            await articleEntry.Reference(a => a.SellFactorArticle).LoadAsync();
            var line = context.Entry(article.SellFactorArticle);
            await line.Reference(a => a.Product).LoadAsync();
            await line.Reference(a => a.SellFactor).LoadAsync();
        }
    }

    #endregion

    #region Pre orders

    public async Task<int> GetLatestPreOrderUId() =>
        Next(await context.TrPreOrders.Where(a => a.SaleMaliId == SaleMaliId).MaxAsync(a => (int?)a.UId));

    public async Task<TrPreOrders> InsertPreOrder(TrPreOrders request) => await InsertAsync(request);

    public async Task<TrPreOrders> UpdatePreOrder(TrPreOrders preOrder) => await UpdateAsync(preOrder);

    public async Task RemovePreOrder(TrPreOrders preOrder)
    {
        preOrder.IsDeleted = true;
        await UpdateAsync(preOrder);
    }

    public async Task<IEnumerable<PreOrderDto>> GetPreOrders() =>
        (await context.TrPreOrders
            .Include(a => a.User).Include(a => a.Warehouse).Include(a => a.PersonFloat)
            .Include(a => a.PreOrderArticles).ThenInclude(a => a.Product)
            .Include(a => a.PreOrderArticles).ThenInclude(a => a.Unit)
            .Include(a => a.PreOrderArticles).ThenInclude(a => a.PreOrderResults)
            .Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId)
            .OrderByDescending(a => a.UId)
            .AsSplitQuery()
            .ToListAsync())
        .Select(a => new PreOrderDto { PreOrder = a }).ToList();

    public async Task<IEnumerable<PreOrderResultDto>> GetPreOrderResults(int preOrderId) =>
        (await context.TrPreOrderResults
            .Include(a => a.Confirmer)
            .Include(a => a.PreOrderArticle).ThenInclude(a => a.Product)
            .Where(a => !a.IsDeleted && a.PreOrderArticle.PreOrderId == preOrderId)
            .ToListAsync())
        .Select(a => new PreOrderResultDto { Result = a }).ToList();

    public async Task<IEnumerable<TrPreOrderArticles>> GetPreOrderArticles(int preOrderId) =>
        await context.TrPreOrderArticles
            .Include(a => a.Product).Include(a => a.Unit).Include(a => a.UserUnit).Include(a => a.PreOrderResults)
            .Where(a => !a.IsDeleted && a.PreOrderId == preOrderId)
            .OrderBy(a => a.Row)
            .ToListAsync();

    public async Task InsertPreOrderResults(List<TrPreOrderResults> preOrderResults) => await InsertRangeAsync(preOrderResults);

    public async Task UpdatePreOrderArticles(List<TrPreOrderArticles> updatedArticles) => await UpdateRangeAsync(updatedArticles);

    #endregion

    #region Marketers

    public async Task<int> GetLatestMarketerGroupUId() => Next(await context.TrMarketerGroups.MaxAsync(a => (int?)a.UId));

    public async Task<TrMarketerGroups> InsertMarketerGroup(TrMarketerGroups marketerGroup) => await InsertAsync(marketerGroup);

    public async Task<TrMarketerGroups> UpdateMarketerGroup(TrMarketerGroups editedGroup) => await UpdateAsync(editedGroup);

    public async Task<IEnumerable<TrMarketerGroups>> GetMarketerGroups() =>
        await context.TrMarketerGroups
            .Include(a => a.MarketerGroupItems).ThenInclude(a => a.Marketer)
            .Include(a => a.MarketerGroupPersonGroups).ThenInclude(a => a.PersonGroup)
            .Where(a => !a.IsDeleted)
            .OrderBy(a => a.UId)
            .AsSplitQuery()
            .ToListAsync();

    public async Task<int> GetLatestMarketerUId() => Next(await context.TrMarketers.MaxAsync(a => (int?)a.UId));

    public async Task<TrMarketers> InsertMarketer(TrMarketers marketer) => await InsertAsync(marketer);

    public async Task<TrMarketers> EditMarketer(TrMarketers editedMarketer) => await UpdateAsync(editedMarketer);

    public async Task<IEnumerable<TrMarketers>> GetMarketers() =>
        await context.TrMarketers
            .Include(a => a.MarketerGroupItems).ThenInclude(a => a.MarketerGroup)
            .Where(a => !a.IsDeleted)
            .OrderBy(a => a.UId)
            .ToListAsync();

    // One row per marketer in each of its groups.
    public async Task<IEnumerable<MarketerGroupDto>> GetAllMarketerGroups() =>
        (await context.TrMarketerGroupItems
            .Include(a => a.Marketer).Include(a => a.MarketerGroup)
            .Where(a => !a.IsDeleted && !a.Marketer.IsDeleted && !a.MarketerGroup.IsDeleted)
            .ToListAsync())
        .Select(a => new MarketerGroupDto { Marketer = a.Marketer, MarketerGroup = a.MarketerGroup }).ToList();

    public async Task<IEnumerable<MarketerDto>> GetAllMarketers() =>
        (await context.TrMarketers
            .Include(a => a.FloatMarketers).ThenInclude(a => a.FloatItem).ThenInclude(a => a.Person)
            .Where(a => !a.IsDeleted)
            .OrderBy(a => a.UId)
            .ToListAsync())
        .Select(a => new MarketerDto
        {
            Marketer = a,
            Persons = a.FloatMarketers?.Where(x => !x.IsDeleted && x.FloatItem?.Person != null).Select(x => x.FloatItem.Person).ToList()
        }).ToList();

    // A sell factor has one marketer link: an existing one takes the new marketer and group.
    public async Task InsertUpdateSellFactorMarketer(TrSellFactorMarketers sellFactorMarketer)
    {
        var existing = await context.TrSellFactorMarketers.FirstOrDefaultAsync(a => a.SellFactorId == sellFactorMarketer.SellFactorId);
        if (existing == null)
        {
            await InsertAsync(sellFactorMarketer);
            return;
        }
        existing.MarketerId = sellFactorMarketer.MarketerId;
        existing.MarketerGroupId = sellFactorMarketer.MarketerGroupId;
        existing.IsDeleted = false;
        Stamp(existing);
        await context.SaveChangesAsync();
    }

    #endregion

    #region Doc references

    public async Task<IEnumerable<AccDocReferences>> InsertDocReferences(List<AccDocReferences> docRefs)
    {
        await InsertRangeAsync(docRefs);
        return docRefs;
    }

    #endregion
}
