/*
 * Implements the salary repository over one injected Entity Framework DatabaseContext. Each read
 * loads a whole table into memory with no filtering or paging, and the personnel read also
 * eager-loads each row's FloatPerson and that person's FloatItem. Each insert or removal calls
 * SaveChangesAsync at once, and that save also writes any other changes already tracked by the
 * shared context.
 */
using System.Linq;
using Velviria.Models.Entities;
using Velviria.Libs.Data.Shared.Repositories.Salary.Contracts;
using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;

namespace Velviria.Libs.Data.Shared.Repositories.Salary;


public class SharedSalaryRepo : ISharedSalaryRepo
{
    private readonly DatabaseContext context;
    #region Constructor
    public SharedSalaryRepo(DatabaseContext context)
    {
        this.context = context;
    } 
    #endregion
    /// <summary>
    /// get roles
    /// </summary>
    /// <returns></returns>
    public async Task<IEnumerable<SalRoles>> GetRoles()
        => await context.Set<SalRoles>().ToListAsync();


    /// <summary>
    /// Deletes every personnel row whose FloatPersonId equals personId. The rows are loaded first
    /// so the context tracks them for RemoveRange; if none match, the empty range removes nothing.
    /// </summary>
    public async Task RemovePersonPersonel(int personId)
    {
        List<SalPersonels> personels = await context.Set<SalPersonels>().Where(a => a.FloatPersonId == personId).ToListAsync();

        context.Set<SalPersonels>().RemoveRange(personels);

        await context.SaveChangesAsync();

    }

    public async Task<SalPersonels> InsertPersonel(SalPersonels personel)
    {
        // The same instance passed in is returned, and after the save the context has set
        // store-generated values such as keys on it.
        await context.Set<SalPersonels>().AddAsync(personel);
        await context.SaveChangesAsync();

        return personel;

    }

    public async Task<SalWorkPlaces> InsertWorkPlace(SalWorkPlaces workplace)
    {
        await context.Set<SalWorkPlaces>().AddAsync(workplace);
        await context.SaveChangesAsync();

        return workplace;
    }

    public async Task<IEnumerable<SalWorkPlaces>> GetWorkPlaces()
        => await context.Set<SalWorkPlaces>().ToListAsync();

    public async Task<IEnumerable<SalDefs>> GetSalDefs()
      => await context.Set<SalDefs>().ToListAsync();

    public async Task<IEnumerable<SalShift>> GetShifts()
    => await context.SalShifts.ToListAsync();

    /// <summary>
    /// Insert Salary Role
    /// </summary>
    /// <param name="role">role to add</param>
    /// <returns>inserted Role</returns>
    public async Task<SalRoles> InsertRole(SalRoles role)
    {
        await context.Set<SalRoles>().AddAsync(role);
        await context.SaveChangesAsync();

        return role;

    }
    /// <summary>
    /// get salary personels list
    /// </summary>
    /// <returns></returns>
    public async Task<List<SalPersonels>> GetPersonels() => await context.Set<SalPersonels>().Include(a => a.FloatPerson).ThenInclude(a=>a.FloatItem).ToListAsync();


}
