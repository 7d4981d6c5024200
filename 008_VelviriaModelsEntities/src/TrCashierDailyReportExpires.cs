/*
 * One product and a whole-number quantity listed under a cashier daily report's expires
 * collection.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrCashierDailyReportExpires : EntityDef
    {
        public int DailyReportId { get; set; }
        public TrCashierDailyReports DailyReport { get; set; }
        public int ProductId { get; set; }
        public TrProducts Product { get; set; }
        public int Quantity { get; set; }
    }
}
