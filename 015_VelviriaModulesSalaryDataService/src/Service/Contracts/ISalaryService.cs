using Velviria.Models.Entities;
using Velviria.Modules.Salary.Data.Models.Dtos;
using Velviria.Modules.Salary.Models.Dtos;

namespace Velviria.Modules.Salary.Data.Service.Contracts
{
    public interface ISalaryService
    {
        Task<List<SalPaySlips>> FinilizePaySlips(List<SalPaySlips> payslips);
        Task<List<ContractDto>> GetContracts(DateTime from, DateTime to);
        Task<ContractDto> GetContract(DateTime from, DateTime to, int personelId);
        Task<int> GetLatestRulingUId();
        int GetLatestShiftUId();
        Task<IEnumerable<ContractDto>> GetPersonelContracts(int personelId);
        Task<IEnumerable<FloatPersons>> GetPersonels();
        Task<IEnumerable<RoleDto>> GetRoles();
        Task<IEnumerable<SalRulings>> GetRulings();
        Task<IEnumerable<SalDefs>> GetSalDefs();
        Task<IEnumerable<ShiftDto>> GetShifts();
        Task<IEnumerable<TaxRuleDto>> GetTaxRules();
        Task<IEnumerable<SalWorkPlaces>> GetWorkPlaces();
        Task<IEnumerable<WorkshopDto>> GetWorkshops();
        Task<SalPaySlips> InsertOrUpdatePaySlip(SalPaySlips paySlip);
        Task<SalPersonels> InsertOrUpdatePersonel(SalPersonels personel, int personId);
        Task<SalPersonels> InsertPersonel(SalPersonels personel);
        SalContracts InsertPersonelContract(SalContracts contract);
        Task<SalRoles> InsertRole(SalRoles role);
        Task<SalRulings> InsertRuling(SalRulings ruling);
        Task<SalDefs> InsertSalaryDef(SalDefs salDef);
        Task<SalShift> InsertShift(SalShift shift);
        Task<SalTaxRules> InsertTaxRule(SalTaxRules taxRule);
        Task<SalWorkPlaces> InsertWorkPlace(SalWorkPlaces workplace);
        Task<SalWorkshops> InsertWorkshop(SalWorkshops workshop);
        Task<SalContracts> UpdateContract(SalContracts editedContract);
        Task<FloatPersons> UpdatePerson(FloatPersons person);
        Task<SalTaxRules> UpdateTaxRule(SalTaxRules editedTaxRule);
        Task<SalWorkshops> UpdateWorkshop(SalWorkshops editedWorkshop);
        Task<IEnumerable<SalPersonelTeraffics>> GetPersonelTeraffics(int personelId);
        Task<SalPersonelTeraffics> InsertPersonelTeraffic(SalPersonelTeraffics teraffic);
    }
}
