using Velviria.Models.Base;

namespace Velviria.Models.Entities;

/// <summary>
/// The marketer and group credited for a sell invoice.
/// </summary>
public class TrSellFactorMarketers : EntityDef
{
    public int SellFactorId { get; set; }
    public TrSellFactors SellFactor { get; set; }
    public int MarketerId { get; set; }
    public TrMarketers Marketer { get; set; }
    public int MarketerGroupId { get; set; }
    public TrMarketerGroups MarketerGroup { get; set; }
}
