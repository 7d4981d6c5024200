/*
 * Attaches one turn to a turn report with ManagerDesc and CounterDesc texts. It matches
 * AkSurgeryCounterItems, but for turns.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class AkTurnReportItems : EntityDef
    {
        public int TurnId { get; set; }
        public AkTurns Turn { get; set; }

        public string ManagerDesc { get; set; }
        public string CounterDesc { get; set; }

        public int ReportId { get; set; }
        public AkTurnReports Report { get; set; }
    }
}
