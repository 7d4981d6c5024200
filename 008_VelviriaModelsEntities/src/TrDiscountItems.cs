/*
 * One line of a TrDiscounts discount, tied optionally to a FloatGroups person group and a
 * FloatItems person, and holding a float percentage, an integer quantity and a float complimentary
 * ratio.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class TrDiscountItems : EntityDef
{
    public int DiscountId { get; set; }
    public TrDiscounts Discount { get; set; }
    /// <summary>
    /// Both person links are nullable ints, so a line may name a group, a single person, both or
    /// neither.
    /// </summary>
    public int? FloatPersonGroupId { get; set; }
    public FloatGroups FloatPersonGroup { get; set; }
    public int? FloatPersonId { get; set; }
    public FloatItems FloatPerson { get; set; }
    public float PercentDiscount { get; set; }
    public int Quantity { get; set; }
    public float ComplimentaryRatio { get; set; }
}
