/*
 * Join row that ties one float group to one role, listed on the group under FloatGroupRoles.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class FloatGroupRoles : EntityDef
    {
        public int FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
        public int RoleId { get; set; }
        public MainRoles Role { get; set; }
    }
}
