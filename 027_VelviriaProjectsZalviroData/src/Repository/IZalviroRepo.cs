using Velviria.Models.Entities;

namespace Velviria.Projects.Zalviro.Data.Repository;

public interface IZalviroRepo
{
    Task<int> GetDefaultServiceAccountId();
    Task<int> GetLatestDocUId();
    Task<int> GetLatestFormalFactorUId();
    Task<int> GetLatestPersonUId();
    Task<int> GetLatestProductUId();
    Task<int> GetLatestServiceFactorUId();
    Task<int> GetLatestServiceUId();
    Task<KeyValuePair<int, string>> GetOutsourceService();
    Task<Dictionary<int, string>> GetPersons();
    Task<Dictionary<int, string>> GetProducts();
    Task<Dictionary<int, List<DateTime>>> GetCustomerSellFactorDates();
    Task<Dictionary<int, int>> GetServiceAccounts();
    Task<List<string>> GetServiceFactorSerials();
    Task<Dictionary<int, string>> GetServices();
    Task<Dictionary<int, string>> GetUnits();
    Task<List<FloatPersons>> InsertPersons(List<FloatPersons> persons);
    Task<List<TrProducts>> InsertProducts(List<TrProducts> newProducts);
    Task<List<TrSellFactors>> InsertSellFactors(List<TrSellFactors> sellFactors);
    Task InsertSellServiceFactors(List<TrSellServiceFactors> result);
    Task<List<TrServiceFactors>> InsertServiceFactors(List<TrServiceFactors> serviceFactors);
    Task<List<TrServices>> InsertServices(List<TrServices> newServices);
}
