using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Models.Dto;
using BackOfSellDto = Velviria.Modules.Trade.Data.Models.Dto.BackOfSellDto;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Trade.Data.Service.Contracts;

/// <summary>
/// Sales side: sell, service and warehouse invoices, returns, transfers, marketers, pre orders,
/// cashier reports and tax invoices.
/// </summary>
public interface ISellService
{
    #region SELL FACTORS
    /// <summary>
    /// Gets latest sell factor unid for the current fiscal year
    /// </summary>
    int GetLatestSellFactorUId();
    /// <summary>
    /// Gets latest service factor unid for the current fiscal year
    /// </summary>
    int GetLatestServiceFactorUId();
    /// <summary>
    /// Gets latest warehouse factor unid for the current fiscal year
    /// </summary>
    int GetLatestWarehouseFactorUId();
    /// <summary>
    /// inserts new sell factor into database
    /// </summary>
    /// <param name="sellFactor">new sell factor</param>
    Task<TrSellFactors> InsertSellFactor(TrSellFactors sellFactor);
    /// <summary>
    /// inserts new service factor into database
    /// </summary>
    /// <param name="serviceFactor">new service factor</param>
    Task<TrServiceFactors> InsertServiceFactor(TrServiceFactors serviceFactor);

    /// <summary>
    /// inserts new simple sell factor without saving into the database
    /// </summary>
    /// <param name="sellFactor">new sell factor</param>
    Task<TrSellFactors> InsertSimpleSellFactor(TrSellFactors sellFactor);

    /// <summary>
    /// inserts new warehouse factor into database
    /// </summary>
    /// <param name="warehouseFactor">new warehouse factor</param>
    Task<TrWarehouseFactors> InsertWarehouseFactor(TrWarehouseFactors warehouseFactor);
    /// <summary>
    /// inserts new warehouse factor without saving into the database
    /// </summary>
    /// <param name="warehouseFactor">new warehouse factor</param>
    Task<TrWarehouseFactors> InsertSimpleWarehouseFactor(TrWarehouseFactors warehouseFactor);

    /// <summary>
    /// Gets list of all sell factors
    /// </summary>
    /// <param name="request">request for filter </param>
    Task<IEnumerable<SellFactorDto>> GetAllSellFactors(SellFactorFindRequest request);
    /// <summary>
    /// Gets list of all sell factors for listing
    /// </summary>
    /// <param name="request">request for filter </param>
    Task<IEnumerable<SellListDto>> GetSellFactorList(SellFactorFindRequest request);
    
    /// <summary>
    /// Gets list of all service factors
    /// </summary>
    /// <param name="request">request for filter </param>
    Task<IEnumerable<ServiceFactorDto>> GetAllServiceFactors(SellFactorFindRequest request);

    /// <summary>
    /// Gets all factors for tax report
    /// </summary>
    /// <param name="request">request for filter </param>
    Task<IEnumerable<SellFactorDto>> GetTaxSellFactors(TaxFactorFindRequest request);
    
    /// <summary>
    /// Gets all service factors for tax report
    /// </summary>
    /// <param name="request">request for filter </param>
    Task<IEnumerable<ServiceFactorDto>> GetTaxServiceFactors(TaxFactorFindRequest request);

    /// <summary>
    /// Gets list of all warehouse factors
    /// </summary>
    /// <param name="request">request for filter </param>
    Task<IEnumerable<WarehouseFactorDto>> GetAllWarehouseFactors(SellFactorFindRequest request);

    /// <summary>
    /// Update the given factor
    /// </summary>
    /// <param name="editedFactor">edited sell factor</param>
    TrSellFactors UpdateSellFactor(TrSellFactors editedFactor);

    /// <summary>
    /// Update the given factor
    /// </summary>
    /// <param name="editedFactor">edited service factor</param>
    TrServiceFactors UpdateServiceFactor(TrServiceFactors editedFactor);

    /// <summary>
    /// Gets list of all back of sell factors
    /// </summary>
    Task<IEnumerable<BackOfSellDto>> GetBackOfSells(SellFactorFindRequest request);

    /// <summary>
    /// Get pre order articles of a pre order
    /// </summary>
    /// <param name="preOrderId">pre order id that results requested for </param>
    Task<IEnumerable<PreOrderResultDto>> GetPreOrderResults(int preOrderId);

    /// <summary>
    /// Update the given factor
    /// </summary>
    /// <param name="editedFactor">edited warehouse factor</param>
    TrWarehouseFactors UpdateWarehouseFactor(TrWarehouseFactors editedFactor);
    /// <summary>
    /// Gets cash register sell factors by date and user id
    /// </summary>
    /// <param name="userId">id of user that sells are requested for </param>
    Task<IEnumerable<SellFactorDto>> GetCashierSellFactors(int? userId, DateTime date);

    /// <summary>
    /// completly remove a sell factor by the given factor
    /// </summary>
    /// <param name="sellFactor">sell factor object for remove</param>
    void RemoveSellFactor(TrSellFactors sellFactor);

    /// <summary>
    /// completly remove a warehouse factor by the given factor
    /// </summary>
    /// <param name="warehouseFactor">warehouse factor object for remove</param>
    void RemoveWarehouseFactor(TrWarehouseFactors warehouseFactor);

    /// <summary>
    /// Update Sell factors after calculating
    /// </summary>
    /// <param name="selectedItems">Sell factor list that should update</param>
    Task UpdateFactors(List<SellFactorDto> selectedItems);
    /// <summary>
    /// Looks up by the invoice number, not the database id.
    /// </summary>
    Task<SellFactorDto> GetSellFactorByUId(int sellFactorUId);
    /// <summary>
    /// Marks the given invoice ids as having an accounting document.
    /// </summary>
    Task UpdateHasDocStatus(IEnumerable<int> enumerable);
    /// <summary>
    /// All marketer groups.
    /// </summary>
    Task<IEnumerable<TrMarketerGroups>> GetMarketerGroups();
    /// <summary>
    /// Removes warehouse invoices by id.
    /// </summary>
    Task RemoveWarehouseFactors(IEnumerable<int> enumerable);
    /// <summary>
    /// Inserts a batch of warehouse invoices and returns them as saved.
    /// </summary>
    Task<IEnumerable<TrWarehouseFactors>> InsertWarehouseFactors(
        List<TrWarehouseFactors> result);

    #endregion

    #region WAREHOUSE TRANSFERE
    /// <summary>
    /// Gets latest Warehouse Transfer unid for the current fiscal year
    /// </summary>
    int GetLatestWarehouseTransferUId();
    /// <summary>
    /// Inserts a warehouse transfer
    /// </summary>
    /// <param name="factor">warehouse transferr that should insert</param>
    Task<TrWarehouseTransfers> AddWarehouseTransfer(TrWarehouseTransfers factor, Dictionary<int, double> avgPrices);
    /// <summary>
    /// Get Poor sell reports by date and products
    /// </summary>
    /// <param name="request"></param>
    Task<IEnumerable<PoorReportDto>> GetPoorSellReport(SellFactorFindRequest request);
    /// <summary>
    /// Get All Warehouse Transfers
    /// </summary>
    /// <param name="sellFactorFindRequest"></param>
    Task<List<WarehouseTransferDto>> GetAllWarehouseTransfers(SellFactorFindRequest sellFactorFindRequest);
    /// <summary>
    /// Gets Daily reports of all cashier in a period of time
    /// </summary>
    /// <param name="sellFactorFindRequest"></param>
    Task<IEnumerable<TrCashierDailyReports>> GetCashDailyReports(SellFactorFindRequest sellFactorFindRequest);
    /// <summary>
    /// completly remove a warehouse transfer by the given factor
    /// </summary>
    /// <param name="warehouseTransfer">warehouse transfer object for remove</param>
    void RemoveWarehouseTransfer(TrWarehouseTransfers warehouseTransfer);

    #endregion

    #region ARTICLE
    /// <summary>
    /// Gets list of articles of a factor
    /// </summary>
    /// <param name="factorUId">id of sell factor that results requested for </param>
    Task<IEnumerable<TrSellFactorArticles>> GetSellFactorArticles(int factorUId);
    #endregion

    #region MARKETER
    /// <summary>
    /// inserts new marketer group into database
    /// </summary>
    /// <param name="marketerGroup">new marketerGroup</param>
    Task<TrMarketerGroups> InsertMarketerGroup(TrMarketerGroups marketerGroup);
    /// <summary>
    /// Gets Sell Reports of marketers in a period of time
    /// </summary>
    Task<IEnumerable<SellReportDto>> GetPersonSellReports(SellFactorFindRequest sellFactorFindRequest);

    /// <summary>
    /// Adds a marketer.
    /// </summary>
    Task<TrMarketers> InsertMarketer(TrMarketers marketer);

    /// <summary>
    /// Latest UId for marketer groups.
    /// </summary>
    Task<int> GetLatestMarketerGroupUId();
    /// <summary>
    /// Latest UId for marketers.
    /// </summary>
    Task<int> GetLatestMarketerUId();
    #endregion

    #region PreOrder
    /// <summary>
    /// Adds a pre order.
    /// </summary>
    Task<TrPreOrders> InsertPreOrder(TrPreOrders request);
    /// <summary>
    /// Latest UId for pre orders.
    /// </summary>
    Task<int> GetLatestPreOrderUId();
    /// <summary>
    /// All pre orders.
    /// </summary>
    Task<IEnumerable<PreOrderDto>> GetPreOrders();
    /// <summary>
    /// Articles of one pre order.
    /// </summary>
    Task<IEnumerable<TrPreOrderArticles>> GetPreOrderArticles(int preOrderId);
    /// <summary>
    /// Saves changes to a marketer.
    /// </summary>
    Task<TrMarketers> EditMarketer(TrMarketers editedMarketer);
    /// <summary>
    /// Saves changes to a marketer group.
    /// </summary>
    Task<TrMarketerGroups> UpdateMarketerGroup(TrMarketerGroups editedGroup);
    /// <summary>
    /// As with buy requests, the articles whose counts changed are saved together with the results.
    /// </summary>
    Task SetPreOrderResults(List<TrPreOrderResults> preOrderResults, List<TrPreOrderArticles> updatedArticles);
    
    #endregion
    /// <summary>
    /// Cash numbers run separately for each customer.
    /// </summary>
    int GetLatestCashNumber(int customerId);
    /// <summary>
    /// The count methods take the same filters as their list methods, for paging.
    /// </summary>
    int GetAllSellFactorsCount(SellFactorFindRequest request);
    int GetAllServiceFactorsCount(SellFactorFindRequest request);
    int GetTaxSellFactorsCount(TaxFactorFindRequest request);
    int GetTaxServiceFactorsCount(TaxFactorFindRequest request);
    /// <summary>
    /// Sell invoices that are not yet complete.
    /// </summary>
    Task<IEnumerable<SellFactorDto>> GetUncompleteOrders();
    /// <summary>
    /// Warehouse invoices that are not yet complete.
    /// </summary>
    Task<IEnumerable<WarehouseFactorDto>> GetUncompleteWarehouseFactors();
    /// <summary>
    /// Marketer entities, while GetAllMarketers returns DTOs.
    /// </summary>
    Task<IEnumerable<TrMarketers>> GetMarketers();
    Task<IEnumerable<MarketerDto>> GetAllMarketers();
    Task RemovePreOrder(TrPreOrders preOrder);
    Task<TrPreOrders> UpdatePreOrder(TrPreOrders preOrder);
    Task<IEnumerable<MarketerGroupDto>> GetAllMarketerGroups();
    /// <summary>
    /// Inserts the marketer link of a sell invoice or updates it if one exists.
    /// </summary>
    Task InsertUpdateSellFactorMarkter(TrSellFactorMarketers sellFactorMarketer);
    Task<BackOfSellDto> GetBackOfSell(int id);
    Task UpdateBackOfSell(TrBackOfSells backOfSell);
    /// <summary>
    /// isWhole marks a return of the whole invoice.
    /// </summary>
    Task CreateBackOfSell(TrBackOfSells backOfSell, bool isWhole = false);
    TrWarehouseTransfers UpdateWarehouseTransfer(TrWarehouseTransfers editedFactor);
    Task<TrCashierDailyReports> UpdateCashDailyReport(TrCashierDailyReports report);
    /// <summary>
    /// The daily report of one cashier for one date.
    /// </summary>
    TrCashierDailyReports GetCashDailyReport(int id, DateTime date);
    Task UpdateCashDailyReports(IEnumerable<TrCashierDailyReports> reports);
    int GetAllBackSellCount(SellFactorFindRequest filterRequest);
    /// <summary>
    /// Cash amount carried over from before the given day.
    /// </summary>
    decimal GetPreCashierAmount(int id, DateTime now);
    /// <summary>
    /// Cash sales for the cashier on the given day.
    /// </summary>
    decimal GetTotalSellByCash(int id, DateTime now);
    void RemoveBackOfSell(TrBackOfSells backOfSell);
    /// <summary>
    /// Returns a count and an amount for the given source type; a null date means no single day.
    /// </summary>
    Task<(int,decimal)> GetVelviriaCashReport(int id, DateTime? date, SourceTypes sourceType);
    Task<IEnumerable<CustomerSellReportDto>> GetCustomerSellReport(
        SellFactorFindRequest sellFactorFindRequest);
    /// <summary>
    /// Daily cashier totals as named tuple fields; a null date means no single day.
    /// </summary>
    Task<(int Factors, int Artciles, int Back, int BackArticle, int OfflineFactor,
        decimal Amount, decimal Cash)
        > GetCashierQuantities(int warehouseId, DateTime? date);
    /// <summary>
    /// Card to card total for the day.
    /// </summary>
    decimal GetCardToCardReport(int id, DateTime now);
    /// <summary>
    /// Product links used to match outside products for a warehouse.
    /// </summary>
    Task<List<TrProductRelations>> GetExternalProductRelations(int warehouseId);
    /// <summary>
    /// Ids of outside invoices on the given date.
    /// </summary>
    Task<List<int>> GetExternalFactors(DateTime date);
    /// <summary>
    /// Inserts a batch of sell invoices.
    /// </summary>
    void InsertSellFactors(List<TrSellFactors> factors);
    /// <summary>
    /// Null when there is no display-case sale data.
    /// </summary>
    Task<(int,decimal)?> GetVitrinSellReport(int id, DateTime? date);
    /// <summary>
    /// Formal numbers are kept apart from UIds; check HasFormalUIdBefore first.
    /// </summary>
    int GetLatestFormalFactorUId();
    /// <summary>
    /// Loads the related data that tax submission needs onto the given invoices.
    /// </summary>
    List<TrSellFactors> ExplicitLoadTaxFactors(List<TrSellFactors> factors);
    /// <summary>
    /// The same loading for service invoices.
    /// </summary>
    List<TrServiceFactors> ExplicitLoadTaxServiceFactors(List<TrServiceFactors> factors);
    /// <summary>
    /// Tax records are kept in their own tables, one for sales and one for services.
    /// </summary>
    Task InsertTaxFactors(List<TrTaxFactors> taxFactors);
    Task InsertServiceTaxFactors(List<TrTaxServiceFactors> taxFactors);
    Task UpdateTaxFactors(List<TrTaxFactors> updatedFactors);
    Task UpdateServiceTaxFactors(List<TrTaxServiceFactors> updatedFactors);
    /// <summary>
    /// Date of the latest cashier report for the warehouse.
    /// </summary>
    DateTime GetLatestCashierReportDate(int warehouseId);
    /// <summary>
    /// Adds a card terminal; IPosService sends amounts to it.
    /// </summary>
    Task<TrPosDevices> AddPosDevice(TrPosDevices device);
    Task<int> GetLatestPosDeviceUId();
    Task<IEnumerable<PosDto>> GetPosDevices();
    void RemoveServiceSellFactor(TrServiceFactors serviceFactor);
    /// <summary>
    /// Removes the given invoice ids from the tax records.
    /// </summary>
    void RemoveFactorsFromTax(IEnumerable<int> enumerable);
    void RemoveServiceFactorsFromTax(IEnumerable<int> enumerable);
    /// <summary>
    /// Saves a batch of sell invoices and returns them as stored.
    /// </summary>
    Task<IEnumerable<TrSellFactors>> UpdateSellFactors(IEnumerable<TrSellFactors> sellFactors);
    Task<bool> HasFormalUIdBefore(int formalUId);
    /// <summary>
    /// Saves accounting document references and returns them.
    /// </summary>
    Task<IEnumerable<AccDocReferences>> InsertDocReferences(List<AccDocReferences> docRefs);
    /// <summary>
    /// Renumbers sell invoices; each flag picks whether the formal or the informal numbering is
    /// rebuilt.
    /// </summary>
    Task ReOredrFactors(bool formal, bool informal);
    /// <summary>
    /// Pass asNoTracking when the results are only read, so the context does not track them.
    /// </summary>
    Task<List<SellFactorDto>> GetSellFactors(IEnumerable<int> enumerable, bool asNoTracking =false);
    Task<SellFactorDto> GetSellFactor(int id);
    Task<TrTaxFactors> GetSellTaxFactor(int id);
    /// <summary>
    /// All tax records of a sell invoice, where GetSellTaxFactor returns a single one.
    /// </summary>
    Task<IEnumerable<TrTaxFactors>> GetSellTaxFactors(int id);
    /// <summary>
    /// For each sell invoice id, tells whether the invoice has a return.
    /// </summary>
    Task<Dictionary<int, bool>> GetBackOfSells(IEnumerable<int> sellFactorIds);
}
