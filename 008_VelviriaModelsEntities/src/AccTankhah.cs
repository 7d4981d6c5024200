/*
 * Links an account to a Desc and a UId. It can also point to a cost-center float item and float
 * group; both of these keys are nullable, so either one, both or neither may be set.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class AccTankhah : EntityDef
    {
        public int AccountId { get; set; }
        public AccAccounts Account { get; set; }
        public string Desc { get; set; }
        public int UId { get; set; }

        public int? CostCenterItemId { get; set; }
        public FloatItems CostCenterItem { get; set; }

        public int? CostCenterGroupId { get; set; }
        public FloatGroups CostCenterGroup { get; set; }
    }
}
