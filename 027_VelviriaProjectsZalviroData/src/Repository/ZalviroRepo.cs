/*
 * Reads lookup data and numbering state for an import flow from one EF Core context, and
 * bulk-inserts the entities that flow builds. Lookup methods return id-to-code dictionaries,
 * serial lists or the highest existing UId, so new records can be matched against or numbered
 * after existing ones. Each insert method saves on its own call to SaveChangesAsync, so a set of
 * inserts is not committed as one unit. All methods share the injected context and its change
 * tracker.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Projects.Zalviro.Data.Models.Enums;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Projects.Zalviro.Data.Repository;

public class ZalviroRepo : IZalviroRepo
{
    private readonly DatabaseContext context;

    public ZalviroRepo(DatabaseContext context)
    {
        this.context = context;
    }

    /// <summary>
    /// Returns the Id of the account with the numerically largest code starting with "603", or 0 if
    /// none exist. Filtering runs in the database, but ordering happens in memory after long.Parse,
    /// so "60310" beats "6039" even though it sorts lower as text. A matching code that is not a
    /// valid long makes long.Parse throw.
    /// </summary>
    public async Task<int> GetDefaultServiceAccountId()
    {
        var accounts = await context.Set<AccAccounts>()
            .Where(a => a.Code.StartsWith("603"))
            .ToListAsync();

        return accounts.Select(a =>
            new
            {
                a.Id,
                Code = long.Parse(a.Code)
            }
        ).OrderByDescending(a => a.Code)
            .FirstOrDefault()?.Id ?? 0;
    }

    /// <summary>
    /// Each GetLatest method returns the largest UId in its table, or 0 when the table is empty,
    /// because FirstOrDefaultAsync yields default(int).
    /// </summary>
    public async Task<int> GetLatestDocUId()
    {
        return await context.Set<AccDocs>()
            .OrderByDescending(a => a.UId)
            .AsNoTracking()
            .Select(a => a.UId)
            .FirstOrDefaultAsync();
    }

    public async Task<int> GetLatestFormalFactorUId()
    {
        return await context.Set<TrSellFactors>()
            .OrderByDescending(a => a.FormalUId)
            .AsNoTracking()
            .Select(a => a.FormalUId)
            .FirstOrDefaultAsync();
    } 

    public async Task<int> GetLatestPersonUId()
    {
        return await context.Set<FloatPersons>()
            .OrderByDescending(a => a.UId)
            .AsNoTracking()
            .Select(a => a.UId)
            .FirstOrDefaultAsync();
    }

    public async Task<int> GetLatestProductUId()
    {
        return await context.Set<TrProducts>()
            .OrderByDescending(a => a.UId)
            .AsNoTracking()
            .Select(a => a.UId)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Unlike the methods above, this one and GetLatestServiceUId omit AsNoTracking; only a scalar
    /// is projected, so the result is the same.
    /// </summary>
    public async Task<int> GetLatestServiceFactorUId()
    {
        return await context.Set<TrServiceFactors>()
            .OrderByDescending(a => a.UId)
            .Select(a => a.UId)
            .FirstOrDefaultAsync();
    }

    public async Task<int> GetLatestServiceUId()
    {
        return await context.Set<TrServices>()
            .OrderByDescending(a => a.UId)
            .Select(a => a.UId)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Matches the service whose identifier equals the Outsource enum name, ignoring case and
    /// surrounding spaces. If no service matches, it throws instead of returning a default pair.
    /// </summary>
    public async Task<KeyValuePair<int, string>> GetOutsourceService()
    {
        var outsource = await context.Set<TrServices>()
            .Select(a => new
            {
                a.Id,
                a.Identifier
            }).FirstOrDefaultAsync(a => a.Identifier.Trim().ToLower() == ExcelOperationTypes.Outsource.ToString().Trim().ToLower());

        if (outsource is null)
        {
            throw new Exception("خدمت کار خارج یافت نشد");
        }

        return new KeyValuePair<int, string>(outsource.Id, outsource.Identifier);
    }

    /// <summary>
    /// Maps FloatItemId to the national code, or to the economic code when the national code is
    /// empty. Persons with neither code are skipped. A repeated FloatItemId makes ToDictionaryAsync
    /// throw.
    /// </summary>
    public async Task<Dictionary<int, string>> GetPersons()
    {
        return await context.Set<FloatPersons>()
            .Where(a => !string.IsNullOrEmpty(a.NationalCode)
            || !string.IsNullOrEmpty(a.EcoCode))
            .ToDictionaryAsync(a => a.FloatItemId, a => !string.IsNullOrEmpty(a.NationalCode) ? a.NationalCode : a.EcoCode);
    }

    public async Task<Dictionary<int, string>> GetProducts()
    {
        return await context.Set<TrProducts>()
            .Where(a => !string.IsNullOrEmpty(a.Identifier))
            .ToDictionaryAsync(a => a.Id, a => a.Identifier);
    }

    /// <summary>
    /// Groups sell-factor dates by customer, keeping only customers whose person has a national or
    /// economic code. A customer with three factors gets a list of three dates, in no guaranteed
    /// order.
    /// </summary>
    public async Task<Dictionary<int, List<DateTime>>> GetCustomerSellFactorDates()
    {
        return await context.Set<TrSellFactors>()
            .Where(a => !string.IsNullOrEmpty(a.Customer.Person.NationalCode)
                || !string.IsNullOrEmpty(a.Customer.Person.EcoCode))
            .AsNoTracking()
            .Select(a => new
            {
                a.CustomerId,
                a.Date
            })
            .GroupBy(a => a.CustomerId)
            .ToDictionaryAsync(a => a.Key, a => a.Select(x => x.Date).ToList());
    }

    /// <summary>
    /// Covers every service with no filter, mapping service Id to its AccountId.
    /// </summary>
    public async Task<Dictionary<int, int>> GetServiceAccounts()
    {
        return await context.Set<TrServices>()
            .ToDictionaryAsync(a => a.Id, a => a.AccountId);
    }

    public async Task<List<string>> GetServiceFactorSerials()
    {
        return await context.Set<TrServiceFactors>()
            .Where(a => !string.IsNullOrEmpty(a.Serial))
            .Select(a => a.Serial)
            .AsNoTracking()
            .ToListAsync();
    }

    /// <summary>
    /// GetProducts, GetServices and GetUnits each drop rows with an empty code, so a lookup of a
    /// missing id fails rather than returning an empty string.
    /// </summary>
    public async Task<Dictionary<int, string>> GetServices()
    {
        return await context.Set<TrServices>()
            .Where(a => !string.IsNullOrEmpty(a.Identifier))
            .ToDictionaryAsync(a => a.Id, a => a.Identifier);
    }

    public async Task<Dictionary<int, string>> GetUnits()
    {
        return await context.Set<TrUnits>()
            .Where(a => !string.IsNullOrEmpty(a.TaxCode))
            .ToDictionaryAsync(a => a.Id, a => a.TaxCode);
    }

    /// <summary>
    /// Each insert method returns the same list it was given. After SaveChangesAsync, any keys the
    /// store generates are set on those entities for the caller to read.
    /// </summary>
    public async Task<List<FloatPersons>> InsertPersons(List<FloatPersons> persons)
    {
        await context.Set<FloatPersons>().AddRangeAsync(persons);
        await context.SaveChangesAsync();

        return persons;
    }

    public async Task<List<TrProducts>> InsertProducts(List<TrProducts> newProducts)
    {
        await context.Set<TrProducts>().AddRangeAsync(newProducts);
        await context.SaveChangesAsync();

        return newProducts;
    }

    public async Task<List<TrSellFactors>> InsertSellFactors(List<TrSellFactors> sellFactors)
    {
        await context.Set<TrSellFactors>().AddRangeAsync(sellFactors);
        await context.SaveChangesAsync();

        return sellFactors;
    }

    /// <summary>
    /// Unlike the other insert methods, this one returns nothing, so callers cannot read back the
    /// saved rows from it.
    /// </summary>
    public async Task InsertSellServiceFactors(List<TrSellServiceFactors> result)
    {
        await context.Set<TrSellServiceFactors>().AddRangeAsync(result);
        await context.SaveChangesAsync();
    }

    public async Task<List<TrServiceFactors>> InsertServiceFactors(List<TrServiceFactors> serviceFactors)
    {
        await context.Set<TrServiceFactors>().AddRangeAsync(serviceFactors);
        await context.SaveChangesAsync();

        return serviceFactors;
    }

    public async Task<List<TrServices>> InsertServices(List<TrServices> newServices)
    {
        await context.Set<TrServices>().AddRangeAsync(newServices);
        await context.SaveChangesAsync();

        return newServices;
    }
}
