using Velviria.Libs.Data.Shared.Repositories.Salary.Contracts;
using Velviria.Libs.Data.Shared.Services.Salary.Contracts;
using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Services.Salary;

public class SharedSalaryService : ISharedSalaryService
{
    private readonly ISharedSalaryRepo repo;

    public SharedSalaryService(ISharedSalaryRepo repo)
    {
        this.repo = repo;
    }

    public async Task<IEnumerable<SalRoles>> GetRoles() => await repo.GetRoles();

    public async Task<SalRoles> InsertRole(SalRoles role) => await repo.InsertRole(role);
}
