using Velviria.Models.Entities;
using Velviria.Modules.Salary.Models.Dtos;

namespace Velviria.Modules.Salary.Data.Repository.Contracts
{
    public interface ISalaryRepository
    {
        Task<List<SalPaySlips>> UpdatePaySlips(List<SalPaySlips> paySlips);
        Task<IEnumerable<SalContracts>> GetContracts(DateTime from, DateTime to);
        Task<SalContracts> GetContract(DateTime from, DateTime to, int personelId);
        Task<int> GetLatestRulingUId();
        int GetLatestShiftUId();
        Task<IEnumerable<ContractDto>> GetPersonelContracts(int personelId);
        Task<IEnumerable<FloatPersons>> GetPersonels();
        Task<IEnumerable<SalRoles>> GetRoles();
        Task<IEnumerable<SalRulings>> GetRulings();
        Task<IEnumerable<SalDefs>> GetSalDefs();
        Task<IEnumerable<ShiftDto>> GetShifts();
        Task<IEnumerable<SalTaxRules>> GetTaxRules();
        Task<IEnumerable<SalWorkPlaces>> GetWorkPlaces();
        Task<IEnumerable<SalWorkshops>> GetWorkshops();
        Task<SalPaySlips> UpdatePaySlip(SalPaySlips paySlip);
        Task<SalPaySlips> InsertPaySlip(SalPaySlips paySlip);
        Task RemovePersonPersonel(int personId);
        Task<SalPersonels> InsertPersonel(SalPersonels personel);
        SalContracts InsertPersonelContract(SalContracts contract);
        Task<SalRoles> InsertRole(SalRoles role);
        Task<SalRulings> InsertRuling(SalRulings ruling);
        Task<SalDefs> InsertSalDef(SalDefs salDef);
        Task<SalShift> InsertShift(SalShift shift);
        Task<SalTaxRules> InsertTaxRule(SalTaxRules taxRule);
        Task<SalWorkPlaces> InsertWorkPlace(SalWorkPlaces workplace);
        Task<SalWorkshops> InsertWorkshop(SalWorkshops workshop);
        Task<SalContracts> UpdateContract(SalContracts contract);
        Task<FloatPersons> UpdatePerson(FloatPersons person);
        Task<SalTaxRules> UpdateTaxRule(SalTaxRules taxRule);
        Task<SalWorkshops> UpdateWorkshop(SalWorkshops workshop);
        Task<IEnumerable<SalPersonelTeraffics>> GetPersonelTeraffics(int personelId);
        Task<SalPersonelTeraffics> InsertPersonelTeraffic(SalPersonelTeraffics teraffic);
    }
}
