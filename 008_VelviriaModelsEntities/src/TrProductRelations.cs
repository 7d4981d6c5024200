/*
 * Maps one product to a ThirdPartyProductId under a ThirdParties value, optionally tied to one
 * warehouse through the nullable WarehouseId.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities;
public class TrProductRelations : EntityDef
{
    public int ProductId { get; set; }
    public TrProducts Product { get; set; }
    public ThirdParties ThirdParty { get; set; }
    public int ThirdPartyProductId { get; set; }
    public int? WarehouseId { get; set; }
    public TrWarehouses Warehouse { get; set; }
}
