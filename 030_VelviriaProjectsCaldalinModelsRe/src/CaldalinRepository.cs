/*
 * Adds, lists and removes charge records and lists their linked persons through one EF Core
 * context, with each write saved at once. Charge reads return only rows whose SaleMaliId matches
 * ConstValues.SaleMali.Id.
 */
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared;
using Velviria.Models.Entities;
using Velviria.Projects.Caldalin.Models.Dtos;
using Velviria.Projects.Caldalin.Models.Repository.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Projects.Caldalin.Models.Repository;
public class CaldalinRepository : ICaldalinRepository
{
    private readonly DatabaseContext context;
    public CaldalinRepository(DatabaseContext context)
    {
        this.context = context;
    }

    public async Task<CaldalinCharge> AddCharge(CaldalinCharge charge)
    {
        await context.Set<CaldalinCharge>().AddAsync(charge);
        // Saving here also commits any other pending changes tracked by the same context.
        await context.SaveChangesAsync();
        return charge;
    }

    /// <summary>
    /// AsSplitQuery sends a separate SQL query for each Include, so the Persons collection doesn't
    /// multiply the joined rows. Each loaded charge is wrapped in a new DTO.
    /// </summary>
    public async Task<IEnumerable<CaldalinChargeDto>> GetCharges() =>
        await context.Set<CaldalinCharge>().Where(a=>a.SaleMaliId == ConstValues.SaleMali.Id)
           .Include(a => a.BedAccount)
           .Include(a => a.BesAccount)
           .Include(a => a.Persons)
           .ThenInclude(a=>a.FloatItem)
           .Include(a => a.FloatGroup)
           .Include(a => a.Doc)
           .Select(a => new CaldalinChargeDto() { CaldalinCharge = a }).AsSplitQuery().ToListAsync();

    /// <summary>
    /// No SaleMali filter here, so every CaldalinPersons row is loaded.
    /// </summary>
    public async Task<List<CaldalinPersons>> GetPersons() => 
        await context.Set<CaldalinPersons>()
        .Include(a => a.Person)
        .ThenInclude(a => a.FloatItem)
        .ThenInclude(a=>a.ItemGroups)
        .ThenInclude(a=>a.FloatGroup)
        .AsSplitQuery()
        .ToListAsync();


    public async Task RemoveCharge(CaldalinCharge charge)
    {
        // Remove only marks the entity as deleted; the delete reaches the database on
        // SaveChangesAsync.
        context.Remove(charge);
        await context.SaveChangesAsync();
    }

}
