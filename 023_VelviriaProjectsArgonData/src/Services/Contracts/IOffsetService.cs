using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.General;

namespace Velviria.Projects.Argon.Data.Services.Contracts;

public interface IOffsetService
{
    Task<PaginatedList<ArgOffsetDto>> GetOffsets(ListFindRequest request);
}
