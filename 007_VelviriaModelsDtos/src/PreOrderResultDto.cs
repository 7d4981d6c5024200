/*
 * Exposes a pre-order result's Quantity as Supported and its IsSellFactorExist flag as
 * IsFactorExists.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class PreOrderResultDto
    {
        public TrPreOrderResults Result { get; set; }
        public decimal Supported => Result.Quantity;
        public bool IsFactorExists => Result.IsSellFactorExist;
    }
}
