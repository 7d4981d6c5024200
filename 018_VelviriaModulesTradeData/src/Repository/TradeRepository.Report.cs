using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Models;

namespace Velviria.Modules.Trade.Data.Repository;

public partial class TradeRepository
{
    #region Breaking reports

    // One row per sold line in the period, with the filters of the request.
    public async Task<IEnumerable<BreakingReportDto>> GetSellBreakingReport(BreakingReportRequest r)
    {
        var q = context.TrSellFactorArticles.Where(a => !a.IsDeleted && !a.SellFactor.IsDeleted && a.SellFactor.SaleMaliId == SaleMaliId &&
                                                        a.SellFactor.Date.Date >= r.FromDate.Date && a.SellFactor.Date.Date <= r.UntilDate.Date);
        if (r.FloatGroupId != null) q = q.Where(a => a.SellFactor.FloatGroupId == r.FloatGroupId);
        if (r.FloatItemId != null) q = q.Where(a => a.SellFactor.CustomerId == r.FloatItemId);
        if (r.WarehouseId != null) q = q.Where(a => a.WarehouseId == r.WarehouseId);
        if (r.ProductId != null) q = q.Where(a => a.ProductId == r.ProductId);
        if (r.CatId != null) q = q.Where(a => a.Product.CatId == r.CatId || a.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
        {
            var catIds = r.CatIds.ToList();
            q = q.Where(a => catIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && catIds.Contains(a.Product.Cat.ParentCatId.Value)));
        }
        if (r.MarketerId != null) q = q.Where(a => a.SellFactor.SellFactorMarketer.MarketerId == r.MarketerId);
        if (r.FactorType != null) q = q.Where(a => a.SellFactor.FactorType == r.FactorType);
        if (r.SourceType != null) q = q.Where(a => a.SellFactor.SourceType == r.SourceType);
        if (r.ProvienceId != null) q = q.Where(a => a.SellFactor.Customer.Person.ProvienceId == r.ProvienceId);
        if (r.CityId != null) q = q.Where(a => a.SellFactor.Customer.Person.CityId == r.CityId);
        var lines = await q
            .Include(a => a.SellFactor).ThenInclude(a => a.Customer)
            .Include(a => a.SellFactor).ThenInclude(a => a.SellFactorMarketer).ThenInclude(a => a.Marketer)
            .Include(a => a.Product).ThenInclude(a => a.Cat).ThenInclude(a => a.ParentCat)
            .Include(a => a.Warehouse)
            .AsSplitQuery()
            .ToListAsync();
        return Numbered(lines.OrderBy(a => a.SellFactor.Date).ThenBy(a => a.SellFactor.UId).ThenBy(a => a.Row).Select(a => new BreakingReportDto
        {
            Date = a.SellFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
            FactorType = a.SellFactor.FactorType.GetDescription(),
            SourceType = a.SellFactor.SourceType?.GetDescription(),
            FactorUId = a.SellFactor.IsFormal && a.SellFactor.FormalUId > 0 ? a.SellFactor.FormalUId : a.SellFactor.UId,
            Person = a.SellFactor.Customer?.Name,
            Marketer = a.SellFactor.SellFactorMarketer?.Marketer?.Name,
            Warehouse = a.Warehouse?.Name,
            Quantity = a.Quantity,
            Price = a.Price,
            Discount = a.Discount,
            Tax = a.Tax,
            Avarez = a.Avarez
        }.WithProduct(a.Product)));
    }

    public async Task<IEnumerable<BreakingReportDto>> GetBackOfSellBreakingReport(BreakingReportRequest r)
    {
        var q = context.Set<TrBackOfSellArticles>().Where(a => !a.IsDeleted && !a.BackOfSell.IsDeleted && a.BackOfSell.SaleMaliId == SaleMaliId &&
                                                                a.BackOfSell.Date.Date >= r.FromDate.Date && a.BackOfSell.Date.Date <= r.UntilDate.Date);
        if (r.FloatGroupId != null) q = q.Where(a => a.BackOfSell.SellFactor.FloatGroupId == r.FloatGroupId);
        if (r.FloatItemId != null) q = q.Where(a => a.BackOfSell.SellFactor.CustomerId == r.FloatItemId);
        if (r.WarehouseId != null) q = q.Where(a => a.SellFactorArticle.WarehouseId == r.WarehouseId);
        if (r.ProductId != null) q = q.Where(a => a.SellFactorArticle.ProductId == r.ProductId);
        if (r.CatId != null) q = q.Where(a => a.SellFactorArticle.Product.CatId == r.CatId || a.SellFactorArticle.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
        {
            var catIds = r.CatIds.ToList();
            q = q.Where(a => catIds.Contains(a.SellFactorArticle.Product.CatId) ||
                             (a.SellFactorArticle.Product.Cat.ParentCatId != null && catIds.Contains(a.SellFactorArticle.Product.Cat.ParentCatId.Value)));
        }
        if (r.MarketerId != null) q = q.Where(a => a.BackOfSell.SellFactor.SellFactorMarketer.MarketerId == r.MarketerId);
        if (r.SourceType != null) q = q.Where(a => a.BackOfSell.SellFactor.SourceType == r.SourceType);
        if (r.ProvienceId != null) q = q.Where(a => a.BackOfSell.SellFactor.Customer.Person.ProvienceId == r.ProvienceId);
        if (r.CityId != null) q = q.Where(a => a.BackOfSell.SellFactor.Customer.Person.CityId == r.CityId);
        var lines = await q
            .Include(a => a.BackOfSell).ThenInclude(a => a.SellFactor).ThenInclude(a => a.Customer)
            .Include(a => a.BackOfSell).ThenInclude(a => a.SellFactor).ThenInclude(a => a.SellFactorMarketer).ThenInclude(a => a.Marketer)
            .Include(a => a.SellFactorArticle).ThenInclude(a => a.Product).ThenInclude(a => a.Cat).ThenInclude(a => a.ParentCat)
            .Include(a => a.SellFactorArticle).ThenInclude(a => a.Warehouse)
            .AsSplitQuery()
            .ToListAsync();
        return Numbered(lines.OrderBy(a => a.BackOfSell.Date).ThenBy(a => a.BackOfSell.Id).Select(a => new BreakingReportDto
        {
            Date = a.BackOfSell.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
            FactorType = a.BackOfSell.SellFactor.FactorType.GetDescription(),
            SourceType = a.BackOfSell.SellFactor.SourceType?.GetDescription(),
            FactorUId = a.BackOfSell.SellFactor.UId,
            Person = a.BackOfSell.SellFactor.Customer?.Name,
            Marketer = a.BackOfSell.SellFactor.SellFactorMarketer?.Marketer?.Name,
            Warehouse = a.SellFactorArticle.Warehouse?.Name,
            Quantity = a.Quantity,
            Price = a.Price,
            Discount = a.Discount,
            Tax = a.Tax,
            Avarez = a.Avarez
        }.WithProduct(a.SellFactorArticle.Product)));
    }

    public async Task<IEnumerable<BreakingReportDto>> GetWarehouseFactorBreakingReport(BreakingReportRequest r)
    {
        var q = context.TrWarehouseFactorArticles.Where(a => !a.IsDeleted && !a.WarehouseFactor.IsDeleted && a.WarehouseFactor.SaleMaliId == SaleMaliId &&
                                                             a.WarehouseFactor.Date.Date >= r.FromDate.Date && a.WarehouseFactor.Date.Date <= r.UntilDate.Date);
        if (r.FloatGroupId != null) q = q.Where(a => a.WarehouseFactor.FloatGroupId == r.FloatGroupId);
        if (r.FloatItemId != null) q = q.Where(a => a.WarehouseFactor.CustomerId == r.FloatItemId);
        if (r.WarehouseId != null) q = q.Where(a => a.WarehouseId == r.WarehouseId);
        if (r.ProductId != null) q = q.Where(a => a.ProductId == r.ProductId);
        if (r.CatId != null) q = q.Where(a => a.Product.CatId == r.CatId || a.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
        {
            var catIds = r.CatIds.ToList();
            q = q.Where(a => catIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && catIds.Contains(a.Product.Cat.ParentCatId.Value)));
        }
        var lines = await q
            .Include(a => a.WarehouseFactor).ThenInclude(a => a.Customer)
            .Include(a => a.Product).ThenInclude(a => a.Cat).ThenInclude(a => a.ParentCat)
            .Include(a => a.Warehouse)
            .AsSplitQuery()
            .ToListAsync();
        return Numbered(lines.OrderBy(a => a.WarehouseFactor.Date).ThenBy(a => a.WarehouseFactor.UId).ThenBy(a => a.Row).Select(a => new BreakingReportDto
        {
            Date = a.WarehouseFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
            FactorUId = a.WarehouseFactor.UId,
            Person = a.WarehouseFactor.Customer?.Name,
            Warehouse = a.Warehouse?.Name,
            Quantity = a.Quantity,
            Price = a.Price
        }.WithProduct(a.Product)));
    }

    public async Task<IEnumerable<BreakingReportDto>> GetBuyBreakingReport(BreakingReportRequest r)
    {
        var q = context.TrBuyFactorArticles.Where(a => !a.IsDeleted && !a.BuyFactor.IsDeleted && a.BuyFactor.SaleMaliId == SaleMaliId &&
                                                       a.BuyFactor.Date.Date >= r.FromDate.Date && a.BuyFactor.Date.Date <= r.UntilDate.Date);
        if (r.FloatItemId != null) q = q.Where(a => a.BuyFactor.CustomerId == r.FloatItemId);
        if (r.FloatGroupId != null) q = q.Where(a => a.BuyFactor.Customer.ItemGroups.Any(x => x.FloatGroupId == r.FloatGroupId));
        if (r.WarehouseId != null) q = q.Where(a => a.WarehouseId == r.WarehouseId);
        if (r.ProductId != null) q = q.Where(a => a.ProductId == r.ProductId);
        if (r.CatId != null) q = q.Where(a => a.Product.CatId == r.CatId || a.Product.Cat.ParentCatId == r.CatId);
        if (r.CatIds != null)
        {
            var catIds = r.CatIds.ToList();
            q = q.Where(a => catIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && catIds.Contains(a.Product.Cat.ParentCatId.Value)));
        }
        if (r.FactorType != null) q = q.Where(a => a.BuyFactor.FactorType == r.FactorType);
        if (r.SourceType != null) q = q.Where(a => a.BuyFactor.SourceType == r.SourceType);
        var lines = await q
            .Include(a => a.BuyFactor).ThenInclude(a => a.Customer)
            .Include(a => a.Product).ThenInclude(a => a.Cat).ThenInclude(a => a.ParentCat)
            .Include(a => a.Warehouse)
            .AsSplitQuery()
            .ToListAsync();
        return Numbered(lines.OrderBy(a => a.BuyFactor.Date).ThenBy(a => a.BuyFactor.UId).ThenBy(a => a.Row).Select(a => new BreakingReportDto
        {
            Date = a.BuyFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
            FactorType = a.BuyFactor.FactorType.GetDescription(),
            SourceType = a.BuyFactor.SourceType?.GetDescription(),
            FactorUId = a.BuyFactor.IsFormal && a.BuyFactor.FormalUId > 0 ? a.BuyFactor.FormalUId : a.BuyFactor.UId,
            Person = a.BuyFactor.Customer?.Name,
            Warehouse = a.Warehouse?.Name,
            Quantity = a.Quantity,
            Price = a.Price,
            Discount = a.Discount,
            Tax = a.Tax,
            Avarez = a.Avarez
        }.WithProduct(a.Product)));
    }

    private static IEnumerable<BreakingReportDto> Numbered(IEnumerable<BreakingReportDto> rows) =>
        rows.Select((a, i) => { a.Row = i + 1; return a; }).ToList();

    #endregion

    #region Sell reports

    public async Task<IEnumerable<SellReportDto>> GetPersonSellReports(SellFactorFindRequest request)
    {
        var factorIds = SellFactorsQuery(request).Select(a => a.Id);
        var lines = await context.TrSellFactorArticles
            .Include(a => a.SellFactor).ThenInclude(a => a.Customer)
            .Include(a => a.Product).ThenInclude(a => a.Cat).ThenInclude(a => a.ParentCat)
            .Include(a => a.Warehouse)
            .Where(a => !a.IsDeleted && factorIds.Contains(a.SellFactorId) &&
                        (request.WarehouseId == null || a.WarehouseId == request.WarehouseId) &&
                        (request.ProductId == null || a.ProductId == request.ProductId))
            .AsSplitQuery()
            .ToListAsync();
        return lines.OrderBy(a => a.SellFactor.Date).ThenBy(a => a.SellFactor.UId).ThenBy(a => a.Row).Select(a => new SellReportDto
        {
            Id = a.Id,
            SellFactorId = a.SellFactorId,
            SellFactorCustomerId = a.SellFactor.CustomerId,
            SellFactorCustomerName = a.SellFactor.Customer?.Name,
            SellFactorDate = a.SellFactor.Date,
            ProductId = a.ProductId,
            ProductName = a.Product?.Name,
            ProductCatName = a.Product?.Cat?.Name,
            ProductCatParentCatName = a.Product?.Cat?.ParentCat?.Name,
            Quantity = a.Quantity,
            Price = a.Price,
            TotalPrice = a.TotalPrice,
            FinalPrice = a.FinalPrice,
            WarehouseId = a.WarehouseId,
            WarehouseName = a.Warehouse?.Name
        }).ToList();
    }

    // Net sales per customer in the period; returns and balances are filled in by the service.
    public async Task<IEnumerable<PoorReportDto>> GetPoorSellReport(SellFactorFindRequest request)
    {
        var factors = await SellFactorsQuery(request)
            .Include(a => a.Customer).Include(a => a.FloatGroup).Include(a => a.Articles)
            .AsSplitQuery()
            .ToListAsync();
        return factors.GroupBy(a => a.CustomerId).Select(g =>
        {
            var latest = g.OrderByDescending(a => a.Date).ThenByDescending(a => a.Time).First();
            var lines = g.SelectMany(a => a.Articles.Where(x => !x.IsDeleted)).ToList();
            return new PoorReportDto
            {
                PersonId = g.Key,
                Person = latest.Customer?.Name,
                FloatGroup = latest.FloatGroup?.Name,
                Sell = lines.Sum(a => a.TotalPrice),
                FactorDiscount = lines.Sum(a => a.Discount) + g.Sum(a => a.Discount),
                FactorCost = g.Sum(a => a.Cost),
                FactorExtra = g.Sum(a => a.Extra),
                SellFactorId = latest.Id,
                LatestFactorDate = latest.Date,
                LatestFactorPrice = FinalPriceOf(latest)
            };
        }).ToList();
    }

    public async Task<List<ReviewSellDto>> GetReviewSellReport(ReviewSellReq request)
    {
        var q = context.TrSellFactorArticles.Where(a => !a.IsDeleted && !a.SellFactor.IsDeleted && a.SellFactor.SaleMaliId == SaleMaliId &&
                                                        a.SellFactor.Date.Date >= request.From.Date && a.SellFactor.Date.Date <= request.Until.Date);
        if (request.PersonGroups?.Count > 0) q = q.Where(a => a.SellFactor.FloatGroupId != null && request.PersonGroups.Contains(a.SellFactor.FloatGroupId.Value));
        if (request.Persons?.Count > 0) q = q.Where(a => request.Persons.Contains(a.SellFactor.CustomerId));
        if (request.Cats?.Count > 0) q = q.Where(a => request.Cats.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && request.Cats.Contains(a.Product.Cat.ParentCatId.Value)));
        if (request.Products?.Count > 0) q = q.Where(a => request.Products.Contains(a.ProductId));
        var lines = await q
            .Include(a => a.SellFactor).ThenInclude(a => a.Customer)
            .Include(a => a.SellFactor).ThenInclude(a => a.FloatGroup)
            .Include(a => a.Product).ThenInclude(a => a.Cat)
            .AsSplitQuery()
            .ToListAsync();
        return lines.Select(a => new ReviewSellDto
        {
            FloatItem = a.SellFactor.Customer,
            FloatGroup = a.SellFactor.FloatGroup,
            Product = a.Product,
            Price = a.Price,
            Quantity = a.Quantity,
            Discount = a.Discount,
            Tax = a.Tax + a.Avarez
        }).ToList();
    }

    public async Task<List<TrSellFactorArticles>> GetCustomerSellReport(SellFactorFindRequest request)
    {
        var factorIds = SellFactorsQuery(request).Select(a => a.Id);
        return await context.TrSellFactorArticles
            .Include(a => a.SellFactor).ThenInclude(a => a.Customer).ThenInclude(a => a.Person).ThenInclude(a => a.City)
            .Include(a => a.SellFactor).ThenInclude(a => a.SellFactorMarketer).ThenInclude(a => a.Marketer)
            .Where(a => !a.IsDeleted && factorIds.Contains(a.SellFactorId))
            .AsSplitQuery()
            .ToListAsync();
    }

    // Cheques received in the period (receivable documents), by person.
    public async Task<List<ExReceiveArticles>> GetReceivesForCustomerReport(SellFactorFindRequest r) =>
        await context.ExReceiveArticles
            .Include(a => a.Cheque)
            .Where(a => !a.IsDeleted && !a.Receive.IsDeleted && a.ChequeId != null &&
                        (r.FromDate == null || a.Receive.Date.Date >= r.FromDate.Value.Date) &&
                        (r.UntilDate == null || a.Receive.Date.Date <= r.UntilDate.Value.Date) &&
                        (r.FloatGroupId == null || a.FloatGroupId == r.FloatGroupId) &&
                        (r.PersonId == null || a.PersonId == r.PersonId))
            .ToListAsync();

    public async Task<List<ExChequeStatuses>> GetChequeStatusesForCustomerReport(SellFactorFindRequest r) =>
        await context.ExChequeStatuses
            .Include(a => a.Cheque)
            .Where(a => !a.IsDeleted && a.PersonId != null &&
                        (r.FromDate == null || a.Date.Date >= r.FromDate.Value.Date) &&
                        (r.UntilDate == null || a.Date.Date <= r.UntilDate.Value.Date) &&
                        (r.FloatGroupId == null || a.FloatGroupId == r.FloatGroupId) &&
                        (r.PersonId == null || a.PersonId == r.PersonId))
            .ToListAsync();

    #endregion

    #region Profit and loss

    public Task<IEnumerable<PLProductDto>> GetProductPls(PLFindRequest req) =>
        throw new NotSupportedException("GetProductPls has no caller in the program; IProductService.GetProductPls builds the rows");

    public async Task<IEnumerable<BuyPLDto>> GetBuyPLs(PLFindRequest req) =>
        (await BuyArticles(new MojudiFindRequest { ProductIds = req.ProductIds, CatIds = req.CatIds, FromDate = req.From, UntilDate = req.Until }, true)
            .Include(a => a.BuyFactor).ToListAsync())
        .Select(a => new BuyPLDto { ProductId = a.ProductId, Date = a.BuyFactor.Date, Quantity = a.Quantity, Price = a.Price }).ToList();

    // Buy and sell line discounts per product in the period.
    public async Task<List<DiscountDto>> GetAllDiscounts(PLFindRequest req)
    {
        var filter = new MojudiFindRequest { ProductIds = req.ProductIds, CatIds = req.CatIds, FromDate = req.From, UntilDate = req.Until };
        var buys = await BuyArticles(filter, true).Select(a => new { a.ProductId, a.Discount }).ToListAsync();
        var sells = await SellArticles(filter, true).Select(a => new { a.ProductId, a.Discount }).ToListAsync();
        return buys.Select(a => a.ProductId).Union(sells.Select(a => a.ProductId)).Select(id => new DiscountDto
        {
            ProductId = id,
            TotalBuyDiscount = buys.Where(a => a.ProductId == id).Sum(a => a.Discount),
            TotalSellDiscount = sells.Where(a => a.ProductId == id).Sum(a => a.Discount)
        }).ToList();
    }

    #endregion

    #region Cashier

    public TrCashierDailyReports GetCashDailyReport(int id, DateTime date) =>
        context.TrCashierDailyReports
            .Include(a => a.DailyReportExpires).Include(a => a.DailyReportBrokens)
            .FirstOrDefault(a => !a.IsDeleted && a.WarehouseId == id && a.Date.Date == date.Date);

    public async Task RemoveCashDailyReport(TrCashierDailyReports preReport)
    {
        context.TrCashierDailyReportExpires.RemoveRange(context.TrCashierDailyReportExpires.Where(a => a.DailyReportId == preReport.Id));
        context.TrCashierDailyReportBrokens.RemoveRange(context.TrCashierDailyReportBrokens.Where(a => a.DailyReportId == preReport.Id));
        context.TrCashierDailyReports.Remove(preReport);
        await context.SaveChangesAsync();
    }

    public async Task<TrCashierDailyReports> InsertCashDailyReport(TrCashierDailyReports report) => await InsertAsync(report);

    public async Task UpdateCashDailyReports(IEnumerable<TrCashierDailyReports> reports) => await UpdateRangeAsync(reports);

    public async Task<IEnumerable<TrCashierDailyReports>> GetCashDailyReports(SellFactorFindRequest req) =>
        await context.TrCashierDailyReports
            .Include(a => a.Warehouse).Include(a => a.User)
            .Include(a => a.DailyReportExpires).Include(a => a.DailyReportBrokens)
            .Where(a => !a.IsDeleted &&
                        (req.FromDate == null || a.Date.Date >= req.FromDate.Value.Date) &&
                        (req.UntilDate == null || a.Date.Date <= req.UntilDate.Value.Date) &&
                        (req.WarehouseId == null || a.WarehouseId == req.WarehouseId) &&
                        (req.WarehouseIds == null || req.WarehouseIds.Contains(a.WarehouseId)) &&
                        (req.UserId == null || a.UserId == req.UserId))
            .OrderByDescending(a => a.Date)
            .AsSplitQuery()
            .ToListAsync();

    // The day of the warehouse's latest closing, or DateTime.MinValue when it has none.
    public DateTime GetLatestCashierReportDate(int warehouseId) =>
        context.TrCashierDailyReports.Where(a => !a.IsDeleted && a.WarehouseId == warehouseId)
            .Max(a => (DateTime?)a.Date) ?? DateTime.MinValue;

    // Cash left at the end of the warehouse's last closing before the given day.
    public decimal GetPreCashierAmount(int warehouseId, DateTime date) =>
        context.TrCashierDailyReports.Where(a => !a.IsDeleted && a.WarehouseId == warehouseId && a.Date.Date < date.Date)
            .OrderByDescending(a => a.Date).Select(a => (decimal?)a.RemainCashAmount).FirstOrDefault() ?? 0;

    public decimal GetTotalSellByCash(int warehouseId, DateTime date) =>
        CashierFactors(warehouseId, date).Where(a => a.CheckoutType == CheckoutTypes.Cash).Sum(FinalPriceOf);

    public decimal GetCardToCardReport(int warehouseId, DateTime date) =>
        CashierFactors(warehouseId, date).Where(a => a.CheckoutType == CheckoutTypes.CardToCard).Sum(FinalPriceOf);

    public async Task<(int factorsCount, decimal cashAmount)> GetVelviriaCashReport(int warehouseId, DateTime? date, SourceTypes sourceType)
    {
        var factors = CashierFactors(warehouseId, date).Where(a => a.SourceType == sourceType).ToList();
        return await Task.FromResult((factors.Count, factors.Sum(FinalPriceOf)));
    }

    public async Task<(int count, decimal cashAmount)?> GetVitrinSellReport(int warehouseId, DateTime? date)
    {
        var factors = CashierFactors(warehouseId, date).Where(a => a.OuterType == SellFactorOuterTypes.Vitrin).ToList();
        return await Task.FromResult(factors.Count == 0 ? ((int, decimal)?)null : (factors.Count, factors.Sum(FinalPriceOf)));
    }

    // Counts by payment (card, cash, card to card), then guest and personnel orders with their
    // amounts.
    public async Task<(int factorsCount, int cashCount, int cardCount, int checkCount, int cardToCardCount, decimal amounts, decimal cardToCardAmounts)>
        GetCashierQuantities(int warehouseId, DateTime? date)
    {
        var factors = CashierFactors(warehouseId, date);
        return await Task.FromResult((
            factors.Count(a => a.CheckoutType == CheckoutTypes.Pos),
            factors.Count(a => a.CheckoutType == CheckoutTypes.Cash),
            factors.Count(a => a.CheckoutType == CheckoutTypes.CardToCard),
            factors.Count(a => a.IsQuest),
            factors.Count(a => a.IsPersonel),
            factors.Where(a => a.IsQuest).Sum(FinalPriceOf),
            factors.Where(a => a.IsPersonel).Sum(FinalPriceOf)));
    }

    public async Task<List<int>> GetExternalFactors(DateTime date) =>
        await context.Set<TrExternalFactors>()
            .Where(a => !a.IsDeleted && !a.SellFactor.IsDeleted && a.SellFactor.Date.Date == date.Date)
            .Select(a => a.ExternalId).ToListAsync();

    // Sell factors of the day (all days when null) with a line in the warehouse.
    private List<TrSellFactors> CashierFactors(int warehouseId, DateTime? date) =>
        context.TrSellFactors.Include(a => a.Articles)
            .Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId && a.Articles.Any(x => x.WarehouseId == warehouseId) &&
                        (date == null || a.Date.Date == date.Value.Date))
            .AsSplitQuery()
            .ToList();

    #endregion
}

internal static class BreakingReportRows
{
    public static BreakingReportDto WithProduct(this BreakingReportDto row, TrProducts product)
    {
        row.Product = product?.Name;
        row.ProductUId = product?.UId ?? 0;
        row.ProductPackage = product == null || product.InBoxCount <= 0 ? 1 : (int)product.InBoxCount;
        row.ChildCat = product?.Cat?.Name;
        row.ParentCat = product?.Cat?.ParentCat?.Name;
        return row;
    }
}
