using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Models.Dto;

namespace Velviria.Modules.Trade.Data.Service.Contracts;

public interface IWarehouseService
{
    Task<IEnumerable<TrWarehouseAccess>> GetAccessedUsers(int warehouseId);
    Task FreeChair(TrCashierChairs chair);
    ListResponse<TrFPMojudi> GetFPMojudi(int? warehouseId);
    Response<int> GetLatestWarehouseUId();
    Task<IEnumerable<TrProductWarehouseMojudi>> getProductWarehouseMojudis(int id);
    Task<IEnumerable<TrCashierChairs>> GetWarehouseChairs(int id);
    Task<IEnumerable<TrWarehouseFPStatuses>> GetWarehouseFPStatuses();
    Task<ListResponse<TrWarehouses>> GetWarehouses();
    Response<TrWarehouses> InsertWarehouse(TrWarehouses warehouse);
    Task<TrWarehouseFPStatuses> InsertWarehouseFPStatus(TrWarehouseFPStatuses fpStatus);
    Task UpdateChair(TrCashierChairs chair);
    Response<TrWarehouses> UpdateWarehouse(TrWarehouses preWarehouse);
    Task UpdateWarehouseFPMojudi(IEnumerable<TrFPMojudi> newItems, IEnumerable<TrFPMojudi> updatedItems, IEnumerable<TrFPMojudi> removedItems);
    Task RemoveChair(TrCashierChairs chair);
    Task<IEnumerable<TrAnbargardani>> GetAnbargardani(int warehouseId, DateTime date);
    Task InsertAnbargardani(List<TrAnbargardani> result);
    Task UpdateChairArticleChairs(int source, int dest);
    Task<IEnumerable<AnbargardaniDto>> GetAnbargardanis();
    Task<List<WarehouseItemDto>> GetWarehouseDtos();
    void RemoveAnbargardanis(List<int> anbargardaniIds);
}
