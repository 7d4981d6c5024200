/*
 * Declares one repository contract for the trade module. It covers buy and sell factors, requests,
 * pre-orders, warehouses and transfers, products and categories, marketers, cashier reports and
 * tax factors. Members returning IQueryable hand back composable queries, while the Task-returning
 * ones hand back finished results. Most entity kinds pair a GetLatest…UId read with an Insert
 * call, so a caller can read the current highest identifier before inserting. Three argument-less
 * transaction members sit apart from the writes, which leaves any grouping of several writes into
 * one unit to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Models.Dto;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;
using BackOfSellDto = Velviria.Modules.Trade.Data.Models.Dto.BackOfSellDto;
using AnbargardaniDto = Velviria.Modules.Trade.Data.Models.Dto.AnbargardaniDto;

namespace Velviria.Modules.Trade.Data.Repository.Contracts
{
    /// <summary>
    /// Members are grouped loosely by entity kind rather than by read or write. Sync and async
    /// signatures are mixed, so each caller must check whether a member returns a Task before
    /// awaiting it.
    /// </summary>
    public interface ITradeRepository
    {
        /// <summary>
        /// Returns a plain int with no argument, so the caller gets only the current value. Nothing
        /// in this signature reserves the next value, so any increment and the following
        /// InsertBuyFactor are separate calls.
        /// </summary>
        int GetLatestBuyFactorUId();
        TrBuyFactors InsertBuyFactor(TrBuyFactors buyFactor);
        /// <summary>
        /// The returned IQueryable is not yet executed. Where, OrderBy or paging added by the
        /// caller are composed into the same query and run only when it is enumerated.
        /// </summary>
        IQueryable<TrBuyRequests> GetBuyRequests();
        int GetLatestBuyRequestUId();
        TrBuyRequests InsertBuyRequest(TrBuyRequests request);
        /// <summary>
        /// Takes the whole batch of results in one call rather than one row per call.
        /// </summary>
        void InsertRequestResults(IEnumerable<TrBuyRequestResults> requestReults);
        void UpdateRequestArticles(IEnumerable<TrBuyRequestArticles> updatedArticles);
        /// <summary>
        /// Both queries are scoped by the same requestId. Results and articles of one buy request
        /// can be read side by side without a further filter.
        /// </summary>
        IQueryable<TrBuyRequestResults> GetBuyRequestResults(int requestId);
        IQueryable<TrBuyRequestArticles> GetTrBuyRequestArticles(int requestId);
        IQueryable<BuyFactorDto> GetBuyFactors();
        void RemoveBuyArticles(List<TrBuyFactorArticles> articlesToRemove);
        TrBuyFactors UpdateBuyFactor(TrBuyFactors editedFactor);
        void UpdateRequestResults(List<TrBuyFactorArticles> articles);
        /// <summary>
        /// Answers yes or no for a buy factor UId, so a caller can choose a path before touching
        /// request results through RemoveReqResultFactors or UpdateRequestResults.
        /// </summary>
        bool IsBuyFactorFromRequest(int buyFactorUId);
        void RemoveReqResultFactors(int uId);
        Task<IEnumerable<TrBuyFactorArticles>> GetBuyFactorArticles(int factorUId);

        /// <summary>
        /// These five Mojudi queries all take one MojudiFindRequest but return different entity
        /// types: buy articles, sell articles, TrFPMojudi rows, productions and production
        /// articles. A single request object can feed all of them, each still deferred until
        /// enumerated.
        /// </summary>
        IQueryable<TrBuyFactorArticles> GetBuyMojudisQueryable(
            MojudiFindRequest request);

        IQueryable<TrSellFactorArticles> GetSellMojudisQueryable(MojudiFindRequest request);
        IQueryable<TrFPMojudi> GetFpMojudisQueryable(MojudiFindRequest request);
        IQueryable<PrProduction> GetProductionMojudisQueryable(MojudiFindRequest request);
        IQueryable<PrProductionArticles> GetProductionArticlesMojudisQueryable(MojudiFindRequest request);

        /// <summary>
        /// These members take an AvgPriceRequest and return lists of ProductAvgPriceDto. That
        /// shared shape lets results from buys, sells, FPs and warehouse factors be concatenated
        /// into one sequence.
        /// </summary>
        Task<List<ProductAvgPriceDto>> GetBuyArticles(AvgPriceRequest request);
        Task<List<ProductAvgPriceDto>> GetSellArticles(AvgPriceRequest request);
        /// <summary>
        /// The four breaking-report queries share BreakingReportRequest and BreakingReportDto. Only
        /// the source of the rows differs: sell, back-of-sell, warehouse factor or buy.
        /// </summary>
        Task<IEnumerable<BreakingReportDto>> GetSellBreakingReport(BreakingReportRequest breakingReportRequest);
        Task<IEnumerable<BreakingReportDto>> GetBackOfSellBreakingReport(BreakingReportRequest breakingReportRequest);
        Task<IEnumerable<BreakingReportDto>> GetWarehouseFactorBreakingReport(BreakingReportRequest breakingReportRequest);
        Task<IEnumerable<BreakingReportDto>> GetBuyBreakingReport(BreakingReportRequest breakingReportRequest);
        Task<List<ProductAvgPriceDto>> GetFPs(AvgPriceRequest request);
        /// <summary>
        /// An ILookup&lt;int, decimal&gt; can hold several decimal values under one int key. A
        /// caller wanting one figure per key must aggregate the group, for example Sum over
        /// lookup[key].
        /// </summary>
        Task<ILookup<int, decimal>> GetFPMojudis(AvgPriceRequest request);
        Task<ILookup<int, decimal>> GetBuyArticleMojudis(AvgPriceRequest request);
        Task<ILookup<int, decimal>> GetSellArticleMojudis(AvgPriceRequest request);
        Task<ILookup<int, decimal>> GetWarehouseFactorArticleMojudis(AvgPriceRequest request);
        /// <summary>
        /// warehouseId is nullable, so one signature serves both a single warehouse and a call with
        /// no warehouse given.
        /// </summary>
        Task<decimal> GetFpMojudi(int productId, int? warehouseId);
        Task<List<SimpleProductMojudiDto>> GetBuyFactorsForMojudi(MojudiFindRequest request);
        Task<List<SimpleProductMojudiDto>> GetSellFactorsForMojudi(MojudiFindRequest request);
        Task<IEnumerable<ProductAvgPriceDto>> GetBackOfSellsForAvg(AvgPriceRequest req);

        Task<List<SimpleProductMojudiDto>> GetWarehouseFactorsForMojudi(
            MojudiFindRequest req);
        Task<List<ProductAvgPriceDto>> GetWarehouseTransferArticles(AvgPriceRequest request);
        /// <summary>
        /// This overload and the next share a name and differ only in parameter type. C# cannot
        /// overload on return type alone, so the argument type (AvgPriceRequest or
        /// MojudiFindRequest) decides whether an ILookup or a list comes back.
        /// </summary>
        Task<ILookup<int, decimal>> GetWarehouseTransfersForMojudi(AvgPriceRequest avgPriceRequest);
        Task<List<SimpleProductMojudiDto>> GetWarehouseTransfersForMojudi(MojudiFindRequest request);
        /// <summary>
        /// Unlike the ILookup members, a Dictionary holds one decimal per int key. Its indexer
        /// throws KeyNotFoundException for an absent key, so callers reading arbitrary ids should
        /// use TryGetValue.
        /// </summary>
        Task<Dictionary<int, decimal>> GetFpMojudis(MojudiFindRequest request);
        Task<TrWarehouseFPStatuses> InsertWarehouseFPStatus(TrWarehouseFPStatuses fpStatus);
        Task<IEnumerable<TrWarehouseFPStatuses>> GetWarehouseFPStatuses();
        /// <summary>
        /// userId is nullable while date is required. Every call is pinned to a date, with the user
        /// filter optional.
        /// </summary>
        Task<IEnumerable<SellFactorDto>> GetCashierSellFactors(int? userId, DateTime date);
        Task<int> GetLatestPreOrderUId();
        Task<TrPreOrders> InsertPreOrder(TrPreOrders request);
        Task<IEnumerable<PreOrderDto>> GetPreOrders();
        Task<IEnumerable<PreOrderResultDto>> GetPreOrderResults(int preOrderId);
        Task<IEnumerable<TrPreOrderArticles>> GetPreOrderArticles(int preOrderId);
        Task InsertPreOrderResults(List<TrPreOrderResults> preOrderResults);
        Task UpdatePreOrderArticles(List<TrPreOrderArticles> updatedArticles);
        Task RemoveCat(TrCats obj);
        /// <summary>
        /// Takes removed, updated and added components as three separate sequences. The caller must
        /// split the changes itself, and an entry placed in more than one sequence is not excluded
        /// by the signature.
        /// </summary>
        Task UpdateComponents(IEnumerable<TrProductComponents> removed, IEnumerable<TrProductComponents> updated, IEnumerable<TrProductComponents> added);
        int GetLatestCashNumber(int customerId);
        /// <summary>
        /// These counts are synchronous and take the same request types as the async list queries,
        /// SellFactorFindRequest or TaxFactorFindRequest. One request object can drive both a count
        /// and a list.
        /// </summary>
        int GetAllSellFactorsCount(SellFactorFindRequest request);
        int GetTaxSellFactorsCount(TaxFactorFindRequest request);
        int GetTaxServiceFactorsCount(TaxFactorFindRequest request);
        Task<IEnumerable<SellFactorDto>> GetUncompleteSellOrders();
        Task<IEnumerable<WarehouseFactorDto>> GetUncompleteWarehouseFactors();
        Task RemovePreOrder(TrPreOrders preOrder);
        Task<TrPreOrders> UpdatePreOrder(TrPreOrders preOrder);
        Task<IEnumerable<ProductDto>> GetProductionProducts();
        Task<IEnumerable<TrProducts>> GetSimpleProducts(ProductTypes? productType);
        Task<IEnumerable<SellReportDto>> GetPersonSellReports(SellFactorFindRequest request);
        Task<int> GetLatestMarketerGroupUId();
        Task<TrMarketerGroups> InsertMarketerGroup(TrMarketerGroups marketerGroup);
        Task<TrMarketerGroups> UpdateMarketerGroup(TrMarketerGroups editedGroup);
        Task<IEnumerable<TrMarketerGroups>> GetMarketerGroups();
        Task<int> GetLatestMarketerUId();
        Task<TrMarketers> InsertMarketer(TrMarketers marketer);
        Task<IEnumerable<TrMarketers>> GetMarketers();
        Task<TrMarketers> EditMarketer(TrMarketers editedMarketer);
        Task<IEnumerable<MarketerGroupDto>> GetAllMarketerGroups();
        /// <summary>
        /// A single member named for both insert and update, taking one TrSellFactorMarketers.
        /// </summary>
        Task InsertUpdateSellFactorMarketer(TrSellFactorMarketers sellFactorMarketer);
        Task<IEnumerable<SimpleProductMojudiDto>> GetFpMojudiForMojudi(
            MojudiFindRequest request);

        Task<IEnumerable<PoorReportDto>> GetPoorSellReport(SellFactorFindRequest request);
        Task<BackOfSellDto> GetBackOfSell(int sellFactorId);
        Task<TrBackOfSells> UpdateBackOfSell(TrBackOfSells backOfSell);
        Task<TrBackOfSells> InsertBackOfSell(TrBackOfSells backOfSell);
        Task<IEnumerable<BackOfSellDto>> GetBackOfSells(SellFactorFindRequest request);
        /// <summary>
        /// Returns one decimal per int key for a SellFactorFindRequest. Missing keys need
        /// TryGetValue, as with any Dictionary.
        /// </summary>
        Task<Dictionary<int, decimal>> GetBackOfSellsDic(SellFactorFindRequest request);
        Task<List<SimpleProductMojudiDto>> GetBackOfSellsForMojudi(MojudiFindRequest request);
        Task<ILookup<int, decimal>> GetBackOfSellsForMojudis(AvgPriceRequest avgPriceRequest);
        TrWarehouseTransfers UpdateWarehouseTransfer(TrWarehouseTransfers editedFactor);
        /// <summary>
        /// Synchronous and returns one entity for an id and a date. The matching
        /// RemoveCashDailyReport and InsertCashDailyReport are asynchronous.
        /// </summary>
        TrCashierDailyReports GetCashDailyReport(int id, DateTime date);
        Task RemoveCashDailyReport(TrCashierDailyReports preReport);
        Task<TrCashierDailyReports> InsertCashDailyReport(TrCashierDailyReports report);
        Task<IEnumerable<TrCashierDailyReports>> GetCashDailyReports(SellFactorFindRequest req);
        /// <summary>
        /// Overloads UpdateSellFactors further down by parameter type. A List&lt;SellFactorDto&gt;
        /// binds here, while a sequence of TrSellFactors cannot convert to this parameter and binds
        /// to the other overload.
        /// </summary>
        Task UpdateSellFactors(List<SellFactorDto> selectedItems);
        Task RemoveProductComponents(List<TrProductComponents> comps);
        Task<IEnumerable<TrCashierChairs>> GetWarehouseChairs(int id);
        Task UpdateChair(TrCashierChairs chair);
        Task FreeChair(TrCashierChairs chair);
        Task UpdateCashDailyReports(IEnumerable<TrCashierDailyReports> reports);
        IQueryable<TrProducts> GetProductsQur();
        Task<TrProductRelations> AddProductRelation(TrProductRelations pr);
        IQueryable<TrProductRelations> GetProductRelations();
        Task<IEnumerable<TrWarehouseAccess>> GetAccessedUsers(int warehouseId);
        TrBackOfBuys InsertBackOfBuy(TrBackOfBuys factor);
        int GetLatestBackOfBuyUId();
        IEnumerable<BackOfBuyDto> GetAllBackOfBuys();
        TrBackOfBuys UpdateBackOfBuyFactor(TrBackOfBuys editedFactor);
        decimal GetPreCashierAmount(int warehouseId, DateTime date);
        int GetAllBackSellCount(SellFactorFindRequest request);
        Task<IEnumerable<ProductAvgPriceDto>> GetAvgArticles(AvgPriceRequest req);
        Task<IEnumerable<PLProductDto>> GetProductPls(PLFindRequest req);
        Task<IEnumerable<BuyPLDto>> GetBuyPLs(PLFindRequest req);

        Task<List<SimpleProductMojudiDto>> GetBackOfBuysForMojudi(
            MojudiFindRequest request);

        Task<List<DiscountDto>> GetAllDiscounts(PLFindRequest req);
        decimal GetTotalSellByCash(int warehouseId, DateTime date);
        void RemoveBackOfBuy(TrBackOfBuys backOfBuy);
        void RemoveBackOfSell(TrBackOfSells backOfSell);
        Task<ILookup<int, decimal>> GetBackOfBuysForMojudis(AvgPriceRequest avgPriceRequest);
        /// <summary>
        /// The tuple names factorsCount and cashAmount let callers read fields by name. date is
        /// nullable here, unlike GetLatestCashierReportDate, which returns a non-nullable DateTime.
        /// </summary>
        Task<(int factorsCount, decimal cashAmount)> GetVelviriaCashReport(int warehouseId,
            DateTime? date, SourceTypes sourceType);
        Task<IEnumerable<TrChars>> GetChars();
        /// <summary>
        /// The only member here that takes and returns strings rather than entities or DTOs.
        /// </summary>
        IEnumerable<string> GetCharValues(string value);
        Task<TrChars> AddChar(TrChars trChars);
        int GetAllBuyFactorsCount(SellFactorFindRequest request);
        Task<IEnumerable<BuyFactorDto>> GetAllBuyFactors(SellFactorFindRequest request);
        Task<IEnumerable<TrAnbargardani>> GetAnbargardani(int warehouseId, DateTime date);
        Task InsertAnbargardani(List<TrAnbargardani> result);
        Task UpdateProductPrices(IEnumerable<TrProductPrices> prices);
        Task<List<SimpleProductMojudiDto>> GetAnbargardaniForMojudi(MojudiFindRequest request);
        /// <summary>
        /// Start, End and Rollback take no arguments and return nothing, so any transaction state
        /// lives behind the implementation. A caller pairs StartTransaction with exactly one of
        /// EndTransaction or RollbackTransaction.
        /// </summary>
        void StartTransaction();
        void EndTransaction();
        void RollbackTransaction();
        Task<IEnumerable<TrVariables>> GetVars();
        Task<TrVariables> AddVar(TrVariables var);
        TrVariableValues AddVarValue(TrVariableValues trVariableValue);
        Task UpdateChairArticleChairs(int source, int dest);
        Task<List<TrSellFactorArticles>> GetCustomerSellReport(SellFactorFindRequest sellFactorFindRequest);
        Task<List<TrBackOfSellArticles>> GetBackOfSellArticles(SellFactorFindRequest sellFactorFindRequest);
        Task<List<ExReceiveArticles>> GetReceivesForCustomerReport(SellFactorFindRequest sellFactorFindRequest);
        Task<List<ExChequeStatuses>> GetChequeStatusesForCustomerReport(SellFactorFindRequest sellFactorFindRequest);
        /// <summary>
        /// A seven-field named tuple: five counts (factors, cash, card, check, card-to-card), then
        /// two decimal totals. Callers should read it by name because the element order is easy to
        /// misplace.
        /// </summary>
        Task<(int factorsCount, int cashCount, int cardCount, int checkCount,
            int cardToCardCount,decimal amounts, decimal cardToCardAmounts)> GetCashierQuantities(int warehouseId, DateTime? date);

        decimal GetCardToCardReport(int warehouseId,
           DateTime date);

        Task<List<TrProductRelations>> GetExternalProductRelations(int warehouseId);

        Task<List<int>> GetExternalFactors(DateTime date);
        void InsertSellFactors(List<TrSellFactors> factors);
        /// <summary>
        /// The tuple itself is nullable, so a null result is distinct from a result whose count is
        /// zero. Callers must check HasValue before reading count or cashAmount.
        /// </summary>
        Task<(int count, decimal cashAmount)?> GetVitrinSellReport(int warehouseId, DateTime? date);
        int GetLatestFormalFactorUId();
        /// <summary>
        /// Takes a list of factors and returns a list of the same type, so the caller continues
        /// with the returned list.
        /// </summary>
        List<TrSellFactors> ExplicitLoadTaxFactors(List<TrSellFactors> factors);
        List<TrServiceFactors> ExplicitLoadTaxServiceFactors(List<TrServiceFactors> factors);
        Task InsertTaxFactors(List<TrTaxFactors> taxFactors);
        Task InsertServiceTaxFactors(List<TrTaxServiceFactors> taxFactors);
        Task UpdateTaxFactors(List<TrTaxFactors> updatedFactors);
        Task UpdateServiceTaxFactors(List<TrTaxServiceFactors> updatedFactors);
        Task<IEnumerable<TrServices>> GetServices();
        Task<int> GetLatestServiceUId();
        Task<TrServices> InsertService(TrServices service);
        DateTime GetLatestCashierReportDate(int warehouseId);
        Task<IEnumerable<AnbargardaniDto>> GetAnbargardanis();
        Task<TrPosDevices> AddPosDevice(TrPosDevices device);
        Task<int> GetLatestPosDeviceUId();
        Task<IEnumerable<PosDto>> GetPosDevices();
        Task<IEnumerable<MarketerDto>> GetAllMarketers();
        Task<bool> IsUnitAllowToRemove(int unitId);
        Task RemoveUnit(int unitId);
        IQueryable<TrCats> GetCats();
        TrCats InsertCat(TrCats trCat);
        int GetLatestProductUId();
        Task<IEnumerable<TrPriceTypes>> GetPriceTypes();
        Task<IEnumerable<TrUnits>> GetUnits();
        TrPriceTypes InsertPriceType(TrPriceTypes priceType);
        TrProducts InsertProduct(TrProducts product);
        Task<IEnumerable<TrProducts>> GetProducts();
        TrCats UpdateCat(TrCats preCat);
        Task<TrProducts> UpdateProduct(TrProducts preProduct);
        Task<TrProducts> UpdateSimpleProduct(TrProducts product);
        IQueryable<TrCats> GetRootCats();
        int GetLatestCatUId();
        Task<IEnumerable<TrProductComponents>> GetProductComponentsAsync(int productId);
        IQueryable<TrProductComponents> GetProductComponents(int productId);
        IQueryable<TrProducts> GetAllProducts(ProductFindRequest productFindRequest);
        IQueryable<TrProductComponents> GetProductComponents(ProductFindRequest request);
        Task<IEnumerable<TrProducts>> GetCashierProducts();
        Task<List<ProductAvgPriceDto>> GetWarehouseFactorArticles(AvgPriceRequest request);
        Task<bool> CanRemoveProduct(int id);
        int GetLatestSellFactorUId();
        int GetLatestServiceFactorUId();
        int GetLatestWarehouseFactorUId();
        Task<TrSellFactors> InsertSellFactor(TrSellFactors sellFactor);
        Task<TrServiceFactors> InsertServiceFactor(TrServiceFactors serviceFactor);
        Task<TrWarehouseFactors> InsertWarehouseFactor(TrWarehouseFactors warehouseFactor);
        Task<IEnumerable<SellFactorDto>> GetSellFactors(SellFactorFindRequest request);
        /// <summary>
        /// asNoTracking defaults to false. An optional parameter's default is compiled into each
        /// call site, so calls that omit it pass false.
        /// </summary>
        Task<List<SellFactorDto>> GetSellFactors(IEnumerable<int> sellFactorIds, bool asNoTracking = false);
        Task<IEnumerable<ServiceFactorDto>> GetServiceFactors(
            SellFactorFindRequest request);

        int GetServiceFactorsCount(SellFactorFindRequest request);
        Task<IEnumerable<SellFactorDto>> GetTaxSellFactors(TaxFactorFindRequest request);
        Task<IEnumerable<ServiceFactorDto>> GetTaxServiceFactors(
            TaxFactorFindRequest request);
        /// <summary>
        /// Synchronous and returns nothing, unlike the async insert of sell factors. Removal and
        /// insertion calls differ in whether they must be awaited.
        /// </summary>
        void RemoveSellArticles(List<TrSellFactorArticles> articlesToRemove);
        TrSellFactors UpdateSellFactor(TrSellFactors editedFactor);
        TrServiceFactors UpdateServiceFactor(TrServiceFactors editedFactor);
        TrWarehouseFactors UpdateWarehouseFactor(TrWarehouseFactors editedFactor);
        Task<IEnumerable<WarehouseFactorDto>> GetWarehouseFactors(SellFactorFindRequest request);
        Task<SellFactorDto> GetSellFactorByUId(int sellFactorUId);
        /// <summary>
        /// Both members take a bare sequence of int identifiers named enumerable. The identifiers
        /// name sell factors in the first and warehouse factors in the second.
        /// </summary>
        Task UpdateSellFactorStatus(IEnumerable<int> enumerable);
        Task RemoveWarehouseFactors(IEnumerable<int> enumerable);
        Task<IEnumerable<TrWarehouseFactors>> InsertWarehouseFactors(List<TrWarehouseFactors> result);
        int GetLatestWarehouseTransferUId();
        Task<TrWarehouseTransfers> InsertWarehouseTransfer(TrWarehouseTransfers factor);
        Task<List<WarehouseTransferDto>> GetWarehouseTransfers(SellFactorFindRequest sellFactorFindRequest);
        void RemoveWarehouseTransfer(TrWarehouseTransfers warehouseTransfer);
        Task<IEnumerable<TrSellFactorArticles>> GetSellFactorArticles(int factorUId);
        TrWarehouses InsertWarehouse(TrWarehouses warehouse);
        int GetLatestWarehouseUId();
        Task<IEnumerable<TrWarehouses>> GetWarehouses();
        TrWarehouses UpdateWarehouse(TrWarehouses preWarehouse);
        /// <summary>
        /// Overloaded: the parameterless form covers every TrFPMojudi row, while the int form
        /// narrows by warehouseId. Both return IEnumerable synchronously.
        /// </summary>
        IEnumerable<TrFPMojudi> GetFPMojudi();
        IEnumerable<TrFPMojudi> GetFPMojudi(int warehouseId);
        /// <summary>
        /// Single-item synchronous update and insert stand beside the batched async
        /// RemoveFPMojudis, InsertFPMojudis and UpdateFPMojudis below. Callers pick per-row or
        /// batch calls.
        /// </summary>
        void UpdateFPMojudi(TrFPMojudi preProduct);
        void InsertFPMojudi(TrFPMojudi item);
        Task RemoveFPMojudis(IEnumerable<TrFPMojudi> mojudis);
        TrUnits InsertUnit(TrUnits unit);
        Task<IEnumerable<TrProductWarehouseMojudi>> GetProductWarehouseMojudis(int id);
        Task InsertFPMojudis(IEnumerable<TrFPMojudi> newItems);
        Task UpdateFPMojudis(IEnumerable<TrFPMojudi> updatedItems);
        /// <summary>
        /// Sell and service factors leave tax through separate members taking id sequences. An id
        /// list must go to the member matching its factor kind.
        /// </summary>
        void RemoveFactorsFromTax(IEnumerable<int> factorIds);
        void RemoveServiceFactorsFromTax(IEnumerable<int> factorIds);
        Task<TrServices> UpdateService(TrServices editedService);
        Task RemoveService(TrServices service);
        Task<List<ReviewSellDto>> GetReviewSellReport(ReviewSellReq request);
        Task<TrUnits> UpdateUnit(TrUnits editedUnit);
        Task<IEnumerable<TrCats>> GetCatsWithProducts();
        /// <summary>
        /// The batch updates return the updated sequences, so callers can continue with the
        /// returned instances.
        /// </summary>
        Task<IEnumerable<TrBuyFactors>> UpdateBuyFactors(IEnumerable<TrBuyFactors> buyFactors);

        Task<IEnumerable<TrSellFactors>>
            UpdateSellFactors(IEnumerable<TrSellFactors> sellFactors);

        /// <summary>
        /// The sell and buy variants each answer whether a formal UId already exists. They pair
        /// with GetLatestFormalFactorUId and GetLatestBuyFormalFactorUId respectively.
        /// </summary>
        Task<bool> HasFormalUIdBefore(int formalUId);
        Task<IEnumerable<AccDocReferences>> InsertDocReferences(List<AccDocReferences> docRefs);
        Task<List<TrBuyFactors>> GetSimpleBuyFactors();
        Task<List<TrSellFactors>> GetSimpleSellFactors();
        Task<bool> HasBuyFormalUIdBefore(int formalUId);
        int GetLatestBuyFormalFactorUId();
        Task<List<TrProductChars>> GetProductChars(List<int> productIds);
        /// <summary>
        /// Returns a nullable int, so a buy factor with no group yields null rather than a sentinel
        /// number.
        /// </summary>
        Task<int?> GetBuyFactorFloatGroupId(int buyfactorId);
        Task<IEnumerable<SellListDto>> GetSellFactorList(SellFactorFindRequest request);
        Task<SellFactorDto> GetSellFactor(int sellFactorId);
        Task<ILookup<int, decimal>> GetAnbargardaniForMojudis(AvgPriceRequest avgPriceRequest);
        void RemoveAnbargardanis(List<int> anbargardaniIds);
        /// <summary>
        /// GetSellTaxFactor returns one TrTaxFactors for an id, while GetSellTaxFactors returns a
        /// sequence for the same kind of id argument.
        /// </summary>
        Task<TrTaxFactors> GetSellTaxFactor(int id);
        /// <summary>
        /// Takes a sequence of sell factor ids and returns a list of ints, for callers that work in
        /// bulk.
        /// </summary>
        Task<List<int>> GetBackOfSellFactors(IEnumerable<int> sellFactorIds);
        Task<IEnumerable<TrTaxFactors>> GetSellTaxFactors(int id);
    }
}
