using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.General;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;

namespace Velviria.Projects.Argon.Data.Services;

public class OffsetService : IOffsetService
{
    private readonly IOffsetRepo offsetRepo;

    public OffsetService(IOffsetRepo offsetRepo)
    {
        this.offsetRepo = offsetRepo;
    }

    /// <summary>
    /// One page of offsets, the latest trade first.
    /// </summary>
    public async Task<PaginatedList<ArgOffsetDto>> GetOffsets(ListFindRequest request) =>
        await offsetRepo.GetPaginatedAsync<ArgOffsetDto>(request.PageIndex, request.PageSize, a => a.OrderByDescending(x => x.Date), true);
}
