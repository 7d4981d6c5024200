using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Accountant;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Libs.Data.Shared.Services.Account.Contracts;

public interface ISharedAccountService
{
    Task<AccDocs?> GetDoc(int docId);
    Task<IEnumerable<FloatGroupAccounts>> GetAllGroupAccounts();
    void RemoveReceiveDoc(int receiveId);
    void RemovePaymentDoc(int paymentId);
    Task<IEnumerable<DocDto>> GetDocs(DocFindRequest request);
    Task<ListResponseBase<AccountDto>> GetRawAccountsWithParent(bool withCode = true);
    Task<IEnumerable<AccTankhah>> GetTankhahItems();
    void RemoveServiceSellDoc(TrServiceFactors serviceFactor);
    AccDocs? GetServiceDoc(int serviceFactorId);
    AccDocs? GetWarehouseDoc(int warehouseFactorId);
    Task<Response<AccDocs>> UpdateWarehouseDoc(TrWarehouseFactors warehouseFactor, AccAccounts warehouseAccount, IEnumerable<FloatDocArticles> floats);
    Task<AccDocs> AddWarehouseFactorDoc(TrWarehouseFactors warehouseFactor, AccAccounts warehouseAccount, IEnumerable<FloatDocArticles> floats);
    void RemoveDoc(AccDocs preDoc);
    Response<AccDocs> RemoveWarehouseFactorDoc(TrWarehouseFactors warehouseFactor);
    Task<AccDocs> AddServiceDoc(TrServiceFactors serviceFactor, AccAccounts sellAccount, IEnumerable<FloatDocArticles> floats);
    Task<Response<AccDocs>> UpdateServiceDoc(TrServiceFactors serviceFactor, AccAccounts sellAccount, IEnumerable<FloatDocArticles> floats);
    Task<AccDocs> AddSellDoc(TrSellFactors sellFactor, AccAccounts sellAccount, IEnumerable<FloatDocArticles> floats, Dictionary<int, double> avgPrices);
    Task<Response<AccDocs>> UpdateSellDoc(TrSellFactors sellFactor, AccAccounts sellAccount, IEnumerable<FloatDocArticles> floats, Dictionary<int, double> avgPrices);
    Task<ListResponseBase<FloatGroupAccounts>> GetFloatGroupAccounts();
    Task<ListResponseBase<FloatItemGroupDto>> GetFloatItemGroupDtos();
    AccDocs? GetDocFromReference(DocReferenceTypes referenceType, int refId);
    AccDocs UpdateDoc(AccDocs doc);
    int GetLatestDocUId(int? saleMaliId = null);
    AccDocs? GetSellDoc(int sellFactorId);
    AccDocs AddDoc(AccDocs doc);
    Task<IEnumerable<AccSelectedAccounts>> GetAllSelectedAccounts();
    AccDocs? GetBackOfBuyDoc(int backOfBuyId);
    Response<AccDocs> RemoveBuyDoc(TrBuyFactors buyFactor);
    AccDocs? GetBuyDoc(int buyFactorId);
    Task<Response<AccDocs>> UpdateBuyDoc(TrBuyFactors buyFactor, AccAccounts buyAccount, IEnumerable<FloatDocArticles> floats);
    Task RemoveDocs(IEnumerable<int> docIds);
    Response<AccDocs> RemoveSellDoc(TrSellFactors sellFactor);
    Task<AccDocs> AddBuyDoc(TrBuyFactors buyFactor, AccAccounts buyAccount, IEnumerable<FloatDocArticles> floats);
    Task<AccDocs> AddBackOfBuyDoc(TrBackOfBuys factor, AccAccounts account, List<FloatDocArticles> floats);
    Task<Response<AccDocs>> UpdateBackOfBuyDoc(TrBackOfBuys backOfBuy, AccAccounts account, IEnumerable<FloatDocArticles> floats);
    Task<List<AccountRemainDto>> GetAccountRemain(AccFindRequest accFindRequest);
    Response<AccAccounts> GetSelectedAccount(SelectedAccountTypes accountType);
}
