using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;

namespace Velviria.Modules.Trade.Data.Service.Contracts;

/// <summary>
/// Purchase side of trading: buy requests, buy invoices and returns of purchases.
/// </summary>
public interface IBuyService
{
    #region BUY_REQUEST

    /// <summary>
    /// Gets latest buy request UId
    /// </summary>
    int GetLatestBuyRequestUId();
    /// <summary>
    /// inserts new buy request into database
    /// </summary>
    /// <param name="request"></param>
    TrBuyRequests InsertBuyRequest(TrBuyRequests request);

    /// <summary>
    /// Gets list of buy requests
    /// </summary>
    IQueryable<BuyRequestDto> GetBuyRequests();

    /// <summary>
    /// sets buy request results in database
    /// </summary>
    /// <param name="requestReults">request results</param>
    /// <param name="updatedArticles">buy request articles which buyed count were changed after results</param>
    void SetRequestResults(List<TrBuyRequestResults> requestReults, List<TrBuyRequestArticles> updatedArticles);

    /// <summary>
    /// gets request results of a buy request
    /// </summary>
    /// <param name="requestId">id of buy request that results requested for </param>
    List<BuyRequestResultDto> GetBuyRequestResults(int requestId);

    /// <summary>
    /// Gets request articles of a buy request
    /// </summary>
    /// <param name="requestId">id of buy request that articles requested for </param>
    IEnumerable<TrBuyRequestArticles> GetRequestArticles(int requestId);
    #endregion

    #region BUY_FACTOR

    /// <summary>
    /// gets a list of all buy factors in the system
    /// </summary>
    IEnumerable<BuyFactorDto> GetAllBuyFactors();

    /// <summary>
    /// Update the given factor
    /// </summary>
    /// <param name="editedFactor">edited buy factor</param>
    TrBuyFactors UpdateBuyFactor(TrBuyFactors editedFactor);

    /// <summary>
    /// indicates if the given buy factor, is created from a buy request
    /// </summary>
    /// <param name="buyFactorUId">buy factor unic id</param>
    bool IsFromRequest(int buyFactorUId);

    /// <summary>
    /// completly remove a buy factor by the given factor
    /// </summary>
    /// <param name="buyFactor">buy factor object for remove</param>
    void RemoveBuyFactor(TrBuyFactors buyFactor);

    /// <summary>
    /// Update buy request results by the given request
    /// </summary>
    /// <param name="uId">buy request unic id that buy results needed for updating</param>
    void UpdateRequestResults(int uId);

    /// <summary>
    /// Gets buy factor articles
    /// </summary>
    Task<IEnumerable<TrBuyFactorArticles>> GetBuyFactorArticles(int factorUId);
    /// <summary>
    /// Inserts a new buy factor in database
    /// </summary>
    /// <param name="buyFactor">new buy factor</param>
    /// <returns>inserted buy factor</returns>
    TrBuyFactors InsertBuyFactor(TrBuyFactors buyFactor);

    /// <summary>
    /// Gets latest Buy factor unid for the current fiscal year
    /// </summary>
    int GetLatestBuyFactorUId();
    #endregion

    #region BUY_BACK
    /// <summary>
    /// Inserts a new back of buy factor in database
    /// </summary>
    /// <param name="factor">new back of buy factor</param>
    /// <returns>inserted buy factor</returns>
    TrBackOfBuys InsertBackOfBuy(TrBackOfBuys factor);
    /// <summary>
    /// Update a back of buy factor in database
    /// </summary>
    /// <param name="editedFactor">edited back of buy factor</param>
    /// <returns>updated back of buy factor</returns>
    TrBackOfBuys UpdateBackOfBuyFactor(TrBackOfBuys editedFactor);

    /// <summary>
    /// Gets latest Back of Buy factor unid for the current fiscal year
    /// </summary>
    int GetLatestBackOfBuyUId();
    /// <summary>
    /// Gets all back of buys
    /// </summary>
    IEnumerable<BackOfBuyDto> GetAllBackOfBuys();
    /// <summary>
    /// completly remove a back of a buy factor by the given factor
    /// </summary>
    /// <param name="backOfBuy">back of buy factor object for remove</param>
    void RemoveBackOfBuy(TrBackOfBuys backOfBuy);
    /// <summary>
    /// Gives the total row count for the same filter that GetAllBuyFactors takes, so paging can
    /// show a total.
    /// </summary>
    int GetAllBuyFactorsCount(SellFactorFindRequest filterRequest);
    /// <summary>
    /// Uses the sell invoice filter type for buy invoices as well.
    /// </summary>
    Task<IEnumerable<BuyFactorDto>> GetAllBuyFactors(SellFactorFindRequest filterRequest);
    /// <summary>
    /// Saves a batch of buy invoices and returns them as stored.
    /// </summary>
    Task<IEnumerable<TrBuyFactors>> UpdateBuyFactors(IEnumerable<TrBuyFactors> enumerable);
    /// <summary>
    /// Renumbers buy invoices; each flag picks whether the formal or the informal numbering is
    /// rebuilt.
    /// </summary>
    Task ReOrderFactors(bool formal, bool informal);
    /// <summary>
    /// Tells whether a formal number lower than the given one is already in use, before a new
    /// formal number is handed out.
    /// </summary>
    Task<bool> HasFormalUIdBefore(int formalUId);
    /// <summary>
    /// Latest formal invoice number, which is numbered apart from the ordinary UId.
    /// </summary>
    int GetLatestFormalFactorUId();
    /// <summary>
    /// Returns null when the buy invoice has no float group.
    /// </summary>
    Task<int?> GetBuyFactorFloatGroupId(int id);
    #endregion
}
