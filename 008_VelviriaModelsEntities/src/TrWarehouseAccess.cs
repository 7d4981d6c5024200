/*
 * Link entity pairing one warehouse with one user; both ids are required ints, so neither side may
 * be empty.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrWarehouseAccess : EntityDef
    {
        #region foreign keys
        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }
        #endregion foreign keys
    }
}
