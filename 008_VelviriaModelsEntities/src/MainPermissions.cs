/*
 * A named permission identified by a unit and an enum value. Roles receive it through
 * MainRolePermissions rows, listed here in RolePermissions.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class MainPermissions:EntityDef
    {
        public string Name { get; set; }
        public PermissionUnits PermissionUnit { get; set; }
        public PermissionEnums PermissionEnum { get; set; }
        public ICollection<MainRolePermissions> RolePermissions { get; set; }
    }
}
