/*
 * Join row that grants one permission to one role, both through required keys.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class MainRolePermissions:EntityDef
    {
        public int RoleId { get; set; }
        public MainRoles Role { get; set; }
        public int PermissionId { get; set; }
        public MainPermissions Permission { get; set; }
    }
}
