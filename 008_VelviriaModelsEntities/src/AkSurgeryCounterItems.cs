/*
 * Ties one pre-surgery task to a surgery counter, with separate ManagerDesc and CounterDesc texts.
 * Its layout mirrors AkTurnReportItems.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class AkSurgeryCounterItems : EntityDef
    {
        public int PreSurgeryTaskId { get; set; }
        public AkPreSurgeryTasks PreSurgeryTask { get; set; }

        public string ManagerDesc { get; set; }
        public string CounterDesc { get; set; }

        public int SurgeryCounterId { get; set; }
        public AkSurgeryCounters SurgeryCounter { get; set; }
    }
}
