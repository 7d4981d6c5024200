/*
 * Reads reference data, settings and accounting documents through the EF Core context, and
 * computes daily totals with raw SQL through Dapper on the connection. Settings are stored as one
 * JSON text in ArgSettings. GetSettings parses that text, and InsertSettings deletes the current
 * row before adding a new one. GetAllDocsCount and GetDocs apply the same document filter, so a
 * count and the pages drawn from it agree.
 */
using Dapper;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Linq.Expressions;

namespace Velviria.Projects.Argon.Data.Repository
{
    public partial class ArgonRepo : Contracts.IArgonRepo
    {
        /// <summary>
        /// Only leaf accounts are returned, meaning those whose Children is null or empty.
        /// </summary>
        public async Task<IEnumerable<AccAccounts>> GetAccounts()
        {
            return await context.Set<AccAccounts>()
                .Where(a => a.Children == null || !a.Children.Any())
                .ToListAsync();
        }

        public async Task<IEnumerable<TrCats>> GetCats()
        {
            // Categories with no products are left out, and each returned category has its
            // Products loaded.
            return await context.Set<TrCats>().Where(a => a.Products != null && a.Products.Any())
                .Include(a => a.Products)
                .ToListAsync();
        }

        public async Task<IEnumerable<FloatGroups>> GetPersonGroups()
        {
            return await context.Set<FloatGroups>().Where(a => a.FloatType == FloatTypes.Person).ToListAsync();
        }

        public async Task<IEnumerable<FloatItems>> GetPersons()
        {
            return await context.Set<FloatItems>().Where(a => a.FloatType == FloatTypes.Person).ToListAsync();
        }

        public async Task<IEnumerable<MainSaleMali>> GetSaleMalis()
        {
            return await context.Set<MainSaleMali>().ToListAsync();
        }

        public async Task<SettingDto?> GetSettings()
        {
            // Takes the Settings column of the first row with no ordering, so there is no rule for
            // which row is read if several exist.
            var json = await context.Set<ArgSettings>().Select(a => a.Settings)
                .FirstOrDefaultAsync();
            // A null or empty stored text returns null rather than a default settings object.
            if (string.IsNullOrEmpty(json))
                return null;

            var res = JsonConvert.DeserializeObject<SettingDto>(json);
            // Reversing before DistinctBy keeps the last stored entry for each TxType, because
            // DistinctBy keeps the first occurrence it meets. For example, [A1, B1, A2] becomes
            // [A2, B1, A1] and then [A2, B1]. The kept entries come out in reversed order.
            res.TransactionSettings.Reverse();
            res.TransactionSettings = res.TransactionSettings.DistinctBy(a => a.TxType).ToList();
            return res;
        }

        public async Task<IEnumerable<TrUnits>> GetUnits()
        {
            return await context.Set<TrUnits>().ToListAsync();
        }

        public async Task<IEnumerable<MainUsers>> GetUsers()
        {
            return await context.Set<MainUsers>().ToListAsync();
        }

        public async Task<IEnumerable<TrWarehouses>> GetWarehouses()
        {
            return await context.Set<TrWarehouses>().ToListAsync();
        }

        public async Task<ArgSettings> InsertSettings(SettingDto setting)
        {
            // The old row is removed and saved before the new row is added, which leaves the
            // single row that GetSettings reads.
            var current = await context.Set<ArgSettings>().FirstOrDefaultAsync();
            if (current != null)
            {
                context.Set<ArgSettings>().Remove(current);
                await context.SaveChangesAsync();
            }

            var json = JsonConvert.SerializeObject(setting);
            var settings = new ArgSettings() { Settings = json };
            await context.Set<ArgSettings>().AddAsync(settings);
            await context.SaveChangesAsync();
            return settings;
        }

        #region Doc
        public async Task<IEnumerable<ArgonSellFactorDto>> GetAllSellFactors(SellFactorFindRequest request)
        {
            // The three lookups run one after another with the same request.
            var sells = await GetSellFactors(request);
            var buys = await GetBuyFactors(request);
            var offsets = await GetOffsets(request);
            var factors = new List<ArgonSellFactorDto>();
            // The buy and offset results are cast, and the three are concatenated in the order
            // sells, buys, offsets. No reordering by date follows.
            factors.AddRange(sells);
            // OfType keeps only the elements whose runtime type is ArgonSellFactorDto or derives
            // from it. Other elements are dropped without an exception.
            factors.AddRange(buys.OfType<ArgonSellFactorDto>());
            factors.AddRange(offsets.OfType<ArgonSellFactorDto>());
            return factors;
        }

        public async Task<FloatPersons?> GetPerson(int personId)
        {
            // personId is matched against FloatItemId, not against the person's own key.
            return await context.Set<FloatPersons>().Include(a => a.FloatItem)
                .FirstOrDefaultAsync(a => a.FloatItemId == personId);
        }

        public async Task<int?> GetCommissionDocUId(string serial)
        {
            // Casting to int? makes a missing document come back as null instead of 0.
            return await context.Set<AccDocs>()
                .Where(a => a.Serial == serial && a.Subject.Equals("کمیسیون فروش"))
                .Select(a => (int?)a.UId)
                .FirstOrDefaultAsync();
        }

        public async Task<AccDocs?> GetCommissionDoc(string serial)
        {
            // AsSplitQuery loads each level of the Children, FloatDocArticles, FloatItem, Person
            // chain in a separate SQL query. Without it, these joins would be flattened into one
            // wide result.
            return await context.Set<AccDocs>()
                .Include(a => a.Children)
                .ThenInclude(a => a.FloatDocArticles)
                .ThenInclude(a => a.FloatItem)
                .ThenInclude(a => a.Person)
                .AsSplitQuery()
                .Where(a => a.Serial == serial && a.Subject.Equals("کمیسیون فروش"))
                .FirstOrDefaultAsync();
        }

        public async Task<List<FloatPersons>> GetPersons(IEnumerable<int> floatItemIds)
        {
            // Contains becomes an SQL IN list, so an empty id set returns an empty list.
            return await context.Set<FloatPersons>().Include(a => a.FloatItem)
                .Where(a => floatItemIds.Contains(a.FloatItemId))
                .ToListAsync();
        }

        public int GetAllDocsCount(ArgonDocFindRequest request)
        {
            // Counts documents that are not merged (MergingDocId null or 0), belong to
            // ConstValues.SaleMali.Id and are not deleted. The date bounds compare dates only and
            // include both ends, and an empty Subject turns off the subject filter.
            return context.AccDocs.Where(a =>
            (a.MergingDocId == null || a.MergingDocId == 0) &&
            a.SaleMaliId == ConstValues.SaleMali.Id && !a.IsDeleted)
                .Where(a => !request.From.HasValue || a.DocDate.Date >= request.From.Value.Date)
                .Where(a => !request.Until.HasValue || a.DocDate.Date <= request.Until.Value.Date)
                .Where(a => string.IsNullOrEmpty(request.Subject) || a.Subject.Equals(request.Subject))
                .AsSplitQuery()
                .Count();
        }

        public async Task<IEnumerable<DocDto>> GetDocs(ArgonDocFindRequest request)
        {
            // This is the same filter as GetAllDocsCount, ordered by DocDate so that Skip and Take
            // give stable pages.
            var query = context.AccDocs.Where(a =>
            (a.MergingDocId == null || a.MergingDocId == 0) &&
            a.SaleMaliId == ConstValues.SaleMali.Id && !a.IsDeleted)
                .Where(a => !request.From.HasValue || a.DocDate.Date >= request.From.Value.Date)
                .Where(a => !request.Until.HasValue || a.DocDate.Date <= request.Until.Value.Date)
                .Where(a => string.IsNullOrEmpty(request.Subject) || a.Subject.Equals(request.Subject))
                .Include(a => a.Children).ThenInclude(a => a.FloatDocArticles)
                .OrderBy(a => a.DocDate);
            // Skip defaults to 0 and Take to int.MaxValue, so an empty request returns every
            // match. For example, Skip 20 and Take 10 give the 21st through 30th documents by
            // date. The query runs synchronously, and Mapster maps the result.
            var result = query
                .Skip(request.Skip ?? 0)
                .Take(request.Take ?? int.MaxValue)
                .AsSplitQuery()
                .ToList()
                .Adapt<List<DocDto>>();
            foreach (var item in result)
            {
                // Drops the time of day from each mapped document date.
                item.Doc.DocDate = item.Doc.DocDate.Date;
            }
            return result;
        }

        public async Task<IEnumerable<TrServices>> GetServices()
        {
            return await context.Set<TrServices>().ToListAsync();
        }
        #endregion

        public async Task<IEnumerable<ArgOffsets>> GetOffsets(SellFactorFindRequest req)
        {
            // A missing FromDate or UntilDate becomes DateTime.MinValue. With only FromDate set,
            // the upper bound is MinValue and no rows match.
            return await context.Set<ArgOffsets>()
                .Where(a => a.Date.Date >= req.FromDate.GetValueOrDefault().Date && a.Date.Date <= req.UntilDate.GetValueOrDefault().Date)
                .AsNoTracking()
                .ToListAsync();
        }

        public async Task<IEnumerable<ArgCollectiveDto>> GetSellCollectiveResult(DateTime fromDate, DateTime toDate)
        {
            // Groups by calendar day, sums FinalPrice of the articles and counts articles rather
            // than factors. Only factors with a non-null Serial are included. BETWEEN includes
            // both ends, so a toDate at 00:00 leaves out the rest of that day.
            var sql = @"SELECT CONVERT(DATE, f.Date) Date,SUM(FinalPrice) TotalPrice, COUNT(a.Id) TotalCount FROM TrSellFactorArticles a
	        JOIN TrSellFactors f ON a.SellFactorId = f.Id
	        WHERE f.Date BETWEEN @fromDate AND @toDate AND Serial IS NOT NULL
	        GROUP BY CONVERT(DATE, f.Date)
	        ORDER BY CONVERT(DATE, f.Date)";
            // Dapper binds fromDate and toDate by name to @fromDate and @toDate. The column
            // aliases Date, TotalPrice and TotalCount map onto ArgCollectiveDto.
            return await connection.QueryAsync<ArgCollectiveDto>(sql, new { fromDate, toDate });
        }

        public async Task<IEnumerable<ArgCollectiveDto>> GetBuyCollectiveResult(DateTime fromDate, DateTime toDate)
        {
            // This matches the sell query but reads buy factor articles, joined through
            // BuyFactorId.
            var sql = @"SELECT CONVERT(DATE, f.Date) Date,SUM(FinalPrice) TotalPrice, COUNT(a.Id) TotalCount FROM TrBuyFactorArticles a
            	JOIN TrBuyFactors f ON a.BuyFactorId = f.Id
	        WHERE f.Date BETWEEN @fromDate AND @toDate AND Serial IS NOT NULL
	        GROUP BY CONVERT(DATE, f.Date)
	        ORDER BY CONVERT(DATE, f.Date)";
            return await connection.QueryAsync<ArgCollectiveDto>(sql, new { fromDate, toDate });
        }

        public async Task<IEnumerable<ArgCollectiveDto>> GetOffsetCollectiveResult(DateTime fromDate, DateTime toDate)
        {
            // Offsets have no article table, so each offset row is counted once. Price is
            // multiplied by 10 before it is summed.
            var sql = @"SELECT CONVERT(DATE, Date) Date,SUM(Price * 10) TotalPrice, COUNT(a.Id) TotalCount FROM ArgOffsets a
	        WHERE Date BETWEEN @fromDate AND @toDate AND Serial IS NOT NULL
	        GROUP BY CONVERT(DATE, Date)
	        ORDER BY CONVERT(DATE, Date)";
            return await connection.QueryAsync<ArgCollectiveDto>(sql, new { fromDate, toDate });
        }
    }
}
