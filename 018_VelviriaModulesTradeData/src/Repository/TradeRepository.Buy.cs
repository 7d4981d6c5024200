using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;

namespace Velviria.Modules.Trade.Data.Repository;

public partial class TradeRepository
{
    #region Buy factors

    public int GetLatestBuyFactorUId() =>
        Next(context.TrBuyFactors.Where(a => a.SaleMaliId == SaleMaliId).Max(a => (int?)a.UId));

    public int GetLatestBuyFormalFactorUId() =>
        Next(context.TrBuyFactors.Where(a => a.SaleMaliId == SaleMaliId).Max(a => (int?)a.FormalUId));

    public async Task<bool> HasBuyFormalUIdBefore(int formalUId) =>
        await context.TrBuyFactors.AnyAsync(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId && a.FormalUId == formalUId);

    public TrBuyFactors InsertBuyFactor(TrBuyFactors buyFactor) => Insert(buyFactor);

    public TrBuyFactors UpdateBuyFactor(TrBuyFactors editedFactor) => Update(editedFactor);

    public async Task<IEnumerable<TrBuyFactors>> UpdateBuyFactors(IEnumerable<TrBuyFactors> buyFactors)
    {
        var list = buyFactors.ToList();
        await UpdateRangeAsync(list);
        return list;
    }

    public void RemoveBuyArticles(List<TrBuyFactorArticles> articlesToRemove)
    {
        context.TrBuyFactorArticles.RemoveRange(articlesToRemove);
        context.SaveChanges();
    }

    public IQueryable<BuyFactorDto> GetBuyFactors() =>
        WithGraph(context.TrBuyFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId))
            .OrderByDescending(a => a.Date).ThenByDescending(a => a.UId)
            .Select(a => new BuyFactorDto { BuyFactor = a });

    public async Task<IEnumerable<BuyFactorDto>> GetAllBuyFactors(SellFactorFindRequest request)
    {
        IQueryable<TrBuyFactors> query = BuyFactorsQuery(request).OrderByDescending(a => a.Date).ThenByDescending(a => a.UId);
        if (request?.Skip != null) query = query.Skip(request.Skip.Value);
        if (request?.Take != null) query = query.Take(request.Take.Value);
        var factors = await WithGraph(query).ToListAsync();
        return factors
            .Where(a => (request?.FromFinalPrice == null || new BuyFactorDto { BuyFactor = a }.FinalPrice >= request.FromFinalPrice) &&
                        (request?.UntilFinalPrice == null || new BuyFactorDto { BuyFactor = a }.FinalPrice <= request.UntilFinalPrice))
            .Select(a => new BuyFactorDto { BuyFactor = a }).ToList();
    }

    public int GetAllBuyFactorsCount(SellFactorFindRequest request) => BuyFactorsQuery(request).Count();

    public async Task<IEnumerable<TrBuyFactorArticles>> GetBuyFactorArticles(int factorUId) =>
        await context.TrBuyFactorArticles
            .Include(a => a.Product).Include(a => a.Unit).Include(a => a.UserUnit).Include(a => a.Warehouse)
            .Where(a => !a.IsDeleted && a.BuyFactor.SaleMaliId == SaleMaliId && a.BuyFactor.UId == factorUId)
            .OrderBy(a => a.Row)
            .ToListAsync();

    public async Task<List<TrBuyFactors>> GetSimpleBuyFactors() =>
        await context.TrBuyFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId).ToListAsync();

    // Buy factors carry no group of their own: the supplier's first group is used.
    public async Task<int?> GetBuyFactorFloatGroupId(int buyfactorId)
    {
        var customerId = await context.TrBuyFactors.Where(a => a.Id == buyfactorId).Select(a => (int?)a.CustomerId).FirstOrDefaultAsync();
        if (customerId == null)
            return null;
        return await context.FloatItemGroups.Where(a => !a.IsDeleted && a.FloatItemId == customerId)
            .OrderBy(a => a.Id).Select(a => (int?)a.FloatGroupId).FirstOrDefaultAsync();
    }

    private IQueryable<TrBuyFactors> BuyFactorsQuery(SellFactorFindRequest r)
    {
        var q = context.TrBuyFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId);
        if (r == null)
            return q;
        if (r.Date != null) q = q.Where(a => a.Date.Date == r.Date.Value.Date);
        if (r.FromDate != null) q = q.Where(a => a.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.Date.Date <= r.UntilDate.Value.Date);
        if (r.PersonId != null) q = q.Where(a => a.CustomerId == r.PersonId);
        if (r.WarehouseId != null) q = q.Where(a => a.BuyFactorArticles.Any(x => x.WarehouseId == r.WarehouseId));
        if (r.ProductId != null) q = q.Where(a => a.BuyFactorArticles.Any(x => x.ProductId == r.ProductId));
        if (r.FromUId != null) q = q.Where(a => a.UId >= r.FromUId);
        if (r.UntilUId != null) q = q.Where(a => a.UId <= r.UntilUId);
        if (r.FromFormalUId != null) q = q.Where(a => a.FormalUId >= r.FromFormalUId);
        if (r.UntilFormalUId != null) q = q.Where(a => a.FormalUId <= r.UntilFormalUId);
        if (r.UserId != null) q = q.Where(a => a.UserId == r.UserId);
        if (r.FactorType != null) q = q.Where(a => a.FactorType == r.FactorType);
        if (r.Status != null) q = q.Where(a => a.Status == r.Status);
        if (r.SourceType != null) q = q.Where(a => a.SourceType == r.SourceType);
        if (r.OnlyExpired == true) q = q.Where(a => a.ExpireDate != null && a.ExpireDate < DateTime.Today);
        return q;
    }

    private static IQueryable<TrBuyFactors> WithGraph(IQueryable<TrBuyFactors> query) => query
        .Include(a => a.Customer).ThenInclude(a => a.Person)
        .Include(a => a.User)
        .Include(a => a.DocReference).ThenInclude(a => a.Doc)
        .Include(a => a.BuyFactorArticles).ThenInclude(a => a.Product).ThenInclude(a => a.BaseUnit)
        .Include(a => a.BuyFactorArticles).ThenInclude(a => a.Unit)
        .Include(a => a.BuyFactorArticles).ThenInclude(a => a.UserUnit)
        .Include(a => a.BuyFactorArticles).ThenInclude(a => a.Warehouse)
        .Include(a => a.BuyFactorArticles).ThenInclude(a => a.Vars)
        .AsSplitQuery();

    #endregion

    #region Buy requests

    public int GetLatestBuyRequestUId() =>
        Next(context.TrBuyRequests.Where(a => a.SaleMaliId == SaleMaliId).Max(a => (int?)a.UId));

    public TrBuyRequests InsertBuyRequest(TrBuyRequests request) => Insert(request);

    public IQueryable<TrBuyRequests> GetBuyRequests() =>
        context.TrBuyRequests
            .Include(a => a.Requester).Include(a => a.Warehouse).Include(a => a.PersonFloat)
            .Include(a => a.BuyRequestArticles).ThenInclude(a => a.Product)
            .Include(a => a.BuyRequestArticles).ThenInclude(a => a.Unit)
            .Include(a => a.BuyRequestArticles).ThenInclude(a => a.BuyRequestResults)
            .Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId)
            .OrderByDescending(a => a.UId)
            .AsSplitQuery();

    public void InsertRequestResults(IEnumerable<TrBuyRequestResults> requestReults)
    {
        context.TrBuyRequestResults.AddRange(requestReults);
        context.SaveChanges();
    }

    public void UpdateRequestArticles(IEnumerable<TrBuyRequestArticles> updatedArticles)
    {
        var list = updatedArticles.ToList();
        list.ForEach(Stamp);
        context.TrBuyRequestArticles.UpdateRange(list);
        context.SaveChanges();
    }

    public IQueryable<TrBuyRequestResults> GetBuyRequestResults(int requestId) =>
        context.TrBuyRequestResults
            .Include(a => a.Confirmer)
            .Include(a => a.RequestArticle).ThenInclude(a => a.Product)
            .Where(a => !a.IsDeleted && a.RequestArticle.RequestId == requestId);

    public IQueryable<TrBuyRequestArticles> GetTrBuyRequestArticles(int requestId) =>
        context.TrBuyRequestArticles
            .Include(a => a.Product).Include(a => a.Unit).Include(a => a.UserUnit).Include(a => a.BuyRequestResults)
            .Where(a => !a.IsDeleted && a.RequestId == requestId)
            .OrderBy(a => a.Row);

    public bool IsBuyFactorFromRequest(int buyFactorUId) =>
        context.TrBuyRequestResults.Any(a => !a.IsDeleted && a.BuyFactorUId == buyFactorUId && a.IsBuyFactorExist);

    // The results keep their quantities; they only stop pointing at an existing buy factor.
    public void RemoveReqResultFactors(int uId)
    {
        var results = context.TrBuyRequestResults.Where(a => a.BuyFactorUId == uId).ToList();
        results.ForEach(a => a.IsBuyFactorExist = false);
        context.SaveChanges();
    }

    public void UpdateRequestResults(List<TrBuyFactorArticles> articles) =>
        throw new NotSupportedException("UpdateRequestResults has no caller in the program");

    #endregion

    #region Back of buys

    public int GetLatestBackOfBuyUId() =>
        Next(context.TrBackOfBuys.Where(a => a.SaleMaliId == SaleMaliId).Max(a => (int?)a.UId));

    public TrBackOfBuys InsertBackOfBuy(TrBackOfBuys factor) => Insert(factor);

    public TrBackOfBuys UpdateBackOfBuyFactor(TrBackOfBuys editedFactor) => Update(editedFactor);

    public void RemoveBackOfBuy(TrBackOfBuys backOfBuy)
    {
        backOfBuy.IsDeleted = true;
        Update(backOfBuy);
    }

    public IEnumerable<BackOfBuyDto> GetAllBackOfBuys() =>
        context.TrBackOfBuys
            .Include(a => a.Customer).Include(a => a.User)
            .Include(a => a.DocReference).ThenInclude(a => a.Doc)
            .Include(a => a.Articles).ThenInclude(a => a.Product)
            .Include(a => a.Articles).ThenInclude(a => a.Unit)
            .Include(a => a.Articles).ThenInclude(a => a.Warehouse)
            .Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId)
            .OrderByDescending(a => a.UId)
            .AsSplitQuery()
            .ToList()
            .Select(a => new BackOfBuyDto { BackOfBuy = a }).ToList();

    #endregion
}
