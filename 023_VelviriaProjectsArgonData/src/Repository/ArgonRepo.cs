/*
 * Reads buy factors, payments and receives from the EF Core DatabaseContext and wraps each entity
 * in a DTO for callers. Every filtered query is limited to the rows whose SaleMaliId equals
 * ConstValues.SaleMali.Id. Each optional request field that is null adds no condition. Dates are
 * compared by calendar day only. Each count method repeats the filter of its list method but
 * leaves out paging, so the two are read together to page through results.
 */
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Exchequer;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;


namespace Velviria.Projects.Argon.Data.Repository;

public partial class ArgonRepo : IArgonRepo
{
    private readonly DatabaseContext context;
    private readonly SqlConnection connection;

    /// <summary>
    /// Both dependencies arrive through the constructor, so this class opens no database context of
    /// its own.
    /// </summary>
    public ArgonRepo(DatabaseContext context,
        DapperConnection sqlConnection)
    {
        this.context = context;
        // GetConnection is called once here, and the returned SqlConnection is kept for the life
        // of this instance.
        this.connection = sqlConnection.GetConnection();
    }

    #region Factor
    /// <summary>
    /// Only the date part of each date is compared, so a FromDate of 10:30 on a given day still
    /// matches a factor at 00:05 that day. The warehouse and product filters keep a factor when any
    /// one of its articles matches. The included BuyFactorArticles are not narrowed by those
    /// filters, so a matching factor comes back with all of its articles. A null Take becomes
    /// int.MaxValue, which means no limit.
    /// </summary>
    public async Task<IEnumerable<BuyFactorDto>> GetAllBuyFactors(SellFactorFindRequest request)
    {
        return await context.TrBuyFactors
            .Where(a => a.SaleMaliId == ConstValues.SaleMali.Id
            && (request.Date == null || a.Date.Date == request.Date.GetValueOrDefault().Date)
            && (request.FromDate == null || a.Date.Date >= request.FromDate.Value.Date)
            && (request.UntilDate == null || a.Date.Date <= request.UntilDate.Value.Date)
            && (request.FromUId == null || a.UId >= request.FromUId)
            && (request.UntilUId == null || a.UId <= request.UntilUId)
            && (request.WarehouseId == null || a.BuyFactorArticles.Any(x => x.WarehouseId == request.WarehouseId))
            && (request.ProductId == null || a.BuyFactorArticles.Any(x => x.ProductId == request.ProductId))
            && (request.PersonId == null || a.CustomerId == request.PersonId)
            && (request.UserId == null || a.UserId == request.UserId))
            .Include(a => a.Customer)
            .Include(a => a.User)
            .Include(a => a.DocReference)
            .Include(a => a.BuyFactorArticles)
            .ThenInclude(a => a.Product)
            .Include(a => a.BuyFactorArticles)
            .ThenInclude(a => a.Warehouse)
            .Skip(request.Skip ?? 0)
            .Take(request.Take ?? int.MaxValue)
            .Select(a => new BuyFactorDto()
            {
                BuyFactor = a,
            })
            .ToListAsync();
    }

    /// <summary>
    /// The filter matches GetAllBuyFactors, but Skip and Take are not applied, so the result is the
    /// total across all pages.
    /// </summary>
    public int GetAllBuyFactorsCount(SellFactorFindRequest request)
    {
        // A null request counts every buy factor, including those with other SaleMaliId values.
        // The branch below always filters by SaleMali.
        if (request == null)
            return context.TrBuyFactors.Count();

        return context.TrBuyFactors.Where(a => a.SaleMaliId == ConstValues.SaleMali.Id
            && (request.Date == null || a.Date.Date == request.Date.GetValueOrDefault().Date)
            && (request.FromDate == null || a.Date.Date >= request.FromDate.Value.Date)
            && (request.UntilDate == null || a.Date.Date <= request.UntilDate.Value.Date)
            && (request.FromUId == null || a.UId >= request.FromUId)
            && (request.UntilUId == null || a.UId <= request.UntilUId)
            && (request.WarehouseId == null || a.BuyFactorArticles.Any(x => x.WarehouseId == request.WarehouseId))
            && (request.ProductId == null || a.BuyFactorArticles.Any(x => x.ProductId == request.ProductId))
            && (request.PersonId == null || a.CustomerId == request.PersonId)
            && (request.UserId == null || a.UserId == request.UserId)
            ).Count();
    }

    #endregion
    #region Accounting Operation

    /// <summary>
    /// Soft-deleted payments are excluded, and From and Until bound the date range inclusively by
    /// day. No paging is applied, so every matching payment is loaded. AsSplitQuery runs the many
    /// PaymentArticles includes as separate SQL queries instead of one joined query, which keeps
    /// rows from multiplying across those collections.
    /// </summary>
    public async Task<IEnumerable<PaymentDto>> GetPayments(FindRequest request) =>
        await context.ExPayments.Where(a => !a.IsDeleted
            && a.SaleMaliId == ConstValues.SaleMali.Id
            && (!request.From.HasValue || a.Date.Date >= request.From.GetValueOrDefault().Date)
            && (!request.Until.HasValue || a.Date.Date <= request.Until.GetValueOrDefault().Date))
        .Include(a => a.PaymentArticles)
        .ThenInclude(a => a.Bank)
        .Include(a => a.PaymentArticles)
        .ThenInclude(a => a.Cheque)
        .ThenInclude(a => a.Bank)
        .Include(a => a.PaymentArticles)
        .ThenInclude(a => a.FromAccount)
        .Include(a => a.PaymentArticles)
        .ThenInclude(a => a.ToAccount)
        .Include(a => a.PaymentArticles)
        .ThenInclude(a => a.Person)
        .Include(a => a.User)
        .Include(a => a.DocReference)
        .ThenInclude(a => a.Doc)
        .Include(a => a.PaymentArticles)
        .ThenInclude(a => a.FloatGroup)
        .AsSplitQuery()
        .Select(a => new PaymentDto()
        {
            Payment = a,
        })
        .ToListAsync();

    /// <summary>
    /// Skip and Take are not applied, so this returns the total across all pages, not the size of one page.
    /// With 50 matching rows, Skip 40 and Take 20 give 50. The date range is applied as in GetReceives.
    /// </summary>
    public int GetReceivesCount(FindRequest request) =>
        context.ExReceives.Where(a => !a.IsDeleted
            && a.SaleMaliId == ConstValues.SaleMali.Id
            && (!request.From.HasValue || a.Date.Date >= request.From.GetValueOrDefault().Date)
            && (!request.Until.HasValue || a.Date.Date <= request.Until.GetValueOrDefault().Date))
            .Count();

    /// <summary>
    /// GetValueOrDefault turns a null Skip into 0 and a null Take into int.MaxValue. With Skip 40
    /// and Take 20 on 50 matching rows, 10 receives come back. No AsSplitQuery is used here, so all
    /// the includes load in a single query.
    /// </summary>
    public async Task<IEnumerable<ReceiveDto>> GetReceives(FindRequest request) =>
        await context.ExReceives.Where(a => !a.IsDeleted
            && a.SaleMaliId == ConstValues.SaleMali.Id
            && (!request.From.HasValue || a.Date.Date >= request.From.GetValueOrDefault().Date)
            && (!request.Until.HasValue || a.Date.Date <= request.Until.GetValueOrDefault().Date))

        .Include(a => a.ReceiveArticles)
        .ThenInclude(a => a.Bank)
        .Include(a => a.ReceiveArticles)
        .ThenInclude(a => a.Cheque)
        .Include(a => a.ReceiveArticles)
        .ThenInclude(a => a.FromAccount)
        .Include(a => a.ReceiveArticles)
        .ThenInclude(a => a.ToAccount)
        .Include(a => a.ReceiveArticles)
        .ThenInclude(a => a.Person)

        .Include(a => a.DocReference)
        .ThenInclude(a => a.Doc)
        .Include(a => a.User)
        .Skip(request.Skip.GetValueOrDefault())
        .Take(request.Take.GetValueOrDefault(int.MaxValue))
        .Select(a => new ReceiveDto()
        {
            Receive = a,
        })
        .ToListAsync();

    #endregion
}
