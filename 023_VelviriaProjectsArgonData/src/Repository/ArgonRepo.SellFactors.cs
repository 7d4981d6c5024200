using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Repository.Contracts;

namespace Velviria.Projects.Argon.Data.Repository;

public partial class ArgonRepo : IArgonRepo
{
    private SqlConnection DbConnection => connection;

    /// <summary>
    /// Sell factors of the current fiscal year under the same filters as GetAllBuyFactors, each
    /// article with its seller.
    /// </summary>
    private async Task<IEnumerable<ArgonSellFactorDto>> GetSellFactors(SellFactorFindRequest request)
    {
        var factors = await SellFactorsQuery(request)
            .Include(a => a.Customer).ThenInclude(a => a.Person)
            .Include(a => a.User)
            .Include(a => a.DocReference).ThenInclude(a => a.Doc)
            .Include(a => a.Articles).ThenInclude(a => a.Product)
            .Include(a => a.Articles).ThenInclude(a => a.ArgArticleSeller).ThenInclude(a => a.Person)
            .Include(a => a.Articles).ThenInclude(a => a.Warehouse)
            .AsSplitQuery()
            .OrderBy(a => a.Id)
            .Skip(request.Skip ?? 0)
            .Take(request.Take ?? int.MaxValue)
            .ToListAsync();
        return factors.Select(a => new ArgonSellFactorDto(a)).ToList();
    }

    private async Task<IEnumerable<BuyFactorDto>> GetBuyFactors(SellFactorFindRequest request) =>
        await GetAllBuyFactors(request);

    /// <summary>
    /// Keep the filters the same as in GetSellFactors; a null request counts every sell factor.
    /// </summary>
    public int GetAllSellFactorsCount(SellFactorFindRequest request) =>
        request == null ? context.TrSellFactors.Count() : SellFactorsQuery(request).Count();

    private IQueryable<TrSellFactors> SellFactorsQuery(SellFactorFindRequest request) =>
        context.TrSellFactors.Where(a => a.SaleMaliId == ConstValues.SaleMali.Id
            && (request.Date == null || a.Date.Date == request.Date.GetValueOrDefault().Date)
            && (request.FromDate == null || a.Date.Date >= request.FromDate.Value.Date)
            && (request.UntilDate == null || a.Date.Date <= request.UntilDate.Value.Date)
            && (request.FromUId == null || a.UId >= request.FromUId)
            && (request.UntilUId == null || a.UId <= request.UntilUId)
            && (request.WarehouseId == null || a.Articles.Any(x => x.WarehouseId == request.WarehouseId))
            && (request.ProductId == null || a.Articles.Any(x => x.ProductId == request.ProductId))
            && (request.PersonId == null || a.CustomerId == request.PersonId)
            && (request.UserId == null || a.UserId == request.UserId));
}
