/*
 * Groups turn report items under a staff member acting as counter, on a date and time, with a
 * ReportStatus. ManagerId and ManagerResponseDate are nullable, so they stay null until set.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkTurnReports : EntityDef
    {
        public int CounterId { get; set; }
        public AkPersonels Counter { get; set; }


        public int? ManagerId { get; set; }
        public AkPersonels Manager { get; set; }

        public DateTime Date { get; set; }

        public TimeSpan Time { get; set; }

        public DateTime? ManagerResponseDate { get; set; }

        public AkReportStatuses ReportStatus { get; set; }

        public ICollection<AkTurnReportItems> ReportItems { get; set; }
    }
}
