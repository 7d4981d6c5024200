/*
 * Join row that ties one float group to one account, each through a required key.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class FloatGroupAccounts : EntityDef
    {
        public int FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
        public int AccountId { get; set; }
        public AccAccounts Account { get; set; }
    }
}
