/*
 * Central record of a surgery. It belongs to a turn, clinic, staff member, patient and doctor, and
 * holds a date, an optional time, status, description and two completion flags. It owns lists of
 * services, receives, pre-surgery tasks and post-up turns. Its single SurgeryCheckList and
 * SurgeryReport records each refer back to it by SurgeryId.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkSurgery : EntityDef
    {
        public int TurnId { get; set; }
        public AkTurns Turn { get; set; }

        public int ClinicId { get; set; }
        public AkClinics Clinic { get; set; }

        public DateTime Date { get; set; }

        public TimeSpan? Time { get; set; }

        public int PersonelId { get; set; }
        public AkPersonels Personel { get; set; }

        public SurgeryStatuses Status { get; set; }

        public int PatientId { get; set; }
        public AkPatients Patient { get; set; }

        public string Desc { get; set; }
        public int DoctorId { get; set; }

        public AkDoctors Doctor { get; set; }
        /// <summary>
        /// These flags are stored values. Nothing here works them out from SurgeryReceives or
        /// SurgeryCheckList, so code that changes those must update the flags too.
        /// </summary>
        public bool IsCompletePayment { get; set; }
        public bool IsCompleteCheckList { get; set; }

        public ICollection<AkSurgeryServices> SurgeryServices { get; set; }

        public ICollection<AkSurgeryReceives> SurgeryReceives { get; set; }

        public AkSurgeryCheckList SurgeryCheckList { get; set; }

        public AkSurgeryReport SurgeryReport { get; set; }

        public ICollection<AkPreSurgeryTasks> PreSurgeryTasks { get; set; }

        public ICollection<AkTurns> PostUps { get; set; }
    }
}
