using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Services.Salary.Contracts;

public interface ISharedSalaryService
{
    Task<IEnumerable<SalRoles>> GetRoles();
    Task<SalRoles> InsertRole(SalRoles role);
}
