using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace Velviria.Modules.Trade.Data.Repository;

// Stock movements. Each kind of document gives rows per product: opening stock, buys, sells,
// warehouse factors (issues), transfers between warehouses, returns of sells and buys, and stock
// counts. The "ForMojudi" lists ignore FromDate, because the ledgers fold everything before it into
// the opening balance themselves; transfers need a warehouse, as their direction is relative to it.
public partial class TradeRepository
{
    #region Queryables

    public IQueryable<TrBuyFactorArticles> GetBuyMojudisQueryable(MojudiFindRequest request) => BuyArticles(request, true);

    public IQueryable<TrSellFactorArticles> GetSellMojudisQueryable(MojudiFindRequest request) => SellArticles(request, true);

    public IQueryable<TrFPMojudi> GetFpMojudisQueryable(MojudiFindRequest request)
    {
        var q = context.TrFPMojudis.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId);
        if (request.ProductId != null) q = q.Where(a => a.ProductId == request.ProductId);
        if (request.ProductIds != null) q = q.Where(a => request.ProductIds.Contains(a.ProductId));
        if (request.WarehouseId != null) q = q.Where(a => a.WarehouseId == request.WarehouseId);
        if (request.CatId != null) q = q.Where(a => a.Product.CatId == request.CatId || a.Product.Cat.ParentCatId == request.CatId);
        if (request.CatIds != null)
            q = q.Where(a => request.CatIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && request.CatIds.Contains(a.Product.Cat.ParentCatId.Value)));
        return q;
    }

    public IQueryable<PrProduction> GetProductionMojudisQueryable(MojudiFindRequest request)
    {
        var q = context.PrProductions.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId);
        if (request.ProductId != null) q = q.Where(a => a.ProductId == request.ProductId);
        if (request.ProductIds != null) q = q.Where(a => request.ProductIds.Contains(a.ProductId));
        if (request.WarehouseId != null) q = q.Where(a => a.WarehouseId == request.WarehouseId);
        if (request.CatId != null) q = q.Where(a => a.Product.CatId == request.CatId || a.Product.Cat.ParentCatId == request.CatId);
        if (request.FromDate != null) q = q.Where(a => a.Date.Date >= request.FromDate.Value.Date);
        if (request.UntilDate != null) q = q.Where(a => a.Date.Date <= request.UntilDate.Value.Date);
        return q;
    }

    public IQueryable<PrProductionArticles> GetProductionArticlesMojudisQueryable(MojudiFindRequest request)
    {
        var q = context.PrProductionArticles.Where(a => !a.IsDeleted && !a.Production.IsDeleted && a.Production.SaleMaliId == SaleMaliId);
        if (request.ProductId != null) q = q.Where(a => a.ComponentId == request.ProductId);
        if (request.ProductIds != null) q = q.Where(a => request.ProductIds.Contains(a.ComponentId));
        if (request.WarehouseId != null) q = q.Where(a => a.WarehouseId == request.WarehouseId);
        if (request.CatId != null) q = q.Where(a => a.Component.CatId == request.CatId || a.Component.Cat.ParentCatId == request.CatId);
        if (request.FromDate != null) q = q.Where(a => a.Production.Date.Date >= request.FromDate.Value.Date);
        if (request.UntilDate != null) q = q.Where(a => a.Production.Date.Date <= request.UntilDate.Value.Date);
        return q;
    }

    private IQueryable<TrBuyFactorArticles> BuyArticles(MojudiFindRequest r, bool useFromDate)
    {
        var q = context.TrBuyFactorArticles.Where(a => !a.IsDeleted && !a.BuyFactor.IsDeleted && a.BuyFactor.SaleMaliId == SaleMaliId);
        if (r.ProductId != null) q = q.Where(a => a.ProductId == r.ProductId);
        if (r.ProductIds != null) q = q.Where(a => r.ProductIds.Contains(a.ProductId));
        if (r.WarehouseId != null) q = q.Where(a => a.WarehouseId == r.WarehouseId);
        if (r.FloatItemId != null) q = q.Where(a => a.BuyFactor.CustomerId == r.FloatItemId);
        if (r.CatId != null) q = q.Where(a => a.Product.CatId == r.CatId || a.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
            q = q.Where(a => r.CatIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && r.CatIds.Contains(a.Product.Cat.ParentCatId.Value)));
        if (useFromDate && r.FromDate != null) q = q.Where(a => a.BuyFactor.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.BuyFactor.Date.Date <= r.UntilDate.Value.Date);
        return q;
    }

    private IQueryable<TrSellFactorArticles> SellArticles(MojudiFindRequest r, bool useFromDate)
    {
        var q = context.TrSellFactorArticles.Where(a => !a.IsDeleted && !a.SellFactor.IsDeleted && a.SellFactor.SaleMaliId == SaleMaliId);
        if (r.ProductId != null) q = q.Where(a => a.ProductId == r.ProductId);
        if (r.ProductIds != null) q = q.Where(a => r.ProductIds.Contains(a.ProductId));
        if (r.WarehouseId != null) q = q.Where(a => a.WarehouseId == r.WarehouseId);
        if (r.FloatItemId != null) q = q.Where(a => a.SellFactor.CustomerId == r.FloatItemId);
        if (r.CatId != null) q = q.Where(a => a.Product.CatId == r.CatId || a.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
            q = q.Where(a => r.CatIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && r.CatIds.Contains(a.Product.Cat.ParentCatId.Value)));
        if (useFromDate && r.FromDate != null) q = q.Where(a => a.SellFactor.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.SellFactor.Date.Date <= r.UntilDate.Value.Date);
        return q;
    }

    private IQueryable<TrWarehouseFactorArticles> WarehouseFactorArticles(MojudiFindRequest r, bool useFromDate)
    {
        var q = context.TrWarehouseFactorArticles.Where(a => !a.IsDeleted && !a.WarehouseFactor.IsDeleted && a.WarehouseFactor.SaleMaliId == SaleMaliId);
        if (r.ProductId != null) q = q.Where(a => a.ProductId == r.ProductId);
        if (r.ProductIds != null) q = q.Where(a => r.ProductIds.Contains(a.ProductId));
        if (r.WarehouseId != null) q = q.Where(a => a.WarehouseId == r.WarehouseId);
        if (r.FloatItemId != null) q = q.Where(a => a.WarehouseFactor.CustomerId == r.FloatItemId);
        if (r.CatId != null) q = q.Where(a => a.Product.CatId == r.CatId || a.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
            q = q.Where(a => r.CatIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && r.CatIds.Contains(a.Product.Cat.ParentCatId.Value)));
        if (useFromDate && r.FromDate != null) q = q.Where(a => a.WarehouseFactor.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.WarehouseFactor.Date.Date <= r.UntilDate.Value.Date);
        return q;
    }

    // Transfers touching the requested warehouse (all transfers when none is given).
    private IQueryable<TrWarehouseTransferArticles> TransferArticles(MojudiFindRequest r, bool useFromDate)
    {
        var q = context.TrWarehouseTransferArticles.Where(a => !a.IsDeleted && !a.WarehouseTransfer.IsDeleted && a.WarehouseTransfer.SaleMaliId == SaleMaliId);
        if (r.ProductId != null) q = q.Where(a => a.ProductId == r.ProductId);
        if (r.ProductIds != null) q = q.Where(a => r.ProductIds.Contains(a.ProductId));
        if (r.WarehouseId != null)
            q = q.Where(a => a.WarehouseTransfer.SourceWarehouseId == r.WarehouseId || a.WarehouseTransfer.DestinationWarehouseId == r.WarehouseId);
        if (r.CatId != null) q = q.Where(a => a.Product.CatId == r.CatId || a.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
            q = q.Where(a => r.CatIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && r.CatIds.Contains(a.Product.Cat.ParentCatId.Value)));
        if (useFromDate && r.FromDate != null) q = q.Where(a => a.WarehouseTransfer.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.WarehouseTransfer.Date.Date <= r.UntilDate.Value.Date);
        return q;
    }

    private IQueryable<TrBackOfSellArticles> BackOfSellArticles(MojudiFindRequest r, bool useFromDate)
    {
        var q = context.Set<TrBackOfSellArticles>().Where(a => !a.IsDeleted && !a.BackOfSell.IsDeleted && a.BackOfSell.SaleMaliId == SaleMaliId);
        if (r.ProductId != null) q = q.Where(a => a.SellFactorArticle.ProductId == r.ProductId);
        if (r.ProductIds != null) q = q.Where(a => r.ProductIds.Contains(a.SellFactorArticle.ProductId));
        if (r.WarehouseId != null) q = q.Where(a => a.SellFactorArticle.WarehouseId == r.WarehouseId);
        if (r.FloatItemId != null) q = q.Where(a => a.BackOfSell.SellFactor.CustomerId == r.FloatItemId);
        if (r.CatId != null)
            q = q.Where(a => a.SellFactorArticle.Product.CatId == r.CatId || a.SellFactorArticle.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
            q = q.Where(a => r.CatIds.Contains(a.SellFactorArticle.Product.CatId) ||
                             (a.SellFactorArticle.Product.Cat.ParentCatId != null && r.CatIds.Contains(a.SellFactorArticle.Product.Cat.ParentCatId.Value)));
        if (useFromDate && r.FromDate != null) q = q.Where(a => a.BackOfSell.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.BackOfSell.Date.Date <= r.UntilDate.Value.Date);
        return q;
    }

    private IQueryable<TrBackOfBuysArticles> BackOfBuyArticles(MojudiFindRequest r, bool useFromDate)
    {
        var q = context.Set<TrBackOfBuysArticles>().Where(a => !a.IsDeleted && !a.BackOfBuyFactor.IsDeleted && a.BackOfBuyFactor.SaleMaliId == SaleMaliId);
        if (r.ProductId != null) q = q.Where(a => a.ProductId == r.ProductId);
        if (r.ProductIds != null) q = q.Where(a => r.ProductIds.Contains(a.ProductId));
        if (r.WarehouseId != null) q = q.Where(a => a.WarehouseId == r.WarehouseId);
        if (r.FloatItemId != null) q = q.Where(a => a.BackOfBuyFactor.CustomerId == r.FloatItemId);
        if (r.CatId != null) q = q.Where(a => a.Product.CatId == r.CatId || a.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
            q = q.Where(a => r.CatIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && r.CatIds.Contains(a.Product.Cat.ParentCatId.Value)));
        if (useFromDate && r.FromDate != null) q = q.Where(a => a.BackOfBuyFactor.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.BackOfBuyFactor.Date.Date <= r.UntilDate.Value.Date);
        return q;
    }

    private IQueryable<TrAnbargardani> Anbargardanis(MojudiFindRequest r, bool useFromDate)
    {
        var q = context.TrAnbargardani.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId);
        if (r.ProductId != null) q = q.Where(a => a.ProductId == r.ProductId);
        if (r.ProductIds != null) q = q.Where(a => r.ProductIds.Contains(a.ProductId));
        if (r.WarehouseId != null) q = q.Where(a => a.WarehouseId == r.WarehouseId);
        if (r.CatId != null) q = q.Where(a => a.Product.CatId == r.CatId || a.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
            q = q.Where(a => r.CatIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && r.CatIds.Contains(a.Product.Cat.ParentCatId.Value)));
        if (useFromDate && r.FromDate != null) q = q.Where(a => a.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.Date.Date <= r.UntilDate.Value.Date);
        return q;
    }

    // Each inner list of Variables is one combination of variable values; a line matches when it
    // carries every value of some combination.
    private static bool MatchesVars(ICollection<TrArticleProductVars> vars, List<List<int>> variables) =>
        variables == null || variables.Count == 0 ||
        variables.Any(comb => comb.All(v => vars?.Any(x => !x.IsDeleted && x.ValueId == v) == true));

    private static float Package(TrProducts product) => product == null || product.InBoxCount <= 0 ? 1 : product.InBoxCount;

    private static double PerUnit(decimal amount, decimal quantity) => quantity == 0 ? 0 : (double)(amount / quantity);

    private static MojudiFindRequest ToFindRequest(AvgPriceRequest r) => new()
    {
        ProductIds = r.ProductIds?.ToList(),
        WarehouseId = r.WarehouseId,
        FromDate = r.StartDate,
        UntilDate = r.EndDate,
        Variables = r.VariableValues == null || r.VariableValues.Count == 0 ? null : new List<List<int>> { r.VariableValues }
    };

    #endregion

    #region Ledger rows (ForMojudi)

    public async Task<IEnumerable<SimpleProductMojudiDto>> GetFpMojudiForMojudi(MojudiFindRequest request) =>
        (await GetFpMojudisQueryable(request).Include(a => a.Product).Include(a => a.SaleMali).ToListAsync())
        .Select(a => new SimpleProductMojudiDto
        {
            ProductId = a.ProductId,
            WarehouseId = a.WarehouseId,
            Date = a.SaleMali?.From ?? DateTime.MinValue,
            Time = TimeSpan.Zero,
            UId = a.Id,
            Quantity = (double)a.Quantity,
            Price = (double)a.Price,
            TransactionType = TransactionTypes.FirstPeriod,
            IsInput = true,
            ProductUId = a.Product.UId,
            ProductPackage = Package(a.Product)
        }).ToList();

    public async Task<List<SimpleProductMojudiDto>> GetBuyFactorsForMojudi(MojudiFindRequest request) =>
        (await BuyArticles(request, false).Include(a => a.BuyFactor).Include(a => a.Product).Include(a => a.Vars).AsSplitQuery().ToListAsync())
        .Where(a => MatchesVars(a.Vars, request.Variables))
        .Select(a => new SimpleProductMojudiDto
        {
            ProductId = a.ProductId,
            WarehouseId = a.WarehouseId,
            FloatItemId = a.BuyFactor.CustomerId,
            Date = a.BuyFactor.Date,
            Time = a.BuyFactor.Time,
            UId = a.BuyFactor.UId,
            Quantity = (double)a.Quantity,
            Price = (double)a.Price,
            Discount = PerUnit(a.Discount, a.Quantity),
            TransactionType = TransactionTypes.Buy,
            IsInput = true,
            ProductUId = a.Product.UId,
            ProductPackage = Package(a.Product),
            Vars = a.Vars?.ToList()
        }).ToList();

    public async Task<List<SimpleProductMojudiDto>> GetSellFactorsForMojudi(MojudiFindRequest request) =>
        (await SellArticles(request, false).Include(a => a.SellFactor).Include(a => a.Product).Include(a => a.Vars).AsSplitQuery().ToListAsync())
        .Where(a => MatchesVars(a.Vars, request.Variables))
        .Select(a => new SimpleProductMojudiDto
        {
            ProductId = a.ProductId,
            WarehouseId = a.WarehouseId,
            FloatItemId = a.SellFactor.CustomerId,
            Date = a.SellFactor.Date,
            Time = a.SellFactor.Time,
            UId = a.SellFactor.UId,
            Quantity = (double)a.Quantity,
            Price = (double)a.Price,
            Discount = PerUnit(a.Discount, a.Quantity),
            TransactionType = TransactionTypes.Sell,
            IsInput = false,
            ProductUId = a.Product.UId,
            ProductPackage = Package(a.Product),
            Vars = a.Vars?.ToList()
        }).ToList();

    public async Task<List<SimpleProductMojudiDto>> GetWarehouseFactorsForMojudi(MojudiFindRequest req) =>
        (await WarehouseFactorArticles(req, false).Include(a => a.WarehouseFactor).Include(a => a.Product).Include(a => a.Vars).AsSplitQuery().ToListAsync())
        .Where(a => MatchesVars(a.Vars, req.Variables))
        .Select(a => new SimpleProductMojudiDto
        {
            ProductId = a.ProductId,
            WarehouseId = a.WarehouseId,
            FloatItemId = a.WarehouseFactor.CustomerId ?? 0,
            Date = a.WarehouseFactor.Date,
            Time = a.WarehouseFactor.Time,
            UId = a.WarehouseFactor.UId,
            Quantity = (double)a.Quantity,
            Price = (double)a.Price,
            TransactionType = TransactionTypes.WarehouseCoupon,
            IsInput = false,
            ProductUId = a.Product.UId,
            ProductPackage = Package(a.Product),
            Vars = a.Vars?.ToList()
        }).ToList();

    // Relative to the requested warehouse: an inflow is positive with IsInput set, an outflow is
    // negative. Without a warehouse there is no direction, so nothing is returned.
    public async Task<List<SimpleProductMojudiDto>> GetWarehouseTransfersForMojudi(MojudiFindRequest request)
    {
        if (request.WarehouseId == null)
            return new List<SimpleProductMojudiDto>();
        return (await TransferArticles(request, false).Include(a => a.WarehouseTransfer).Include(a => a.Product).Include(a => a.Vars).AsSplitQuery().ToListAsync())
            .Where(a => MatchesVars(a.Vars, request.Variables))
            .Select(a =>
            {
                var isInput = a.WarehouseTransfer.DestinationWarehouseId == request.WarehouseId;
                return new SimpleProductMojudiDto
                {
                    ProductId = a.ProductId,
                    WarehouseId = request.WarehouseId.Value,
                    Date = a.WarehouseTransfer.Date,
                    Time = a.WarehouseTransfer.Time,
                    UId = a.WarehouseTransfer.UId,
                    Quantity = isInput ? (double)a.Quantity : -(double)a.Quantity,
                    Price = (double)a.Price,
                    TransactionType = TransactionTypes.WarehouseTransaction,
                    IsInput = isInput,
                    ProductUId = a.Product.UId,
                    ProductPackage = Package(a.Product),
                    Vars = a.Vars?.ToList()
                };
            }).ToList();
    }

    public async Task<List<SimpleProductMojudiDto>> GetBackOfSellsForMojudi(MojudiFindRequest request) =>
        (await BackOfSellArticles(request, false)
            .Include(a => a.BackOfSell).ThenInclude(a => a.SellFactor)
            .Include(a => a.SellFactorArticle).ThenInclude(a => a.Product)
            .Include(a => a.SellFactorArticle).ThenInclude(a => a.Vars)
            .AsSplitQuery().ToListAsync())
        .Where(a => MatchesVars(a.SellFactorArticle.Vars, request.Variables))
        .Select(a => new SimpleProductMojudiDto
        {
            ProductId = a.SellFactorArticle.ProductId,
            WarehouseId = a.SellFactorArticle.WarehouseId,
            FloatItemId = a.BackOfSell.SellFactor.CustomerId,
            Date = a.BackOfSell.Date,
            Time = a.BackOfSell.Time,
            UId = a.BackOfSell.SellFactor.UId,
            Quantity = (double)a.Quantity,
            Price = (double)a.Price,
            Discount = PerUnit(a.Discount, a.Quantity),
            TransactionType = TransactionTypes.ReturnFromSell,
            IsInput = true,
            ProductUId = a.SellFactorArticle.Product.UId,
            ProductPackage = Package(a.SellFactorArticle.Product),
            Vars = a.SellFactorArticle.Vars?.ToList()
        }).ToList();

    public async Task<List<SimpleProductMojudiDto>> GetBackOfBuysForMojudi(MojudiFindRequest request) =>
        (await BackOfBuyArticles(request, false).Include(a => a.BackOfBuyFactor).Include(a => a.Product).ToListAsync())
        .Select(a => new SimpleProductMojudiDto
        {
            ProductId = a.ProductId,
            WarehouseId = a.WarehouseId,
            FloatItemId = a.BackOfBuyFactor.CustomerId,
            Date = a.BackOfBuyFactor.Date,
            Time = a.BackOfBuyFactor.Time,
            UId = a.BackOfBuyFactor.UId,
            Quantity = (double)a.Quantity,
            Price = (double)a.Price,
            Discount = PerUnit(a.Discount, a.Quantity),
            TransactionType = TransactionTypes.ReturnFromBuy,
            IsInput = false,
            ProductUId = a.Product.UId,
            ProductPackage = Package(a.Product)
        }).ToList();

    // A count moves stock by its difference from the system balance, in the direction IsInput
    // gives.
    public async Task<List<SimpleProductMojudiDto>> GetAnbargardaniForMojudi(MojudiFindRequest request) =>
        (await Anbargardanis(request, false).Include(a => a.Product).ToListAsync())
        .Select(a => new SimpleProductMojudiDto
        {
            ProductId = a.ProductId,
            WarehouseId = a.WarehouseId,
            Date = a.Date,
            Time = TimeSpan.Zero,
            UId = a.Id,
            Quantity = (double)Math.Abs(a.Contradiction),
            TransactionType = TransactionTypes.WarehouseCount,
            IsInput = a.IsInput,
            ProductUId = a.Product.UId,
            ProductPackage = Package(a.Product)
        }).ToList();

    #endregion

    #region Quantities per product

    public async Task<ILookup<int, decimal>> GetFPMojudis(AvgPriceRequest request) =>
        (await GetFpMojudisQueryable(ToFindRequest(request)).Select(a => new { a.ProductId, a.Quantity }).ToListAsync())
        .ToLookup(a => a.ProductId, a => a.Quantity);

    public async Task<ILookup<int, decimal>> GetBuyArticleMojudis(AvgPriceRequest request)
    {
        var r = ToFindRequest(request);
        return (await BuyArticles(r, true).Include(a => a.Vars).ToListAsync())
            .Where(a => MatchesVars(a.Vars, r.Variables)).ToLookup(a => a.ProductId, a => a.Quantity);
    }

    public async Task<ILookup<int, decimal>> GetSellArticleMojudis(AvgPriceRequest request)
    {
        var r = ToFindRequest(request);
        return (await SellArticles(r, true).Include(a => a.Vars).ToListAsync())
            .Where(a => MatchesVars(a.Vars, r.Variables)).ToLookup(a => a.ProductId, a => a.Quantity);
    }

    public async Task<ILookup<int, decimal>> GetWarehouseFactorArticleMojudis(AvgPriceRequest request)
    {
        var r = ToFindRequest(request);
        return (await WarehouseFactorArticles(r, true).Include(a => a.Vars).ToListAsync())
            .Where(a => MatchesVars(a.Vars, r.Variables)).ToLookup(a => a.ProductId, a => a.Quantity);
    }

    // Signed relative to the requested warehouse; without one, transfers cancel out.
    public async Task<ILookup<int, decimal>> GetWarehouseTransfersForMojudi(AvgPriceRequest avgPriceRequest)
    {
        var r = ToFindRequest(avgPriceRequest);
        if (r.WarehouseId == null)
            return Array.Empty<(int, decimal)>().ToLookup(a => a.Item1, a => a.Item2);
        return (await TransferArticles(r, true).Include(a => a.WarehouseTransfer).Include(a => a.Vars).ToListAsync())
            .Where(a => MatchesVars(a.Vars, r.Variables))
            .ToLookup(a => a.ProductId, a => a.WarehouseTransfer.DestinationWarehouseId == r.WarehouseId ? a.Quantity : -a.Quantity);
    }

    public async Task<ILookup<int, decimal>> GetBackOfSellsForMojudis(AvgPriceRequest avgPriceRequest) =>
        (await BackOfSellArticles(ToFindRequest(avgPriceRequest), true).Select(a => new { a.SellFactorArticle.ProductId, a.Quantity }).ToListAsync())
        .ToLookup(a => a.ProductId, a => a.Quantity);

    public async Task<ILookup<int, decimal>> GetBackOfBuysForMojudis(AvgPriceRequest avgPriceRequest) =>
        (await BackOfBuyArticles(ToFindRequest(avgPriceRequest), true).Select(a => new { a.ProductId, a.Quantity }).ToListAsync())
        .ToLookup(a => a.ProductId, a => a.Quantity);

    public async Task<ILookup<int, decimal>> GetAnbargardaniForMojudis(AvgPriceRequest avgPriceRequest) =>
        (await Anbargardanis(ToFindRequest(avgPriceRequest), true).Select(a => new { a.ProductId, a.Contradiction, a.IsInput }).ToListAsync())
        .ToLookup(a => a.ProductId, a => a.IsInput ? Math.Abs(a.Contradiction) : -Math.Abs(a.Contradiction));

    public async Task<decimal> GetFpMojudi(int productId, int? warehouseId) =>
        (await GetFpMojudisQueryable(new MojudiFindRequest { ProductId = productId, WarehouseId = warehouseId }).Select(a => a.Quantity).ToListAsync()).Sum();

    public async Task<Dictionary<int, decimal>> GetFpMojudis(MojudiFindRequest request) =>
        (await GetFpMojudisQueryable(request).Select(a => new { a.ProductId, a.Quantity }).ToListAsync())
        .GroupBy(a => a.ProductId).ToDictionary(g => g.Key, g => g.Sum(a => a.Quantity));

    #endregion

    #region Rows for average prices

    // Every movement with its unit value. Inflows (IsMajor): opening stock, buys (PDS), production,
    // returns of sells (PDP), transfers in and counts that add stock (WarehouseFactorIn, valued at the
    // running average by the caller). Outflows: sells (SDS), production components, warehouse
    // factors and transfers out (WarehouseFactorOut), returns of buys and counts that remove stock.
    public async Task<IEnumerable<ProductAvgPriceDto>> GetAvgArticles(AvgPriceRequest req)
    {
        var result = new List<ProductAvgPriceDto>();
        result.AddRange(await GetFPs(req));
        result.AddRange(await GetBuyArticles(req));
        result.AddRange(await Productions(req));
        result.AddRange(await GetSellArticles(req));
        result.AddRange(await Components(req));
        result.AddRange(await GetWarehouseFactorArticles(req));
        result.AddRange(await GetWarehouseTransferArticles(req));
        result.AddRange(await GetBackOfSellsForAvg(req));
        result.AddRange(await BackOfBuysForAvg(req));
        result.AddRange(await AnbargardanisForAvg(req));
        return result;
    }

    public async Task<List<ProductAvgPriceDto>> GetFPs(AvgPriceRequest request) =>
        (await GetFpMojudisQueryable(ToFindRequest(request)).Include(a => a.SaleMali).ToListAsync())
        .Select(a => new ProductAvgPriceDto
        {
            ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, IsMajor = true, TxId = a.Id,
            TransactionType = TransactionTypes.FirstPeriod, Date = a.SaleMali?.From ?? DateTime.MinValue, Time = TimeSpan.Zero
        }).ToList();

    public async Task<List<ProductAvgPriceDto>> GetBuyArticles(AvgPriceRequest request)
    {
        var r = ToFindRequest(request);
        return (await BuyArticles(r, true).Include(a => a.BuyFactor).Include(a => a.Vars).ToListAsync())
            .Where(a => MatchesVars(a.Vars, r.Variables))
            .Select(a => new ProductAvgPriceDto
            {
                ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Discount = a.Discount, IsMajor = true,
                TxId = a.BuyFactorId, TransactionType = TransactionTypes.PDS, Date = a.BuyFactor.Date, Time = a.BuyFactor.Time
            }).ToList();
    }

    public async Task<List<ProductAvgPriceDto>> GetSellArticles(AvgPriceRequest request)
    {
        var r = ToFindRequest(request);
        return (await SellArticles(r, true).Include(a => a.SellFactor).Include(a => a.Vars).ToListAsync())
            .Where(a => MatchesVars(a.Vars, r.Variables))
            .Select(a => new ProductAvgPriceDto
            {
                ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Discount = a.Discount, IsMajor = false,
                TxId = a.SellFactorId, TransactionType = TransactionTypes.SDS, Date = a.SellFactor.Date, Time = a.SellFactor.Time
            }).ToList();
    }

    public async Task<List<ProductAvgPriceDto>> GetWarehouseFactorArticles(AvgPriceRequest request)
    {
        var r = ToFindRequest(request);
        return (await WarehouseFactorArticles(r, true).Include(a => a.WarehouseFactor).Include(a => a.Vars).ToListAsync())
            .Where(a => MatchesVars(a.Vars, r.Variables))
            .Select(a => new ProductAvgPriceDto
            {
                ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, IsMajor = false, TxId = a.WarehouseFactorId,
                TransactionType = TransactionTypes.WarehouseFactorOut, Date = a.WarehouseFactor.Date, Time = a.WarehouseFactor.Time
            }).ToList();
    }

    public async Task<List<ProductAvgPriceDto>> GetWarehouseTransferArticles(AvgPriceRequest request)
    {
        var r = ToFindRequest(request);
        if (r.WarehouseId == null)
            return new List<ProductAvgPriceDto>();
        return (await TransferArticles(r, true).Include(a => a.WarehouseTransfer).Include(a => a.Vars).ToListAsync())
            .Where(a => MatchesVars(a.Vars, r.Variables))
            .Select(a =>
            {
                var isInput = a.WarehouseTransfer.DestinationWarehouseId == r.WarehouseId;
                return new ProductAvgPriceDto
                {
                    ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, IsMajor = isInput, TxId = a.WarehouseTransferId,
                    TransactionType = isInput ? TransactionTypes.WarehouseFactorIn : TransactionTypes.WarehouseFactorOut,
                    Date = a.WarehouseTransfer.Date, Time = a.WarehouseTransfer.Time
                };
            }).ToList();
    }

    public async Task<IEnumerable<ProductAvgPriceDto>> GetBackOfSellsForAvg(AvgPriceRequest req) =>
        (await BackOfSellArticles(ToFindRequest(req), true).Include(a => a.BackOfSell).Include(a => a.SellFactorArticle).ToListAsync())
        .Select(a => new ProductAvgPriceDto
        {
            ProductId = a.SellFactorArticle.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Discount = a.Discount, IsMajor = true,
            TxId = a.BackOfSellId, TransactionType = TransactionTypes.PDP, Date = a.BackOfSell.Date, Time = a.BackOfSell.Time
        }).ToList();

    private async Task<IEnumerable<ProductAvgPriceDto>> BackOfBuysForAvg(AvgPriceRequest req) =>
        (await BackOfBuyArticles(ToFindRequest(req), true).Include(a => a.BackOfBuyFactor).ToListAsync())
        .Select(a => new ProductAvgPriceDto
        {
            ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Discount = a.Discount, IsMajor = false,
            TxId = a.BackOfBuyFactorId, TransactionType = TransactionTypes.ReturnFromBuy, Date = a.BackOfBuyFactor.Date, Time = a.BackOfBuyFactor.Time
        }).ToList();

    private async Task<IEnumerable<ProductAvgPriceDto>> AnbargardanisForAvg(AvgPriceRequest req) =>
        (await Anbargardanis(ToFindRequest(req), true).ToListAsync())
        .Select(a => new ProductAvgPriceDto
        {
            ProductId = a.ProductId, Quantity = Math.Abs(a.Contradiction), IsMajor = a.IsInput, TxId = a.Id,
            TransactionType = a.IsInput ? TransactionTypes.WarehouseFactorIn : TransactionTypes.WarehouseCount, Date = a.Date, Time = TimeSpan.Zero
        }).ToList();

    private async Task<IEnumerable<ProductAvgPriceDto>> Productions(AvgPriceRequest req) =>
        (await GetProductionMojudisQueryable(ToFindRequest(req)).ToListAsync())
        .Select(a => new ProductAvgPriceDto
        {
            ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, IsMajor = true, TxId = a.Id,
            TransactionType = TransactionTypes.Production, Date = a.Date, Time = a.Time
        }).ToList();

    private async Task<IEnumerable<ProductAvgPriceDto>> Components(AvgPriceRequest req) =>
        (await GetProductionArticlesMojudisQueryable(ToFindRequest(req)).Include(a => a.Production).ToListAsync())
        .Select(a => new ProductAvgPriceDto
        {
            ProductId = a.ComponentId, Quantity = a.Quantity, AvgPrice = a.Price, IsMajor = false, TxId = a.ProductionId,
            TransactionType = TransactionTypes.ProductionProductComponent, Date = a.Production.Date, Time = a.Production.Time
        }).ToList();

    #endregion
}
