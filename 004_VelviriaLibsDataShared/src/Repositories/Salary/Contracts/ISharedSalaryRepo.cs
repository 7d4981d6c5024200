/*
 * Declares the async data operations for salary records: reading whole sets of roles, workplaces,
 * definitions, shifts and personnel, adding single personnel, workplace and role rows, and
 * removing a person's personnel rows.
 */
using Velviria.Models.Entities;
using Velviria.Models.Dtos;

namespace Velviria.Libs.Data.Shared.Repositories.Salary.Contracts
{
    public interface ISharedSalaryRepo
    {
        Task<IEnumerable<SalRoles>> GetRoles();
        Task RemovePersonPersonel(int personId);
        Task<SalPersonels> InsertPersonel(SalPersonels personel);
        Task<SalWorkPlaces> InsertWorkPlace(SalWorkPlaces workplace);
        Task<IEnumerable<SalWorkPlaces>> GetWorkPlaces();
        Task<IEnumerable<SalDefs>> GetSalDefs();
        Task<IEnumerable<SalShift>> GetShifts();
        Task<SalRoles> InsertRole(SalRoles role);
        Task<List<SalPersonels>> GetPersonels();
    }

}
