using Velviria.Models.Base;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    /// <summary>
    /// A component line of a formula. An alternative component points at its main component.
    /// </summary>
    public class FacFormulaComponents : EntityDef
    {
        public int FormulaId { get; set; }
        public FacFormulas Formula { get; set; }
        public int ProductId { get; set; }
        public TrProducts Product { get; set; }
        public int? WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }
        [Column(TypeName = "DECIMAL(18,4)")]
        public decimal Quantity { get; set; }
        public bool IsMainComponent { get; set; }
        public int? MainComponentId { get; set; }
        public FacFormulaComponents MainComponent { get; set; }
        public ICollection<FacFormulaComponents> Alternatives { get; set; }
    }
}
