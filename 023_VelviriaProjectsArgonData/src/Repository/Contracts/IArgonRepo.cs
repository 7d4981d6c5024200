using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Exchequer;
using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;

namespace Velviria.Projects.Argon.Data.Repository.Contracts;

public interface IArgonRepo
{
    Task<IEnumerable<BuyFactorDto>> GetAllBuyFactors(SellFactorFindRequest request);
    int GetAllBuyFactorsCount(SellFactorFindRequest request);
    Task<IEnumerable<ArgonSellFactorDto>> GetAllSellFactors(SellFactorFindRequest request);
    int GetAllSellFactorsCount(SellFactorFindRequest request);
    Task<IEnumerable<PaymentDto>> GetPayments(FindRequest request);
    int GetReceivesCount(FindRequest request);
    Task<IEnumerable<ReceiveDto>> GetReceives(FindRequest request);
    Task<IEnumerable<AccAccounts>> GetAccounts();
    Task<IEnumerable<TrCats>> GetCats();
    Task<IEnumerable<FloatGroups>> GetPersonGroups();
    Task<IEnumerable<FloatItems>> GetPersons();
    Task<List<FloatPersons>> GetPersons(IEnumerable<int> floatItemIds);
    Task<FloatPersons?> GetPerson(int personId);
    Task<IEnumerable<MainSaleMali>> GetSaleMalis();
    Task<IEnumerable<TrUnits>> GetUnits();
    Task<IEnumerable<MainUsers>> GetUsers();
    Task<IEnumerable<TrWarehouses>> GetWarehouses();
    Task<IEnumerable<TrServices>> GetServices();
    Task<SettingDto?> GetSettings();
    Task<ArgSettings> InsertSettings(SettingDto setting);
    Task<int?> GetCommissionDocUId(string serial);
    Task<AccDocs?> GetCommissionDoc(string serial);
    int GetAllDocsCount(ArgonDocFindRequest request);
    Task<IEnumerable<DocDto>> GetDocs(ArgonDocFindRequest request);
    Task<IEnumerable<DocDto>> GetDocsAsync();
    Task<IEnumerable<ArgOffsets>> GetOffsets(SellFactorFindRequest req);
    Task<IEnumerable<ArgCollectiveDto>> GetSellCollectiveResult(DateTime fromDate, DateTime toDate);
    Task<IEnumerable<ArgCollectiveDto>> GetBuyCollectiveResult(DateTime fromDate, DateTime toDate);
    Task<IEnumerable<ArgCollectiveDto>> GetOffsetCollectiveResult(DateTime fromDate, DateTime toDate);
}
