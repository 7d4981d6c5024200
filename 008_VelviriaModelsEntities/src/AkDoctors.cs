/*
 * Describes a doctor by UId and name, active by default. It also links the capacities, schedules,
 * services, turns and holidays that refer to the doctor.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class AkDoctors : EntityDef
    {

        public int UId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A new doctor starts active; IsActive must be set to false to switch the doctor off.
        /// </summary>
        public bool IsActive { get; set; } = true;

        public ICollection<AkDoctorCapacity> DoctorCapacities { get; set; }

        public ICollection<AkDoctorSchedules> DoctorSchedules { get; set; }

        public ICollection<AkDoctorServices> DoctorServices { get; set; }

        public ICollection<AkTurns> Turns { get; set; }

        public ICollection<AkHolidays> Holidays { get; set; }
    }
}
