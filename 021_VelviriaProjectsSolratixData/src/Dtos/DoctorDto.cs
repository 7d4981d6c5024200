/*
 * Wraps a doctor entity and rebuilds two lists on every read: its schedules wrapped as
 * DoctorScheduleDto, and the services linked through DoctorServices; both collections must be
 * non-null, or Select throws.
 */
using Velviria.Models.Entities;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class DoctorDto
    {
        public AkDoctors Doctor { get; set; }

        public List<DoctorScheduleDto> Schedules => Doctor.DoctorSchedules
            .Select(a => new DoctorScheduleDto { Schedule = a })
            .ToList();

        public List<AkServices> Services => Doctor.DoctorServices
            .Select(a => a.Service)
            .ToList();

        public string DoctorName => Doctor.Name;
    }
}
