/*
 * Holds the report for one surgery, tied to a manager user. It has a HasRisk flag, and risks,
 * specials and results that each pair a nullable enum with custom text. LatestStatus is nullable
 * and reuses the satisfaction enum from the post-up checklist.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkSurgeryReport : EntityDef
    {
        public int SurgeryId { get; set; }
        
        public AkSurgery Surgery { get; set; }

        public int ManagerId { get; set; }
        public MainUsers Manager { get; set; }

        public bool HasRisk { get; set; }
        public AkPostUpRiskDescs? Risks { get; set; }
        public string CustomRisk { get; set; }

        public AkPostupSpecials? Specials { get; set; }

        public string CustomSpecial { get; set; }

        public AkSurgeryResults? Results { get; set; }

        public string CustomResult { get; set; }

        public AkPostupCheckListSatisfications? LatestStatus { get; set; }
    }
}
