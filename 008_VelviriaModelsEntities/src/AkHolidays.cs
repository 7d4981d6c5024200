/*
 * Records a holiday with a HolidayType and description, running from FromDate to UntilDate.
 * ClinicId and DoctorId are both nullable, so a row can belong to a clinic, a doctor, both or
 * neither.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkHolidays : EntityDef
    {
        public HolidayTypes HolidayType { get; set; }

        public int? ClinicId { get; set; }
        public AkClinics Clinic { get; set; }

        public int? DoctorId { get; set; }
        public AkDoctors Doctor { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime UntilDate { get; set; }

        public string Desc { get; set; }
    }
}
