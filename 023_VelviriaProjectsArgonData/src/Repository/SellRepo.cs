/*
 * Reads sell-factor articles as balance items, one per article line, for a date range and an
 * optional customer.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Models.Find;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Mapster;
using MapsterMapper;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Projects.Argon.Data.Repository
{
    public class SellRepo : GenericRepository<TrSellFactors>, ISellRepo
    {
        private readonly DatabaseContext context;

        public SellRepo(DatabaseContext context, IMapper mapper) : base(context, mapper)
        {
            this.context = context;
        }

        public async Task<List<ArgBalanceItemDto>> GetBalanceItems(PersonFindRequest request)
        {
            // Filtering uses the parent factor's date part, inclusive at both ends, and its
            // CustomerId only when PersonId is set. Every item is a Bid of type Buy, with Amount
            // from the article Quantity and the article Price unscaled; Date, Time and Serial come
            // from the factor, so lines of one factor share them.
            return await context.Set<TrSellFactorArticles>().Where(a => a.SellFactor.Date.Date >= request.From.Date && a.SellFactor.Date.Date <= request.Until.Date && (!request.PersonId.HasValue || a.SellFactor.CustomerId == request.PersonId)).Select(a => new ArgBalanceItemDto
            {
                Amount = a.Quantity,
                Date = a.SellFactor.Date,
                Serial = a.SellFactor.Serial,
                Side = PriceSides.Bid,
                Time = a.SellFactor.Time,
                BalanceType = ArgBalanceTypes.Buy,
                Price = a.Price
            }).AsNoTracking().ToListAsync();
        }
    }
}
