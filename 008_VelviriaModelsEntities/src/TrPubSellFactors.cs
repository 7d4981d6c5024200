/*
 * Records the outcome of one send of a sell factor under a PubTradeSellTypes value: a success
 * flag, error, status and message texts, the PubDocNumber, and SendDate, which defaults to the
 * local time when the instance is created.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities;
public class TrPubSellFactors : EntityDef
{
    public int SellFactorId { get; set; }
    public TrSellFactors SellFactor { get; set; }
    public bool IsSuccess { get; set; }
    public string ErrorMessage { get; set; }
    public long PubDocNumber { get; set; }
    public string Status { get; set; }
    public PubTradeSellTypes SellType { get; set; }
    public string Message { get; set; }
    public DateTime SendDate { get; set; } = DateTime.Now;
}
