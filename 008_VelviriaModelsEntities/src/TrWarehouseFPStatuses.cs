/*
 * Entity tying a warehouse and a MainSaleMali row to a required buy factor, stamped with
 * CreatedAt.
 */
using Velviria.Models.Base;
using System;

namespace Velviria.Models.Entities
{
    public class TrWarehouseFPStatuses : EntityDef
    {
        #region foreign keys
        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }
        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }
        public int BuyFactorId { get; set; }
        public TrBuyFactors FPBuyFactor { get; set; }
        #endregion foreign keys

        /// <summary>
        /// Set from the local clock when the object is constructed.
        /// </summary>
        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }
}
