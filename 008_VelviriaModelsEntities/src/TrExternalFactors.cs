/*
 * Pairs one TrSellFactors record with a plain integer ExternalId.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class TrExternalFactors : EntityDef
{
    public int SellFactorId { get; set; }
    public TrSellFactors SellFactor { get; set; }
    public int ExternalId { get; set; }
}
