/*
 * Join record placing one marketer in one marketer group, one row per membership.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class TrMarketerGroupItems : EntityDef
{
    public int MarketerId { get; set; }
    public TrMarketers Marketer { get; set; }
    public int MarketerGroupId { get; set; }
    public TrMarketerGroups MarketerGroup { get; set; }
}
