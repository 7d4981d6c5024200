/*
 * Records a checklist for one turn. Actions, drugs, risks and specials each pair a nullable enum
 * value with a free-text Custom field. Two nullable satisfaction values cover the patient and the
 * doctor, and a null enum means no value was chosen.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkPostupCheckList : EntityDef
    {
        public int TurnId { get; set; }
        public AkTurns Turn { get; set; }
        public AkPostupActions? Actions { get; set; }
        public string CustomAction { get; set; }

        public AkPostupCheckListTypes? CheckListType { get; set; }

        public AkPostUpDrugs? Drugs { get; set; }

        public string CustomDrug { get; set; }

        public AkPostUpRiskDescs? Risks { get; set; }
        public string CustomRisk { get; set; }

        public AkPostupSpecials? Specials { get; set; }

        public string CustomSpecial { get; set; }

        public AkPostupCheckListSatisfications? PatientSatisfication { get; set; }

        public AkPostupCheckListSatisfications? DoctorSatisfication { get; set; }

        /// <summary>
        /// HasBackgroundFile and HasRisk are plain bools, so they are false unless set.
        /// </summary>
        public bool HasBackgroundFile { get; set; }

        public bool HasRisk { get; set; }
    }
}
