using Velviria.Models.Entities;
using Velviria.Projects.Zalviro.Data.Models.Dto;

namespace Velviria.Projects.Zalviro.Data.Service
{
    public interface IZalviroService
    {
        Task<Dictionary<string, int>> GetProducts(List<ExcelProductDto> excelProducts);
        List<ExcelFactorDto> ImportExcelSellFactors(string filePath);
        Task<Dictionary<int, string>> GetPersons(List<ExcelPersonDto> excelPersons);
        Task<List<TrServiceFactors>> GenerateServiceFactors(List<ExcelFactorDto> excelItems, Dictionary<string, int> products, Dictionary<int, string> persons, List<AccSelectedAccounts> selectedAccounts);
        Task<List<TrSellFactors>> GenerateSellFactors(List<ExcelFactorDto> excelItems, Dictionary<string, int> products, Dictionary<int, string> persons, List<AccSelectedAccounts> selectedAccounts, List<TrCats> cats);
        bool IsValidJson(string strInput);
        Task<List<TrSellFactors>> InsertSellFactors(List<TrSellFactors> sellFactors);
        Task InsertSellServiceFactors(List<TrSellFactors> sellFactors, List<TrServiceFactors> serviceFactors);
        Task<List<TrServiceFactors>> InsertServiceFactors(List<TrServiceFactors> serviceFactors);
    }
}
