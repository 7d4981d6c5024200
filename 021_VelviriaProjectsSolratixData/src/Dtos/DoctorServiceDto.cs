/*
 * Pairs a doctor-service link entity with its Row number in a list.
 */
using Velviria.Models.Entities;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class DoctorServiceDto
    {
        public AkDoctorServices DoctorService { get; set; }

        public int Row { get; set; }
    }
}
