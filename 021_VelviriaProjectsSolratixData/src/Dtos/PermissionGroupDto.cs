/*
 * Wraps a permission group and lists the AkPermissions flags it holds as PermissionModel rows,
 * each with a description and marked as selected.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PermissionGroupDto
    {
        public AkPermissionGroups PermissionGroup { get; set; }

        /// <summary>
        /// Keeps each member whose bits are all set in the group's flags, in ascending value order;
        /// unset permissions are left out, so IsSelected is always true here.
        /// </summary>
        public List<PermissionModel> Permissions => Enum.GetValues(typeof(AkPermissions))
            .Cast<AkPermissions>()
            .Where(e => PermissionGroup.Permissions.HasFlag(e))
            .ToList()
            .Select(a => new PermissionModel
            {
                Name = a.GetDescription(),
                IsSelected = true,
                Value = a
            })
            .ToList();
    }

    public class PermissionModel
    {
        public string Name { get; set; }

        public bool IsSelected { get; set; }

        public AkPermissions Value { get; set; }
    }
}
