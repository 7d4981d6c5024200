/*
 * Records an Amount of a product from a warehouse, stored as DECIMAL(18,2), for a service within
 * one turn. It has the same fields as AkServiceComponents plus a required TurnId.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AkSkinTurnConsumes : EntityDef
    {
        public int TurnId { get; set; }
        public AkTurns Turn { get; set; }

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
