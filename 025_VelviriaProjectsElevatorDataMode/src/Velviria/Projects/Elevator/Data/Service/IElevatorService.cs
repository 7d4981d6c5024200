using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Models.Inputs;

namespace Velviria.Projects.Elevator.Data.Service
{
    public interface IElevatorService
    {
        List<AccDocReferences> GenerateSellFactors(List<ServiceItemDto> serviceItems, DateTime date);
        Task<AccDocs> GenerateServiceDoc(ElService newService);
        Task<IEnumerable<ElContract>> GetCustomerContracts(int id);
        Task<IEnumerable<DeviceDto>> GetCustomerDevices(int id);
        Task<List<ElServiceArticles>> GetCustomerServiceArticles(int customerId);
        Task<List<InsuranceDto>> GetDeviceInsurances(int deviceId);
        Task<List<FloatPersons>> GetFullPersons();
        Task<List<ElServiceArticles>> GetLatestServiceArticles(List<int> personIds, DateTime date);
        Task<int> GetNextServiceUId();
        Task<Dictionary<int, List<DateRange>>> GetPersonContractDates();
        Task<List<ElContract>> GetPersonContracts(List<int> contractIds);
        Task<List<DeviceDto>> GetPersonDevices(List<int> personIds);
        Task<List<NumericDto<ElPersonGroup>>> GetPersonGroups();
        Task<List<FloatPersons>> GetPersons();
        List<FloatPersons> GetPersons(int groupId);
        Task<List<NumericDto<ElServiceman>>> GetServicemen();
        Task<IEnumerable<ElPersonGroup>> GetSimplePersonGroups();
        Task<IEnumerable<ElServiceman>> GetSimpleServicemen();
        Task<List<FloatPersons>> GetWithoutGroupPersons();
        Task<ElContract> InsertContract(ElContract contract);
        Task<ElPersonDevice> InsertDevice(ElPersonDevice device);
        Task<ElDeviceInsurance> InsertInsurance(ElDeviceInsurance insurance);
        Task<ElPersonGroup> InsertPersonGroup(ElPersonGroup group);
        Task<ElServiceman> InsertServiceman(ElServiceman serviceman);
        Task<ElContract> UpdateContract(ElContract editedContract);
        Task<ElPersonDevice> UpdateDevice(ElPersonDevice editedDevice);
        Task<ElDeviceInsurance> UpdateInsurance(ElDeviceInsurance editedInsurance);
        Task<ElPersonGroup> UpdatePersonGroup(ElPersonGroup editedGroup);
        Task<ElService> InsertService(ElService newService);
        Task<List<ServiceListDto>> GetServiceList(ServiceFindRequest request);
        Task<ElService> GetService(int serviceId);
        Task<ElService> UpdateService(ElService elService);
        Task<ElServiceArticles> UpdateServiceArticle(ElServiceArticles serviceArticle);
        TrSellFactors GenerateSellFactor(ServiceItemDto serviceItem, DateTime date, List<AccSelectedAccounts> selectedAccounts, List<TrCats> cats);
        Task<ElService> UpdateService(ElService mainService, Dictionary<int, int?> serviceItemFactors);
        Task<List<FloatPersons>> GetUndoneCustomers(DateTime date);
        Task<List<FloatPersons>> GetAllPersons();
        Task<IEnumerable<CustomerDto>> GetCustomers();
        Task<List<int>> GetCustomerIdsInPlan(DateTime date);
        Task AddCustomerToPlan(int id, DateTime date);
        Task RemoveCustomerFromPlan(int id, DateTime date);
        Task<List<ServicePlanDto>> GetReservedPlans(int id);
        Task<IEnumerable<DocArticleDto>> GetLedgerArticles(DocFindRequest request);
        Task<int> GetNextRepairUId();
        Task<IEnumerable<ElRepairUnit>> GetRepairUnits();
        Task<IEnumerable<ElRepairReason>> GetRepairReasons();
        Task<IEnumerable<RepairDto>> GetRecentRepairs(int personId);
        Task<ElRepairReason> InsertRepairReason(ElRepairReason reason);
        Task<ElRepairUnit> InsertRepairUnit(ElRepairUnit unit);
        Task<ElRepair> UpdateRepair(ElRepair repair);
        Task<ElRepair> InsertRepair(ElRepair repair);
        Task<IEnumerable<RepairDto>> GetRepairs(ServiceFindRequest req);
        Task<TrSellFactors> GetSellFactor(int? sellFactorId);
        Task<FloatPersons> GetPerson(int id);
        Task<IEnumerable<FloatGroups>> GetFloatGroups();
        Task<List<int>> GetCustomersThatHasServiceInDate(DateTime date, IEnumerable<int> customerIds);
        Task<IEnumerable<ContractDto>> GetContracts(DateTime startDate, DateTime endDate);
        Task<IEnumerable<SellListDto>> GetSellFactorList(SellFactorFindRequest req);
        Task<IEnumerable<FullPersonDto>> GetCustomersWithDetails(CustomerFindRequest req);
        int GetAllPersonsCount(CustomerFindRequest request);
        Task<List<ServicemanReportDto>> GetServicemanReport(ServiceFindRequest request);
    }
}
