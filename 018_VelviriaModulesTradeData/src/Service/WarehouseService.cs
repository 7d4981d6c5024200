/*
 * Fronts the trade repository for warehouses, cashier chairs, warehouse access, TrFPMojudi rows,
 * FP statuses and Anbargardani records. Most methods await one repository call and return its
 * result. Some wrap the result in a Response or ListResponse instead. Warehouse insert and update
 * first check the name and return a Warning failure without calling the repository.
 * UpdateWarehouseFPMojudi sets the current SaleMali id on new rows before splitting the work into
 * up to three repository calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Data;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Base;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Modules.Trade.Data.Models.Dto;

namespace Velviria.Modules.Trade.Data.Service
{
    public class WarehouseService : IWarehouseService
    {
        /// <summary>
        /// Set once in the constructor. Every method in the class delegates to it.
        /// </summary>
        private readonly ITradeRepository tradeRepository;


        public async Task<IEnumerable<TrWarehouseAccess>> GetAccessedUsers(int warehouseId)
        {
            return await tradeRepository.GetAccessedUsers(warehouseId);
        }
        public WarehouseService(ITradeRepository tradeRepository)
        {
            this.tradeRepository = tradeRepository;
        }

        public async Task FreeChair(TrCashierChairs chair)
        {
            await tradeRepository.FreeChair(chair);
        }

        /// <summary>
        /// A null warehouseId calls the parameterless GetFPMojudi overload; any other value passes
        /// its id on. Either way the rows become a queryable inside a successful ListResponse.
        /// </summary>
        public ListResponse<TrFPMojudi> GetFPMojudi(int? warehouseId)
        {
            if (warehouseId == null)
                return ListResponse<TrFPMojudi>.Success(tradeRepository.GetFPMojudi().AsQueryable());


            return ListResponse<TrFPMojudi>.Success(tradeRepository.GetFPMojudi(warehouseId.Value).AsQueryable());
        }

        /// <summary>
        /// The repository value always comes back as a success; this method adds no failure case.
        /// </summary>
        public Response<int> GetLatestWarehouseUId()
        {
            return Response<int>.Success(tradeRepository.GetLatestWarehouseUId());

        }

        public async Task<IEnumerable<TrProductWarehouseMojudi>> getProductWarehouseMojudis(int id)
        {
            return await tradeRepository.GetProductWarehouseMojudis(id);
        }

        public async Task<IEnumerable<TrCashierChairs>> GetWarehouseChairs(int id)
        {
            return await tradeRepository.GetWarehouseChairs(id);
        }

        public async Task<IEnumerable<TrWarehouseFPStatuses>> GetWarehouseFPStatuses()
        {
            return await tradeRepository.GetWarehouseFPStatuses();
        }

        public async Task<ListResponse<TrWarehouses>> GetWarehouses()
        {
            return ListResponse<TrWarehouses>.Success((await tradeRepository.GetWarehouses()).AsQueryable());

        }

        /// <summary>
        /// A null or empty Name gives a Warning failure with a fixed message and no insert.
        /// Otherwise the warehouse the repository returns becomes the success value.
        /// </summary>
        public Response<TrWarehouses> InsertWarehouse(TrWarehouses warehouse)
        {
            if (string.IsNullOrEmpty(warehouse.Name))
                return Response<TrWarehouses>.Failure(ResponseStatus.Warning, "انبار نمی تواند بدون نام باشد");

            return Response<TrWarehouses>.Success(tradeRepository.InsertWarehouse(warehouse));


        }

        public async Task<TrWarehouseFPStatuses> InsertWarehouseFPStatus(TrWarehouseFPStatuses fpStatus)
        {
            return await tradeRepository.InsertWarehouseFPStatus(fpStatus);
        }

        public async Task UpdateChair(TrCashierChairs chair)
        {
            await tradeRepository.UpdateChair(chair);
        }

        /// <summary>
        /// This is the same name check as InsertWarehouse, so an update cannot store a warehouse
        /// without a name.
        /// </summary>
        public Response<TrWarehouses> UpdateWarehouse(TrWarehouses preWarehouse)
        {
            if (string.IsNullOrEmpty(preWarehouse.Name))
                return Response<TrWarehouses>.Failure(ResponseStatus.Warning, "انبار نمی تواند بدون نام باشد");

            return Response<TrWarehouses>.Success(tradeRepository.UpdateWarehouse(preWarehouse));

        }

        /// <summary>
        /// Each list maps to one repository call, made only when that list has elements, in the
        /// order insert, update, remove. Empty lists cause no call at all.
        /// </summary>
        public async Task UpdateWarehouseFPMojudi(IEnumerable<TrFPMojudi> newItems, IEnumerable<TrFPMojudi> updatedItems, IEnumerable<TrFPMojudi> removedItems)
        {
            // The ids set here reach InsertFPMojudis only if enumerating newItems again yields the
            // same objects, as a list or array does.
            newItems.ToList().ForEach(a => a.SaleMaliId = ConstValues.SaleMali.Id);

            if (newItems.Count() > 0)
            {
                await tradeRepository.InsertFPMojudis(newItems);
            }

            if (updatedItems.Count() > 0)
            {
                await tradeRepository.UpdateFPMojudis(updatedItems);
            }

            if (removedItems.Count() > 0)
            {
                await tradeRepository.RemoveFPMojudis(removedItems);
            }
        }

        /// <summary>
        /// FreeChair passes the chair to the repository unchanged. RemoveChair instead clears
        /// IsBusy and ReserverName first and saves the result through UpdateChair.
        /// </summary>
        public async Task RemoveChair(TrCashierChairs chair)
        {
            chair.IsBusy = false;
            chair.ReserverName = null;
            await tradeRepository.UpdateChair(chair);
        }

        public async Task<IEnumerable<TrAnbargardani>> GetAnbargardani(int warehouseId, DateTime date)
        {
            return await tradeRepository.GetAnbargardani(warehouseId, date);
        }

        public async Task InsertAnbargardani(List<TrAnbargardani> result)
        {
         await tradeRepository.InsertAnbargardani(result);
        }

        public async Task UpdateChairArticleChairs(int source, int dest)
        {
            await tradeRepository.UpdateChairArticleChairs(source, dest);
        }

        public async Task<IEnumerable<AnbargardaniDto>> GetAnbargardanis()
        {
            return await tradeRepository.GetAnbargardanis();

        }

        /// <summary>
        /// Each warehouse becomes a WarehouseItemDto with only Warehouse set, in the repository's
        /// order.
        /// </summary>
        public async Task<List<WarehouseItemDto>> GetWarehouseDtos()
        {
            return (await tradeRepository.GetWarehouses()).Select(a => new WarehouseItemDto() { Warehouse = a }).ToList();
        }

        /// <summary>
        /// Runs synchronously and returns nothing, so callers get no count or status back.
        /// </summary>
        public void RemoveAnbargardanis(List<int> anbargardaniIds)
        {
            tradeRepository.RemoveAnbargardanis( anbargardaniIds);

        }
    }
}
