/*
 * A named marketer group with its own UId, reached from its member rows, its linked person groups
 * and the sell factor marketer rows that name it.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class TrMarketerGroups : EntityDef
{
    public int UId { get; set; }
    public string Name { get; set; }
    public ICollection<TrMarketerGroupPersonGroups> MarketerGroupPersonGroups { get; set; }
    public ICollection<TrMarketerGroupItems> MarketerGroupItems { get; set; }
    public ICollection<TrSellFactorMarketers> SellFactorMarketers { get; set; }
}
