using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.General;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;

namespace Velviria.Projects.Argon.Data.Services;

public class CommissionService : ICommissionService
{
    private readonly ICommissionRepo commissionRepo;

    public CommissionService(ICommissionRepo commissionRepo)
    {
        this.commissionRepo = commissionRepo;
    }

    public async Task<PaginatedList<ArgCommissionDto>> GetCommissions(ListFindRequest request) =>
        await commissionRepo.GetCommissions(request);
}
