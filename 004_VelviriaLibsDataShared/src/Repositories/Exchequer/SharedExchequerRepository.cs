/*
 * Saves exchequer data through the shared EF Core context and works out the next receive number.
 * Each write method commits at once, and the next UId is one above the highest one stored under
 * ConstValues.SaleMali.Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Data.Shared.Repositories.Exchequer.Contracts;
using Velviria.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Libs.Data.Shared.Repositories.Exchequer;
public class SharedExchequerRepository : ISharedExchequerRepository
{
    private readonly DatabaseContext context;

    public SharedExchequerRepository(DatabaseContext context)
    {
        this.context = context;
    }

    public async Task AddChequeStatuses(List<ExChequeStatuses> chequeStatuses)
    {
        await context.AddRangeAsync(chequeStatuses);
        // SaveChangesAsync commits every pending change tracked by this context, not only these
        // statuses.
        await context.SaveChangesAsync();
    }

    public async Task<ExReceives> InsertReceive(ExReceives receive)
    {
        await context.ExReceives.AddAsync(receive);
        await context.SaveChangesAsync();
        // The same tracked instance is returned, carrying any store-generated values EF wrote back
        // on save.
        return receive;
    }

    public async Task<int> GetLatestExchequerUId()
    {
        var receive = await context.ExReceives
        .Where(a => a.SaleMaliId == ConstValues.SaleMali.Id)
        .OrderByDescending(a => a.UId)
        .FirstOrDefaultAsync();

        // If the highest UId is 41, the result is 42; with no receive under that id, numbering
        // starts at 1.
        return receive != null ? receive.UId + 1 : 1;
    }
}
