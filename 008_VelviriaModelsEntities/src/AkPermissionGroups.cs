/*
 * Names a group that holds one AkPermissions value and lists the AkPersonels rows that refer to
 * it.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkPermissionGroups : EntityDef
    {
        public string Name { get; set; }
        public AkPermissions Permissions { get; set; }
        public ICollection<AkPersonels> Personels { get; set; }
    }
}
