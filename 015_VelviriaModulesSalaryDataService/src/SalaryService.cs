/*
 * Service layer over ISalaryRepository for salary data: contracts, roles, rulings, shifts, tax
 * rules, workplaces, workshops, personnel, pay slips and personnel traffic entries. Most methods
 * pass their arguments to the repository and return its result unchanged. A few wrap entities in
 * DTOs, number rows, choose insert or update, or run two repository calls in sequence. The
 * repository given to the constructor is the only state, and every method shares it.
 */
using System;
using System.Linq;
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velviria.Modules.Salary.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Salary.Data.Repository.Contracts;
using Velviria.Modules.Salary.Data.Models.Dtos;
using Velviria.Modules.Salary.Data.Service.Contracts;

namespace Velviria.Modules.Salary.Data.Service
{
    public class SalaryService : ISalaryService
    {
        /// <summary>
        /// The single dependency. Every method reads or writes through it, and the service keeps no
        /// cache or other state.
        /// </summary>
        private readonly ISalaryRepository salaryRepository;

        public SalaryService(ISalaryRepository salaryRepository)
        {
            this.salaryRepository = salaryRepository;
        }

        /// <summary>
        /// Sets every pay slip to status Submitted in memory before saving them all in one repository call.
        /// The passed objects keep status Submitted even when the save fails. An empty list still goes to
        /// the repository.
        /// </summary>
        public async Task<List<SalPaySlips>> FinilizePaySlips(List<SalPaySlips> payslips)
        {
            payslips.ForEach(a =>
            {
                a.Status = PaySlipStatuses.Submitted;
            });
            return await salaryRepository.UpdatePaySlips(payslips);
        }

        public async Task<List<ContractDto>> GetContracts(DateTime from, DateTime to)
        {
            // Each entity becomes a ContractDto with only Contract set. ToList runs the projection
            // once, when the call is made.
            return (await salaryRepository.GetContracts(from, to)).Select(a => new ContractDto { Contract = a }).ToList();
        }

        public async Task<ContractDto> GetContract(DateTime from, DateTime to, int personelId)
        {
            // The repository result is wrapped even when it is null, so a caller can get a
            // ContractDto whose Contract is null, but never a null DTO.
            var result = await salaryRepository.GetContract(from, to, personelId);
            return new ContractDto
            {
                Contract = result
            };
        }

        /// <summary>
        /// The repository task is returned without awaiting, so any fault surfaces only when the
        /// caller awaits it.
        /// </summary>
        public Task<int> GetLatestRulingUId()
        {
            return salaryRepository.GetLatestRulingUId();
        }

        public int GetLatestShiftUId()
        {
            return salaryRepository.GetLatestShiftUId();
        }
        public async Task<IEnumerable<ContractDto>> GetPersonelContracts(int personelId)
        {
            return await salaryRepository.GetPersonelContracts(personelId);
        }

        public async Task<IEnumerable<FloatPersons>> GetPersonels()
        {
            return await salaryRepository.GetPersonels();
        }

        public async Task<IEnumerable<RoleDto>> GetRoles()
        {
            // No ToList here, so the Select is lazy: each RoleDto is built during enumeration, and
            // enumerating twice creates new DTO objects.
            return (await salaryRepository.GetRoles()).Select(a => new RoleDto { Role = a });
        }

        public async Task<IEnumerable<SalRulings>> GetRulings()
        {
            return await salaryRepository.GetRulings();
        }

        public async Task<IEnumerable<SalDefs>> GetSalDefs()
        {
            return await salaryRepository.GetSalDefs();
        }

        public async Task<IEnumerable<ShiftDto>> GetShifts()
        {
            return await salaryRepository.GetShifts();
        }

        public async Task<IEnumerable<TaxRuleDto>> GetTaxRules()
        {
            // Row is 1-based, because the zero-based index i is pre-incremented: the first rule
            // gets Row 1, the second Row 2, following the order the repository returns. The list
            // is built once here.
            return (await salaryRepository.GetTaxRules()).Select((a, i) => new TaxRuleDto { TaxRule = a, Row = ++i }).ToList();
        }

        public async Task<IEnumerable<SalWorkPlaces>> GetWorkPlaces()
        {
            return await salaryRepository.GetWorkPlaces();
        }

        public async Task<IEnumerable<WorkshopDto>> GetWorkshops()
        {
            // Rows are numbered 1-based as in GetTaxRules, but the sequence stays lazy, so each
            // enumeration creates new WorkshopDto objects with the numbering applied again.
            return (await salaryRepository.GetWorkshops()).Select((a, i) => new WorkshopDto { Workshop = a, Row = ++i });
        }

        public async Task<SalPaySlips> InsertOrUpdatePaySlip(SalPaySlips paySlip)
        {
            // An Id above zero is treated as an existing slip and updated, while zero or a
            // negative Id is inserted. For example, Id 5 goes to UpdatePaySlip and Id 0 goes to
            // InsertPaySlip.
            return paySlip.Id > 0 ? await salaryRepository.UpdatePaySlip(paySlip) : await salaryRepository.InsertPaySlip(paySlip);
        }

        public async Task<SalPersonels> InsertOrUpdatePersonel(SalPersonels personel, int personId)
        {
            // The removal keyed by personId completes before the insert starts. The personel
            // argument always goes to InsertPersonel, never to an update call, despite the method
            // name.
            await salaryRepository.RemovePersonPersonel(personId);
            return await salaryRepository.InsertPersonel(personel);
        }

        public async Task<SalPersonels> InsertPersonel(SalPersonels personel)
        {
            return await salaryRepository.InsertPersonel(personel);
        }

        /// <summary>
        /// Synchronous, unlike most members, so the caller blocks until the repository returns.
        /// </summary>
        public SalContracts InsertPersonelContract(SalContracts contract)
        {
            return salaryRepository.InsertPersonelContract(contract);
        }

        public async Task<SalRoles> InsertRole(SalRoles role)
        {
            return await salaryRepository.InsertRole(role);
        }

        public async Task<SalRulings> InsertRuling(SalRulings ruling)
        {
            return await salaryRepository.InsertRuling(ruling);
        }

        public async Task<SalDefs> InsertSalaryDef(SalDefs salDef)
        {
            // The service name InsertSalaryDef maps to the repository's InsertSalDef.
            return await salaryRepository.InsertSalDef(salDef);
        }

        public async Task<SalShift> InsertShift(SalShift shift)
        {
            return await salaryRepository.InsertShift(shift);
        }

        public async Task<SalTaxRules> InsertTaxRule(SalTaxRules taxRule)
        {
            return await salaryRepository.InsertTaxRule(taxRule);
        }

        public async Task<SalWorkPlaces> InsertWorkPlace(SalWorkPlaces workplace)
        {
            return await salaryRepository.InsertWorkPlace(workplace);
        }

        public async Task<SalWorkshops> InsertWorkshop(SalWorkshops workshop)
        {
            return await salaryRepository.InsertWorkshop(workshop);
        }

        public async Task<SalContracts> UpdateContract(SalContracts editedContract)
        {
            // The update methods pass the edited entity straight through. No status or field is
            // changed here, unlike FinilizePaySlips.
            return await salaryRepository.UpdateContract(editedContract);
        }

        public async Task<FloatPersons> UpdatePerson(FloatPersons person)
        {
            return await salaryRepository.UpdatePerson(person);
        }

        public async Task<SalTaxRules> UpdateTaxRule(SalTaxRules editedTaxRule)
        {
            return await salaryRepository.UpdateTaxRule(editedTaxRule);
        }

        public async Task<SalWorkshops> UpdateWorkshop(SalWorkshops editedWorkshop)
        {
            return await salaryRepository.UpdateWorkshop(editedWorkshop);
        }

        public async Task<IEnumerable<SalPersonelTeraffics>> GetPersonelTeraffics(int personelId)
        {
            // Returns whatever sequence the repository gives for the personel id, with no wrapping
            // or row numbering.
            return await salaryRepository.GetPersonelTeraffics(personelId);
        }

        public async Task<SalPersonelTeraffics> InsertPersonelTeraffic(SalPersonelTeraffics teraffic)
        {
            return await salaryRepository.InsertPersonelTeraffic(teraffic);
        }
    }
}
