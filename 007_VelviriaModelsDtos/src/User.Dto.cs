using System.Collections.Generic;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Dtos
{
    /// <summary>
    /// The user dto
    /// </summary>
    public record UserDto(int Id,
        string Name,
        bool IsCashier,
        bool IsSuperAdmin,
        MainUsers User,
        List<PermissionEnums> Permissions);
}
