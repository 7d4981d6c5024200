/*
 * Reads offset records as balance items for a date range and an optional person. The generic base
 * gets the same context and mapper; this class keeps its own context reference for its direct
 * query.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Models.Find;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Mapster;
using MapsterMapper;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Projects.Argon.Data.Repository
{
    public class OffsetRepo : GenericRepository<ArgOffsets>, IOffsetRepo
    {
        private readonly DatabaseContext context;

        public OffsetRepo(DatabaseContext context, IMapper mapper) : base(context, mapper)
        {
            this.context = context;
        }

        public async Task<List<ArgBalanceItemDto>> GetBalanceItems(PersonFindRequest request)
        {
            // Dates compare by date part only, so Until covers its whole day: From the 1st to the
            // 3rd includes an offset at 23:59 on the 3rd. Without PersonId every offset in range
            // passes. Side and BalanceType are Bid and OffsetBuyer only where BuyerId equals
            // PersonId, otherwise Ask and OffsetSeller. Price is multiplied by 10, while SellRepo
            // returns its price as is.
            return await context.Set<ArgOffsets>().Where(a => (!request.PersonId.HasValue || a.BuyerId == request.PersonId || a.SellerId == request.PersonId) && (a.Date.Date >= request.From.Date && a.Date.Date <= request.Until.Date)).Select(a => new ArgBalanceItemDto()
            {
                Amount = a.Amount,
                Date = a.Date,
                Time = a.Date.TimeOfDay,
                Serial = a.Serial.ToString(),
                Side = a.BuyerId == request.PersonId ? PriceSides.Bid : PriceSides.Ask,
                BalanceType = a.BuyerId == request.PersonId ? ArgBalanceTypes.OffsetBuyer : ArgBalanceTypes.OffsetSeller,
                Price = a.Price * 10
            }).AsNoTracking().ToListAsync();
        }
    }
}
