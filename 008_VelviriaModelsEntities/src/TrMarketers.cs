/*
 * A marketer with UId, name, phone and address; its collections hold the group memberships, sell
 * factor marketer rows and FloatItems links that refer to it.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class TrMarketers : EntityDef
{
    public int UId { get; set; }
    public string Name { get; set; }
    public string Phone { get; set; }
    public string Address { get; set; }
    public ICollection<TrMarketerGroupItems> MarketerGroupItems { get; set; }
    public ICollection<TrSellFactorMarketers> SellFactorMarketers { get; set; }
    public ICollection<TrFloatMarketers> FloatMarketers { get; set; }
}
