/*
 * Holds a decimal Quantity and Price for one product in one warehouse, tied to one MainSaleMali
 * record; all three links are required integer ids.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;

public class TrFPMojudi : EntityDef
{
    public int WarehouseId { get; set; }
    public TrWarehouses Warehouse { get; set; }
    public int ProductId { get; set; }
    public TrProducts Product { get; set; }
    /// <summary>
    /// Both amounts use DECIMAL(18,2) columns, so a value such as 12.345 does not fit the two
    /// decimal places.
    /// </summary>
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Quantity { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Price { get; set; }
    public int SaleMaliId { get; set; }
    public MainSaleMali SaleMali { get; set; }
}
