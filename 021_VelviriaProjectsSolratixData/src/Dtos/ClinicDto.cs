/*
 * Wraps a clinic entity with a Row number, its Name, and a readable list of the days set in its
 * WorkingDays flags.
 */
using System.Text;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class ClinicDto
    {
        public AkClinics Clinic { get; set; }

        public int Row { get; set; }

        public string WorkingDays => GetWorkingDays(Clinic.WorkingDays);

        public string Name => Clinic.Name;

        /// <summary>
        /// Appends each matching item's Name plus " - ", then trims the last three characters; days
        /// A and B give "A - B - " and then "A - B", and no match leaves an empty string.
        /// </summary>
        private string GetWorkingDays(WorkingDays workingDays)
        {
            var workingDaysStringBuilder = new StringBuilder();
            foreach (var day in EnumModel<WorkingDays>.Items)
            {
                if (workingDays.HasFlag(day.Value))
                {
                    workingDaysStringBuilder.Append(day.Name);
                    workingDaysStringBuilder.Append(" - ");
                }
            }
            var days = workingDaysStringBuilder.ToString();
            if (days.Length > 2)
            {
                days = days.Remove(days.Length - 3);
            }
            return days;
        }
    }
}
