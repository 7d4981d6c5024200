/*
 * A named broken-item count, kept as a whole number, attached to one cashier daily report.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrCashierDailyReportBrokens : EntityDef
    {
        public int DailyReportId { get; set; }
        public TrCashierDailyReports DailyReport { get; set; }
        public string Name { get; set; }
        public int Quantity { get; set; }
    }
}
