/*
 * Join row that relates one doctor to one service; both keys are required.
 */
namespace Velviria.Models.Entities
{
    public class AkDoctorServices : Base.EntityDef
    {
        public int DoctorId { get; set; }
        public AkDoctors Doctor { get; set; }

        public int ServiceId { get; set; }
        public AkServices Service { get; set; }
    }
}
