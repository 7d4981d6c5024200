/*
 * Attaches a UId number to one float item, which reaches this row through its CostCenter
 * reference.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class FloatCostCenters : EntityDef
    {
        public int FloatItemId { get; set; }
        public FloatItems FloatItem { get; set; }
        public int UId { get; set; }
    }
}
