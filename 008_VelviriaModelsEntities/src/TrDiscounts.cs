/*
 * A named discount of one DiscountTypes kind, optionally bound to one price type through the
 * nullable PriceTypeId, that owns its TrDiscountItems lines.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities;

public class TrDiscounts : EntityDef
{
    public DiscountTypes DiscountType { get; set; }
    public string Name { get; set; }
    public int? PriceTypeId { get; set; }
    public TrPriceTypes PriceType { get; set; }
    public ICollection<TrDiscountItems> DiscountItems { get; set; }
}
