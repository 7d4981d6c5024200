using Velviria.Models.Entities;

namespace Velviria.Modules.Salary.Data.Models.Dtos;

public class RoleDto
{
    public SalRoles Role { get; set; }
}
