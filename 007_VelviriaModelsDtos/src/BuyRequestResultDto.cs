/*
 * Exposes a buy-request result's quantity as Supported, and whether a buy factor exists for it.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class BuyRequestResultDto
    {
        public TrBuyRequestResults Result { get; set; }
        public decimal Supported => Result.Quantity;
        public bool IsFactorExists => Result.IsBuyFactorExist;
    }
}
