/*
 * Turns purchase-invoice article lines into balance ledger items for a date range and an optional
 * customer. It reads them through the EF Core context it keeps, rather than the generic
 * repository's own entity set.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Models.Find;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Microsoft.EntityFrameworkCore;
using Velviria.Models.Enums.Entities;
using MapsterMapper;

namespace Velviria.Projects.Argon.Data.Repository;

public class BuyRepo : GenericRepository<TrBuyFactors>, IBuyRepo
{
    private readonly DatabaseContext context;

    public BuyRepo(DatabaseContext context, IMapper mapper) : base(context, mapper)
    {
        this.context = context;
    }

    /// <summary>
    /// Both ends compare calendar days, so From and Until are inclusive: with Until on the 7th, a
    /// line dated the 7th at 23:59 is kept. A null PersonId keeps every customer, and each article
    /// line becomes one Debit item of type Sell with its quantity and price plus the invoice's
    /// serial, date and time. AsNoTracking keeps the read entities out of the context's change
    /// tracker.
    /// </summary>
    public async Task<List<ArgBalanceItemDto>> GetBalanceItems(PersonFindRequest request)
    {
        return await context.Set<TrBuyFactorArticles>()
            .Where(a => a.BuyFactor.Date.Date >= request.From.Date
                        && a.BuyFactor.Date.Date <= request.Until.Date
                        && (!request.PersonId.HasValue || a.BuyFactor.CustomerId == request.PersonId))
            .Select(a => new ArgBalanceItemDto()
            {
                Amount = a.Quantity,
                Date = a.BuyFactor.Date,
                Serial = a.BuyFactor.Serial,
                Side = PriceSides.Debit,
                Time = a.BuyFactor.Time,
                BalanceType = ArgBalanceTypes.Sell,
                Price = a.Price
            }).AsNoTracking().ToListAsync();
    }
}
