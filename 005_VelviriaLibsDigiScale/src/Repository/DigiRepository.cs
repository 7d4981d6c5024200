/*
 * Loads a receipt's total record, with its detail rows, from the Entity Framework context.
 */
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.DigiScale.Data.Models;
using Velviria.Libs.DigiScale.Repository.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Libs.DigiScale.Repository;

public class DigiRepository : IDigiRepository
{
    private readonly MizanNetContext context;

    public DigiRepository(MizanNetContext context)
    {
        this.context = context;
    }

    public async Task<MizanNetTotal> GetDigiInvoice(int receiptNo)
    {
        // If several totals share the receipt number, the one with the highest TotalId wins.
        var invoice = await this.context
            .Set<MizanNetTotal>()
            .Include(a => a.MizanNetDetails)
            .OrderByDescending(x => x.TotalId)
            .FirstOrDefaultAsync(a => a.ReceiptNo == receiptNo);

        // Null when nothing matches; the ! only hides the nullable warning.
        return invoice!;
    }
}
