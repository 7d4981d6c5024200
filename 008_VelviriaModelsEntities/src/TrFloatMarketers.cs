/*
 * Join record linking one FloatItems entry to a marketer and a marketer group, with all three ids
 * required.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class TrFloatMarketers : EntityDef
{
    public int FloatItemId { get; set; }
    public FloatItems FloatItem { get; set; }
    public int MarketerId { get; set; }
    public TrMarketers Marketer { get; set; }
    public int MarketerGroupId { get; set; }
    public TrMarketerGroups MarketerGroup { get; set; }
}
