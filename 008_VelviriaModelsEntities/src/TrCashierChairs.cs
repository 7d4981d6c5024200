/*
 * A numbered chair in a warehouse with a busy flag, the reserver's name, and its article lines.
 */
using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class TrCashierChairs : EntityDef
    {
        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }
        public int Num { get; set; }
        public bool IsBusy { get; set; }
        public string ReserverName { get; set; }

        public ICollection<TrCashierChairArticles> Articles { get; set; }
    }
}
