/*
 * Carries a pre-surgery task search: an optional date, a task type and a counter id; the last two
 * always hold a value, zero by default.
 */
using Velviria.Models.Enums.Solratix;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PreSurgeryFindRequest
    {
        public DateTime? Date { get; set; }

        public PreSurgeryTaskTypes TaskType { get; set; }

        public int CounterId { get; set; }
    }
}
