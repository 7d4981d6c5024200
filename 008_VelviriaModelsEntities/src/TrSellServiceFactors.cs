/*
 * Links one sell factor to one service factor; TrSellFactors and TrServices each hold a single
 * reference to such a row.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;
public class TrSellServiceFactors : EntityDef
{
    public int SellFactorId { get; set; }
    public TrSellFactors SellFactor { get; set; }
    public int ServiceFactorId { get; set; }
    public TrServiceFactors ServiceFactor { get; set; }
}
