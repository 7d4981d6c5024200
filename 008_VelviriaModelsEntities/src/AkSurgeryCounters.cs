/*
 * Groups counter items under a staff member acting as counter, on a date and time, with a
 * CounterStatus and a PreSurgeryTaskTypes CounterType. ManagerId and ManagerResponseDate are
 * nullable, so both stay null until a manager is set.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkSurgeryCounters : EntityDef
    {
        public int CounterId { get; set; }
        public AkPersonels Counter { get; set; }

        public int? ManagerId { get; set; }
        public AkPersonels Manager { get; set; }

        public DateTime Date { get; set; }

        public TimeSpan Time { get; set; }

        public DateTime? ManagerResponseDate { get; set; }

        public AkReportStatuses CounterStatus { get; set; }

        public PreSurgeryTaskTypes CounterType { get; set; }

        public ICollection<AkSurgeryCounterItems> CounterItems { get; set; }
    }
}
