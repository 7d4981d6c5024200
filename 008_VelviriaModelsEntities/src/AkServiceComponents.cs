/*
 * Ties a service to an Amount of one product in one warehouse, stored as DECIMAL(18,2). The
 * service, warehouse and product keys are all required.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AkServiceComponents : EntityDef
    {
        public int ServiceId { get; set; }
        public AkServices Service { get; set; }

        public int WarehouseId { get; set; }

        public TrWarehouses Warehouse { get; set; }
        public int ProductId { get; set; }

        public TrProducts Product { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Amount { get; set; }

    }
}
