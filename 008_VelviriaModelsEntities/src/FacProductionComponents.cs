using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    /// <summary>
    /// A component consumed by a production run, taken from a warehouse and held in an
    /// in-process warehouse.
    /// </summary>
    public class FacProductionComponents : EntityDef
    {
        public int ProductionId { get; set; }
        public FacProductions Production { get; set; }
        public int ProductId { get; set; }
        public TrProducts Product { get; set; }
        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }
        /// <summary>
        /// The name keeps the column's spelling.
        /// </summary>
        public int? InPorcessWarehouseId { get; set; }
        public TrWarehouses InProcessWarehouse { get; set; }
        [Column(TypeName = "DECIMAL(18,4)")]
        public decimal Quantity { get; set; }
        [Column(TypeName = "DECIMAL(18,4)")]
        public decimal DeviationQuantity { get; set; }
    }
}
