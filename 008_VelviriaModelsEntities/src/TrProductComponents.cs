/*
 * Links a product to a second TrProducts row as its component, naming the warehouse and a quantity
 * stored with six decimal places, e.g. 0.000125 per unit.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;

public class TrProductComponents : EntityDef
{
    public int ProductId { get; set; }
    public TrProducts Product { get; set; }
    public string Name { get; set; }
    public int WarehouseId { get; set; }
    public TrWarehouses Warehouse { get; set; }
    public int ComponentId { get; set; }
    public TrProducts Component { get; set; }
    [Column(TypeName = "DECIMAL(18,6)")]
    public decimal Quantity { get; set; }
}
