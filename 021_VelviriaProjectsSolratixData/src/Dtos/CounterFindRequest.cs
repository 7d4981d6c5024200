/*
 * Carries optional filters for finding report counters: a time window, status, manager, personnel,
 * a FromManagers flag, and Take/Skip counts; every member is nullable, so any of them can be left
 * unset.
 */
using Velviria.Models.Enums.Solratix;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class CounterFindRequest
    {
        public DateTime? FromTime { get; set; }

        public DateTime? UntilTime { get; set; }
        public AkReportStatuses? Status { get; set; }

        public int? ManagerId { get; set; }

        public int? Take { get; set; }

        public int? Skip { get; set; }

        public int? PersonelId { get; set; }

        public bool? FromManagers { get; set; }
    }
}
