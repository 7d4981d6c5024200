/*
 * Wraps a doctor schedule and renders its WorkingDays flags as descriptions joined by " - ".
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class DoctorScheduleDto
    {
        public AkDoctorSchedules Schedule { get; set; }

        public string WorkingDays => GetWorkingDays(Schedule.WorkingDays);

        private string GetWorkingDays(WorkingDays workingDays)
        {
            // Enum.GetValues lists members in ascending value order; a member counts when all of
            // its bits are set, so any member whose value is zero always matches.
            var days = Enum.GetValues(typeof(WorkingDays))
                .Cast<WorkingDays>()
                .Where(e => workingDays.HasFlag(e))
                .Select(e => e.GetDescription())
                .ToList();
            return string.Join(" - ", days);
        }
    }
}
