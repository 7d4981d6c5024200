/*
 * Reads commission records both as ledger items and as a paged list. GetBalanceItems turns each
 * NobitexArgon commission in a date range, optionally for one person, into a ledger item whose
 * side and type follow the commission type. GetCommissions pages all records through the base
 * repository, newest first.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Models.Find;
using Velviria.Projects.Argon.Data.Models.General;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Microsoft.EntityFrameworkCore;
using MapsterMapper;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Enums.Argon;

namespace Velviria.Projects.Argon.Data.Repository;

public class CommissionRepo : GenericRepository<ArgonCommissions>, ICommissionRepo
{
    private readonly DatabaseContext context;

    public CommissionRepo(DatabaseContext context, IMapper mapper) : base(context, mapper)
    {
        this.context = context;
    }

    /// <summary>
    /// Ledger items are Debit BuyCommission entries for ArgonCommissionTypes.Commission and Credit
    /// ReferralCommission entries for any other type. The stored price is multiplied by ten, so
    /// 1500 becomes 15000.
    /// </summary>
    public async Task<List<ArgBalanceItemDto>> GetBalanceItems(PersonFindRequest request)
    {
        // Days are compared without their time, so both range ends are inclusive and a null
        // PersonId matches everyone. Only NobitexArgon rows pass the filter.
        return await context.Set<ArgonCommissions>()
            .Where(a => a.CreatedDateTime.Date >= request.From.Date
                        && a.CreatedDateTime.Date <= request.Until.Date
                        && (!request.PersonId.HasValue || a.PersonId ==
                            request.PersonId) && a.Coin == ArgonCoins.NobitexArgon)
            .Select(a => new ArgBalanceItemDto
            {
                Amount = a.Commission,
                Date = a.CreatedDateTime,
                Serial = a.Serial.ToString(),
                Side = a.CommissionType == ArgonCommissionTypes.Commission ? PriceSides.Debit : PriceSides.Credit,
                Time = a.CreatedDateTime.TimeOfDay,
                BalanceType = a.CommissionType == ArgonCommissionTypes.Commission ? ArgBalanceTypes.BuyCommission : ArgBalanceTypes.ReferralCommission,
                Price = a.Price * 10
            }).AsNoTracking().ToListAsync();
    }

    public async Task<PaginatedList<ArgCommissionDto>> GetCommissions(ListFindRequest request)
    {
        // Ordering by CreatedDateTime descending puts the newest commission first on page one.
        return await GetPaginatedAsync<ArgCommissionDto>(request.PageIndex,
            request.PageSize,
            a => a.OrderByDescending(x=>x.CreatedDateTime), true);
    }
}
