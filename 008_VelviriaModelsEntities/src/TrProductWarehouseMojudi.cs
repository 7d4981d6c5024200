/*
 * Holds MinMojudi and MaxMojudi values with two decimal places for one product in one warehouse;
 * the class itself does not enforce MinMojudi <= MaxMojudi.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;

public class TrProductWarehouseMojudi : EntityDef
{
    public int ProductId { get; set; }
    public TrProducts Product { get; set; }
    public int WarehouseId { get; set; }
    public TrWarehouses Warehouse { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal MinMojudi { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal MaxMojudi { get; set; }
}
