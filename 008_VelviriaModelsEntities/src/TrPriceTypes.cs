/*
 * A named price type referred to by product prices and discounts.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class TrPriceTypes : EntityDef
{
    public string Name { get; set; }
    public ICollection<TrProductPrices> ProductPrices { get; set; }
    public ICollection<TrDiscounts> Discounts { get; set; }
}
