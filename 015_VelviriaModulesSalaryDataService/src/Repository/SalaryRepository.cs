using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Modules.Salary.Data.Repository.Contracts;
using Velviria.Modules.Salary.Models.Dtos;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Modules.Salary.Data.Repository
{
    public class SalaryRepository : ISalaryRepository
    {
        private readonly DatabaseContext context;

        public SalaryRepository(DatabaseContext context)
        {
            this.context = context;
        }

        // Contracts touching the period, day by day and both ends included, with the pay slips
        // that fall in the same period.
        IQueryable<SalContracts> ContractsOf(DateTime from, DateTime to)
        {
            return context.Set<SalContracts>()
                .Where(a => a.FromDate.Date <= to.Date && a.UntilDate.Date >= from.Date)
                .Include(a => a.Personel).ThenInclude(a => a.FloatPerson).ThenInclude(a => a.FloatItem)
                .Include(a => a.SalDef)
                .Include(a => a.PaySlips.Where(p => p.FromDate.Date <= to.Date && p.UntilDate.Date >= from.Date)).ThenInclude(a => a.SalDef)
                .AsSplitQuery();
        }

        public async Task<IEnumerable<SalContracts>> GetContracts(DateTime from, DateTime to)
        {
            return await ContractsOf(from, to).OrderBy(a => a.PersonelId).ToListAsync();
        }

        public async Task<SalContracts> GetContract(DateTime from, DateTime to, int personelId)
        {
            return await ContractsOf(from, to).FirstOrDefaultAsync(a => a.PersonelId == personelId);
        }

        public async Task<IEnumerable<ContractDto>> GetPersonelContracts(int personelId)
        {
            return await context.Set<SalContracts>()
                .Where(a => a.PersonelId == personelId)
                .Include(a => a.SalDef)
                .Include(a => a.Ruling).ThenInclude(a => a.SalDef)
                .Include(a => a.Shift)
                .OrderBy(a => a.FromDate)
                .Select(a => new ContractDto { Contract = a })
                .ToListAsync();
        }

        public async Task<int> GetLatestRulingUId()
        {
            return (await context.Set<SalRulings>().MaxAsync(a => (int?)a.UId) ?? 0) + 1;
        }

        public int GetLatestShiftUId()
        {
            return (context.SalShifts.Max(a => (int?)a.UId) ?? 0) + 1;
        }

        public async Task<IEnumerable<FloatPersons>> GetPersonels()
        {
            return await context.Set<FloatPersons>()
                .Include(a => a.FloatItem)
                .Include(a => a.Personels).ThenInclude(a => a.WorkPlace)
                .AsSplitQuery()
                .ToListAsync();
        }

        public async Task<IEnumerable<SalRoles>> GetRoles() => await context.SalRoles.ToListAsync();

        public async Task<IEnumerable<SalRulings>> GetRulings() => await context.Set<SalRulings>().Include(a => a.SalDef).OrderBy(a => a.UId).ToListAsync();

        public async Task<IEnumerable<SalDefs>> GetSalDefs() => await context.SalDefs.ToListAsync();

        public async Task<IEnumerable<ShiftDto>> GetShifts() => await context.SalShifts.OrderBy(a => a.UId).Select(a => new ShiftDto { Shift = a }).ToListAsync();

        // Only active brackets take part; the bounds are whole amounts, so they order in SQL.
        public async Task<IEnumerable<SalTaxRules>> GetTaxRules() => await context.SalTaxRules.Where(a => a.IsActive).OrderBy(a => a.FromSalary).ToListAsync();

        public async Task<IEnumerable<SalWorkPlaces>> GetWorkPlaces() => await context.SalWorkPlaces.ToListAsync();

        public async Task<IEnumerable<SalWorkshops>> GetWorkshops() => await context.SalWorkshops.ToListAsync();

        public async Task<SalPaySlips> InsertPaySlip(SalPaySlips paySlip)
        {
            context.Attach(paySlip);
            await context.SaveChangesAsync();
            return paySlip;
        }

        public async Task<SalPaySlips> UpdatePaySlip(SalPaySlips paySlip)
        {
            context.SalPaySlips.Update(paySlip);
            await context.SaveChangesAsync();
            return paySlip;
        }

        public async Task<List<SalPaySlips>> UpdatePaySlips(List<SalPaySlips> paySlips)
        {
            context.SalPaySlips.UpdateRange(paySlips);
            await context.SaveChangesAsync();
            return paySlips;
        }

        public async Task RemovePersonPersonel(int personId)
        {
            context.SalPersonels.RemoveRange(await context.SalPersonels.Where(a => a.FloatPersonId == personId).ToListAsync());
            await context.SaveChangesAsync();
        }

        public async Task<SalPersonels> InsertPersonel(SalPersonels personel)
        {
            context.Attach(personel);
            await context.SaveChangesAsync();
            return personel;
        }

        public SalContracts InsertPersonelContract(SalContracts contract)
        {
            // The ruling and shift are existing rows; the contract and its own salary definition
            // are new.
            context.Attach(contract);
            context.SaveChanges();
            return contract;
        }

        public async Task<SalRoles> InsertRole(SalRoles role) => await Insert(role);

        public async Task<SalRulings> InsertRuling(SalRulings ruling) => await Insert(ruling);

        public async Task<SalDefs> InsertSalDef(SalDefs salDef) => await Insert(salDef);

        public async Task<SalShift> InsertShift(SalShift shift) => await Insert(shift);

        public async Task<SalTaxRules> InsertTaxRule(SalTaxRules taxRule)
        {
            // A bracket added from the dialog takes part at once.
            taxRule.IsActive = true;
            return await Insert(taxRule);
        }

        public async Task<SalWorkPlaces> InsertWorkPlace(SalWorkPlaces workplace) => await Insert(workplace);

        public async Task<SalWorkshops> InsertWorkshop(SalWorkshops workshop) => await Insert(workshop);

        public async Task<SalContracts> UpdateContract(SalContracts contract) => await Update(contract);

        public async Task<FloatPersons> UpdatePerson(FloatPersons person)
        {
            // The person keeps only the payroll records it carries; records dropped from its list
            // are removed, except one that a new record replaces: that record takes the new one's
            // values and stays, so the contracts pointing at it keep it.
            var keep = person.Personels?.Where(a => a.Id > 0).Select(a => a.Id).ToList() ?? new List<int>();
            var dropped = await context.SalPersonels.Where(a => a.FloatPersonId == person.Id && !keep.Contains(a.Id)).ToListAsync();
            var added = person.Personels?.FirstOrDefault(a => a.Id == 0);
            if (added != null && dropped.Count > 0)
            {
                (added.Id, added.FloatPersonId) = (dropped[0].Id, person.Id);
                person.Personels.Remove(added);
                person.Personels.Add(dropped[0]);
                context.Entry(dropped[0]).CurrentValues.SetValues(added);
                dropped.RemoveAt(0);
            }
            context.SalPersonels.RemoveRange(dropped);
            return await Update(person);
        }

        public async Task<SalTaxRules> UpdateTaxRule(SalTaxRules taxRule) => await Update(taxRule);

        public async Task<SalWorkshops> UpdateWorkshop(SalWorkshops workshop) => await Update(workshop);

        // One personnel's attendance rows with their shift, oldest entry first. They are put in
        // order after loading, as SQLite (the tests' stand-in) cannot order by a time of day.
        public async Task<IEnumerable<SalPersonelTeraffics>> GetPersonelTeraffics(int personelId)
        {
            return (await context.Set<SalPersonelTeraffics>()
                .Where(a => a.PersonelId == personelId)
                .Include(a => a.Shift)
                .ToListAsync())
                .OrderBy(a => a.EntryDate).ThenBy(a => a.EntryTime)
                .ToList();
        }

        public async Task<SalPersonelTeraffics> InsertPersonelTeraffic(SalPersonelTeraffics teraffic) => await Insert(teraffic);

        async Task<T> Insert<T>(T entity) where T : class
        {
            await context.Set<T>().AddAsync(entity);
            await context.SaveChangesAsync();
            return entity;
        }

        async Task<T> Update<T>(T entity) where T : class
        {
            context.Set<T>().Update(entity);
            await context.SaveChangesAsync();
            return entity;
        }
    }
}
