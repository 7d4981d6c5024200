/*
 * Gives a doctor a time window from FromTime to UntilTime on the days named by WorkingDays. The
 * class does not check that FromTime comes before UntilTime.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities
{
    public class AkDoctorSchedules : EntityDef
    {
        public int DoctorId { get; set; }
        public AkDoctors Doctor { get; set; }

        public WorkingDays WorkingDays { get; set; }

        public TimeSpan FromTime { get; set; }

        public TimeSpan UntilTime { get; set; }

    }
}
