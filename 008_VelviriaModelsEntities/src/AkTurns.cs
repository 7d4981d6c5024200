using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AkTurns : EntityDef
    {
        public DateTime Date { get; set; }
        public TimeSpan? Time { get; set; }
        public string Subject { get; set; }
        public Guid? ThreadId { get; set; }

        public AkTurnTypes TurnType { get; set; }
        public AkTurnStatuses TurnStatus { get; set; }
        public AkTurnModes TurnMode { get; set; }

        public int PatientId { get; set; }
        public AkPatients Patient { get; set; }
        public int DoctorId { get; set; }
        public AkDoctors Doctor { get; set; }
        public int? ClinicId { get; set; }
        public AkClinics Clinic { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }

        public TimeSpan? CallTime { get; set; }

        public int? CounterId { get; set; }
        public AkPersonels Counter { get; set; }
        public DateTime? CounterDate { get; set; }
        public TimeSpan? CounterTime { get; set; }

        /// <summary>
        /// For a post-up turn, the surgery it follows.
        /// </summary>
        public int? RefSurgeryId { get; set; }
        public AkSurgery RefSurgery { get; set; }
        [InverseProperty(nameof(AkSurgery.Turn))]
        public AkSurgery Surgery { get; set; }

        public ICollection<AkTurnServices> Services { get; set; }
        public ICollection<AkTurnDescs> Descs { get; set; }
        public ICollection<AkTurnReceives> Receives { get; set; }
        public ICollection<AkSkinTurnConsumes> Consumes { get; set; }
        public AkPostupCheckList PostupCheckList { get; set; }
    }
}
