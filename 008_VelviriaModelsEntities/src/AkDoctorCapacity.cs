/*
 * Stores a byte Capacity for one combination of doctor, service and DayOfWeek. Because it is a
 * byte, each value lies between 0 and 255.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class AkDoctorCapacity : EntityDef
    {
        public int DoctorId { get; set; }
        public AkDoctors Doctor { get; set; }

        public int ServiceId { get; set; }
        public AkServices Service { get; set; }

        public DayOfWeek DayOfWeek { get; set; }

        public byte Capacity { get; set; }

    }
}
