/*
 * Reads and writes person groups, contracts, devices and insurances, servicemen, services and
 * their articles, repairs, day plans, sell factors and ledger articles. Most of this goes through
 * an Entity Framework context; two reports run raw SQL through Dapper on a separately held
 * SqlConnection. Insert and update methods save at once and return the instance they were given,
 * while RemoveSellFactors only marks entities, so its changes are written by the next save on the
 * same context. Many lookups take a list of person ids and return a dictionary keyed by person id
 * that leaves out persons with no data. UId helpers read the highest stored UId, and the ledger
 * query builds an opening balance plus a running remainder in memory.
 */
using System.Data.SqlClient;
using System.Globalization;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Elevator;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Models.Inputs;
using Dapper;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Projects.Elevator.Data.Repository
{
    /// <summary>
    /// Every EF query runs on the one DatabaseContext passed in, so entities from tracked queries
    /// stay attached to it and are seen by later Update and SaveChanges calls here; queries marked
    /// AsNoTracking return detached entities instead.
    /// </summary>
    public class ElevatorRepo : IElevatorRepo
    {
        /// <summary>
        /// Shared EF context; each Insert and Update method saves through it immediately, so any
        /// pending marks left by RemoveSellFactors are written together with the next such call.
        /// </summary>
        private readonly DatabaseContext context;
        /// <summary>
        /// Obtained once at construction from the DapperConnection wrapper and reused by
        /// GetSellFactorList and GetServicemanReport; being separate from the EF context, those
        /// queries only see what has already been saved.
        /// </summary>
        private readonly SqlConnection connection;

        public ElevatorRepo(DatabaseContext context, DapperConnection connection)
        {
            this.context = context;
            this.connection = connection.GetConnection();
        }

        /// <summary>
        /// Groups membership rows by GroupId into a map from group id to the ids of its member
        /// persons; rows (group 1, person 5), (1, 7), (2, 5) give {1: [5, 7], 2: [5]}, so one
        /// person can sit under several groups.
        /// </summary>
        public async Task<Dictionary<int, List<int>>> GetPersonGroupsDictionary()
        {
            return await context.Set<ElPersonGroupItem>()
                .GroupBy(a => a.GroupId)
                .ToDictionaryAsync(a => a.Key, a => a.Select(x => x.PersonId).ToList());
        }

        public async Task<List<ElPersonGroup>> GetPersonGroups()
        {
            return await context.Set<ElPersonGroup>().ToListAsync();
        }

        public async Task<List<FloatPersons>> GetPersons()
        {
            return await context.Set<FloatPersons>().Include(a => a.FloatItem).ToListAsync();
        }

        /// <summary>
        /// Blocking twin of GetPersonsAsync: reaches persons through their membership rows in the
        /// given group and returns an empty list when the group has no members.
        /// </summary>
        public List<FloatPersons> GetPersons(int groupId)
        {
            var groupItems = context.Set<ElPersonGroupItem>().Where(a => a.GroupId == groupId)
                .Include(a => a.Person).ThenInclude(a => a.FloatItem);

            return groupItems.Select(a => a.Person).ToList();
        }

        public async Task<List<FloatPersons>> GetPersonsAsync(int groupId)
        {
            var groupItems =
                context.Set<ElPersonGroupItem>().Where(a => a.GroupId == groupId)
                    .Include(a => a.Person).ThenInclude(a => a.FloatItem);
            return await groupItems.Select(a => a.Person).ToListAsync();
        }

        /// <summary>
        /// Adds and saves at once; the same instance is returned, carrying any key the database
        /// generated on insert.
        /// </summary>
        public async Task<ElPersonGroup> InsertPersonGroup(ElPersonGroup group)
        {
            await context.Set<ElPersonGroup>().AddAsync(group);
            await context.SaveChangesAsync();

            return group;
        }

        /// <summary>
        /// EF Update marks the entity and everything reachable from it as modified, or as added for
        /// entities whose key is unset, and the save that follows writes them all.
        /// </summary>
        public async Task<ElPersonGroup> UpdatePersonGroup(ElPersonGroup editedGroup)
        {
            context.Set<ElPersonGroup>().Update(editedGroup);
            await context.SaveChangesAsync();

            return editedGroup;
        }

        public async Task<IEnumerable<ElContract>> GetCustomerContracts(int id)
        {
            return await context.Set<ElContract>().Where(a => a.PersonId == id).ToListAsync();
        }

        public async Task<ElContract> InsertContract(ElContract contract)
        {
            await context.Set<ElContract>().AddAsync(contract);
            await context.SaveChangesAsync();

            return contract;
        }

        public async Task<ElContract> UpdateContract(ElContract editedContract)
        {
            context.Set<ElContract>().Update(editedContract);
            await context.SaveChangesAsync();

            return editedContract;
        }

        public async Task<ElPersonDevice> InsertDevice(ElPersonDevice device)
        {
            await context.Set<ElPersonDevice>().AddAsync(device);
            await context.SaveChangesAsync();

            return device;
        }

        public async Task<ElPersonDevice> UpdateDevice(ElPersonDevice editedDevice)
        {
            context.Set<ElPersonDevice>().Update(editedDevice);
            await context.SaveChangesAsync();

            return editedDevice;
        }

        public async Task<List<ElPersonDevice>> GetCustomerDevices(int id)
        {
            return await context.Set<ElPersonDevice>().Where(a => a.PersonId == id).ToListAsync();
        }

        public async Task<ElDeviceInsurance> InsertInsurance(ElDeviceInsurance insurance)
        {
            await context.Set<ElDeviceInsurance>().AddAsync(insurance);
            await context.SaveChangesAsync();

            return insurance;
        }

        public async Task<ElDeviceInsurance> UpdateInsurance(ElDeviceInsurance editedInsurance)
        {
            context.Set<ElDeviceInsurance>().Update(editedInsurance);
            await context.SaveChangesAsync();

            return editedInsurance;
        }

        public async Task<List<ElDeviceInsurance>> GetDeviceInsurances(int deviceId)
        {
            return await context.Set<ElDeviceInsurance>().Where(a => a.DeviceId == deviceId).ToListAsync();
        }

        public async Task<List<ElServiceman>> GetServicemen()
        {
            return await context.Set<ElServiceman>().Include(a => a.Person).ThenInclude(a => a.FloatItem).ToListAsync();
        }

        public async Task<ElServiceman> InsertServiceman(ElServiceman serviceman)
        {
            await context.Set<ElServiceman>().AddAsync(serviceman);
            await context.SaveChangesAsync();

            return serviceman;
        }

        public async Task<List<FloatPersons>> GetFullPersons()
        {
            // Collects every PersonId that has at least one contract; Distinct runs in memory to
            // shorten the IN list that Contains becomes in the next query, and each person is
            // returned once either way.
            var hasContractPersons = await context.Set<ElContract>().Select(a => a.PersonId).ToListAsync();
            hasContractPersons = hasContractPersons.Distinct().ToList();
            return await context.Set<FloatPersons>()
                .Where(a => hasContractPersons.Contains(a.Id)).Include(a => a.Relations)
                .Include(a => a.FloatItem).ToListAsync();
        }

        /// <summary>
        /// Reads only four contract columns, then groups in memory so that each person id maps to
        /// the date ranges of all their contracts, each DateRange also keeping the contract Id.
        /// </summary>
        public async Task<Dictionary<int, List<DateRange>>> GetPersonContracts()
        {
            var result = await context.Set<ElContract>()
                .Select(a => new { a.Id, a.PersonId, a.StartDate, a.EndDate })
                .ToListAsync();

            return result.GroupBy(a => a.PersonId)
                .ToDictionary(a => a.Key,
                    a => a.Select(x => new DateRange(x.StartDate, x.EndDate, x.Id)).ToList());
        }

        /// <summary>
        /// The next service UId is the highest stored one plus one; with no services
        /// FirstOrDefaultAsync yields 0, so numbering starts at 1, and a highest value of 41 gives
        /// 42.
        /// </summary>
        public async Task<int> GetNextServiceUId()
        {
            var latestUid = await context.Set<ElService>().OrderByDescending(a => a.UId).Select(a => a.UId)
                .FirstOrDefaultAsync();
            return latestUid + 1;
        }

        /// <summary>
        /// Groups are returned together with their membership rows.
        /// </summary>
        public async Task<IEnumerable<ElPersonGroup>> GetSimplePersonGroups()
        {
            return await context.Set<ElPersonGroup>().Include(a => a.Items).ToListAsync();
        }

        public async Task<IEnumerable<ElServiceman>> GetSimpleServicemen()
        {
            return await context.Set<ElServiceman>().Include(a => a.Person).ThenInclude(a => a.FloatItem)
                .ToListAsync();
        }

        /// <summary>
        /// For each listed customer, picks the article of their most recent service before date,
        /// with its devices and products loaded. Only the service side is cut to a date; date is
        /// compared as given, so if it carries a time, services earlier that same calendar day
        /// still count.
        /// </summary>
        public async Task<List<ElServiceArticles>> GetLatestServiceArticles(List<int> personIds, DateTime date)
        {
            return await context.Set<ElServiceArticles>().Include(a => a.ArticleDevices).Include(a => a.ArticleProducts)
                .Where(a => personIds.Contains(a.CustomerId) && a.Service.Date.Date < date)
                .GroupBy(a => a.CustomerId)
                .Select(a => a
                    .OrderByDescending(x => x.Service.Date)
                    .First())
                .ToListAsync();
        }

        public async Task<List<ElContract>> GetPersonContracts(List<int> contractIds)
        {
            // Ids with no matching contract are simply absent from the result.
            return await context.Set<ElContract>().Where(a => contractIds.Contains(a.Id)).ToListAsync();
        }

        public async Task<List<ElPersonDevice>> GetPersonDevices(List<int> personIds)
        {
            return await context.Set<ElPersonDevice>().Where(a => personIds.Contains(a.PersonId)).ToListAsync();
        }

        /// <summary>
        /// Returns one customer's whole service history, detached, with device, serviceman,
        /// product, unit and warehouse details; AsSplitQuery loads each included collection in its
        /// own SQL query instead of one wide join.
        /// </summary>
        public async Task<List<ElServiceArticles>> GetCustomerServiceArticles(int customerId)
        {
            return await context.Set<ElServiceArticles>()
                .Where(a => a.CustomerId == customerId)
                .AsNoTracking()
                .AsSplitQuery()
                .Include(a => a.ArticleDevices)
                .ThenInclude(a => a.Device)
                .Include(a => a.Service)
                .ThenInclude(a => a.Serviceman)
                .ThenInclude(a => a.Person)
                .ThenInclude(a => a.FloatItem)
                .Include(a => a.ArticleProducts)
                .ThenInclude(a => a.Product)
                .ThenInclude(a => a.BaseUnit)
                .Include(a => a.ArticleProducts)
                .ThenInclude(a => a.Warehouse)
                .Include(a => a.Service)
                .ToListAsync();
        }

        /// <summary>
        /// FirstAsync throws InvalidOperationException when the table is empty.
        /// </summary>
        public async Task<TrServices> GetFirstService()
        {
            var services = context.Set<TrServices>();

            return await services.FirstAsync();
        }

        public async Task<ElService> InsertService(ElService newService)
        {
            await context.Set<ElService>().AddAsync(newService);
            await context.SaveChangesAsync();

            return newService;
        }

        /// <summary>
        /// A missing From defaults to the minimum date; a missing Until leaves the range open at
        /// its end.
        /// </summary>
        public async Task<List<ElService>> GetServices(ServiceFindRequest request)
        {
            // A CustomerId matches a service when any of its articles belongs to that customer;
            // the matched service still comes back with all of its articles, since the Include is
            // not filtered.
            return await context.Set<ElService>()
                .Include(a => a.Serviceman)
                .ThenInclude(a => a.Person)
                .ThenInclude(a => a.FloatItem)
                .Include(a => a.Articles)
                .ThenInclude(a => a.Customer)
                .ThenInclude(a => a.FloatItem)
                .AsSplitQuery()
                .AsNoTracking()
                .Where(a => (a.Date.Date >= request.From.GetValueOrDefault().Date) &&
                            (!request.Until.HasValue || a.Date.Date <= request.Until.Value.Date) &&
                            (!request.CustomerId.HasValue || a.Articles.Any(x => x.CustomerId == request.CustomerId)) &&
                            (!request.ServicemanId.HasValue || a.ServicemanId == request.ServicemanId) &&
                            (!request.ServiceStatus.HasValue || a.Status == request.ServiceStatus))
                .ToListAsync();
        }

        /// <summary>
        /// Loads one service with every article's customer, sell factor, undone record, devices,
        /// products and warehouses plus the serviceman; the query is tracked, and FirstAsync throws
        /// if serviceId matches no row.
        /// </summary>
        public async Task<ElService> GetService(int serviceId)
        {
            return await context.Set<ElService>()
                .Where(a => a.Id == serviceId)
                .Include(a => a.Articles)
                .ThenInclude(a => a.Customer)
                .ThenInclude(a => a.FloatItem)
                .Include(a => a.Articles)
                .ThenInclude(a => a.SellFactor)
                .Include(a => a.Articles)
                .ThenInclude(a => a.Undone)
                .Include(a => a.Articles)
                .ThenInclude(a => a.ArticleDevices)
                .ThenInclude(a => a.Device)
                .Include(a => a.Articles)
                .ThenInclude(a => a.ArticleProducts)
                .ThenInclude(a => a.Product)
                .ThenInclude(a => a.BaseUnit)
                .Include(a => a.Articles)
                .ThenInclude(a => a.ArticleProducts)
                .ThenInclude(a => a.Warehouse)
                .Include(a => a.Serviceman)
                .ThenInclude(a => a.Person)
                .ThenInclude(a => a.FloatItem)
                .AsSplitQuery()
                .FirstAsync();
        }

        public async Task<ElService> UpdateService(ElService elService)
        {
            context.Set<ElService>().Update(elService);
            await context.SaveChangesAsync();

            return elService;
        }

        public async Task<ElServiceArticles> UpdateServiceArticle(ElServiceArticles serviceArticle)
        {
            context.Set<ElServiceArticles>().Update(serviceArticle);
            await context.SaveChangesAsync();

            return serviceArticle;
        }

        /// <summary>
        /// Highest document UId for the SaleMali id in ConstValues, or 0 when there is none; unlike
        /// GetNextServiceUId it does not add one.
        /// </summary>
        public async Task<int> GetLatestDocUId()
        {
            return await context.Set<AccDocs>().Where(a => a.SaleMaliId == ConstValues.SaleMali.Id)
                .OrderByDescending(a => a.UId).Select(a => a.UId).FirstOrDefaultAsync();
        }

        public async Task<int> GetLatestSellFactorUId()
        {
            return await context.Set<TrSellFactors>().Where(a => a.SaleMaliId == ConstValues.SaleMali.Id)
                .OrderByDescending(a => a.UId).Select(a => a.UId).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Soft-deletes the given sell factors and, where present, their document reference and
        /// that reference's document by setting IsDeleted. Nothing is saved here: the marks are
        /// written only when SaveChanges next runs on this context, such as through any Insert or
        /// Update method of this class. Ids with no matching factor are ignored.
        /// </summary>
        public async Task RemoveSellFactors(List<int> toRemoveSellFactors)
        {
            var sellFactors = await context.Set<TrSellFactors>()
                .Where(a => toRemoveSellFactors.Contains(a.Id))
                .Include(a => a.DocReference)
                .ThenInclude(a => a.Doc)
                .ToListAsync();

            sellFactors.ForEach(a =>
            {
                a.IsDeleted = true;
                if (a.DocReference != null)
                    a.DocReference.IsDeleted = true;

                if (a.DocReference != null && a.DocReference.Doc != null)
                    a.DocReference.Doc.IsDeleted = true;
            });

            context.Set<TrSellFactors>().UpdateRange(sellFactors);
        }

        /// <summary>
        /// Finds customers whose latest closed service before the given day was not done. Rows are
        /// sorted newest first before grouping, and GroupBy keeps that order inside each group, so
        /// First() is the latest article per customer. Grouping by the Customer object works
        /// because the tracked query yields one instance per customer.
        /// </summary>
        public async Task<List<FloatPersons>> GetUndoneCustomers(DateTime date)
        {
            var lastServices = (await context.Set<ElServiceArticles>()
                .Where(a => a.Service.Date.Date < date.Date && a.Service.Status == ElServiceStatuses.Closed)
                .Include(a => a.Customer).ThenInclude(a => a.FloatItem)
                .OrderByDescending(a => a.Service.Date)
                .ToListAsync())
                .GroupBy(a => a.Customer)
                .ToDictionary(a => a.First().Customer, a => a.First().IsDone);

            return lastServices.Where(a => !a.Value).Select(a => a.Key).ToList();
        }

        public async Task<List<FloatPersons>> GetAllPersons()
        {
            return await context.Set<ElPersonGroupItem>()
                .Include(a => a.Person).ThenInclude(a => a.FloatItem)
                .Select(a => a.Person).ToListAsync();
        }

        /// <summary>
        /// Builds a running-balance ledger for one account, optionally narrowed to one person's
        /// documents through MergingDocId. When a person is given, it also takes that person's
        /// articles on accounts whose codes start with the two listed prefixes. Until must have a
        /// value, while From may be null.
        /// </summary>
        public async Task<IEnumerable<DocArticleDto>> GetLedgerArticles(DocFindRequest request)
        {
            var articles = await context.Set<AccDocArticles>()
                .Include(a => a.Account)
                .Include(a => a.Doc)
                .ThenInclude(a => a.MergingDoc)
                .Include(a => a.Doc)
                .Where(a => ((a.AccountId == request.AccountId && (request.PersonId == null || a.Doc.MergingDocId == request.PersonId)) ||
                             (request.PersonId != null && a.Doc.MergingDocId == request.PersonId && (a.Account.Code.StartsWith("1003") || a.Account.Code.StartsWith("1004")))) &&
                            (request.From == null ? a.Doc.DocDate.Date <= request.Until!.Value.Date : a.Doc.DocDate.Date <= request.Until!.Value.Date))
                .AsNoTracking()
                .ToListAsync();

            // Effective start is From, or else the earliest document date in AccDocs, or now when
            // no documents exist at all; the fallback costs two extra queries.
            var orgFrom = request.From ?? (context.Set<AccDocs>().Select(a => a.DocDate.Date).Any() ?
                context.Set<AccDocs>().Select(a => a.DocDate.Date).Min() : DateTime.Now);

            var fdarticles = new Dictionary<int, List<FloatDocArticles>>();

            List<DocArticleDto> docArticles = articles
                .Select(da => { var d = da.Doc; var md = d.MergingDoc; var a = da.Account;
                    // With a person given, the matching float article is taken from the article's
                    // loaded FloatDocArticles, and the person's FloatItems row is fetched
                    // synchronously, which means one query per article.
                    var fda = request.PersonId.HasValue ? da.FloatDocArticles.FirstOrDefault(a => a.FloatItemId == request.PersonId) : null;
                    var f = request.PersonId.HasValue ? context.Set<FloatItems>().FirstOrDefault(a => a.Id == request.PersonId.Value) : null;
                    if (md != null && md.UId > 0)
                    {
                        d.MergingDoc = md;
                    }
                    da.Doc = d;
                    da.Account = a;
                    // fdarticles is keyed by article Id, so a matched article's FloatDocArticles
                    // is replaced by a list holding only the matched entry, with its FloatItem
                    // attached; unmatched articles keep their loaded collection.
                    if (fda != null)
                    {
                        fda.FloatItem = f;
                        if (fdarticles.ContainsKey(da.Id))
                        {
                            fdarticles[da.Id].Add(fda);
                        }
                        else
                        {
                            fdarticles.Add(da.Id, new List<FloatDocArticles>() { fda });
                        }
                    }
                    if (fdarticles.ContainsKey(da.Id))
                    {
                        da.FloatDocArticles = fdarticles[da.Id];
                    }
                    return da;
                }).Select(a => new DocArticleDto { Article = a }).ToList();

            // Opening balance: the Bes and Bed totals of all articles dated before the effective
            // start.
            var totalBesAmount = docArticles.Where(a => a.Article.Doc.DocDate.Date < orgFrom.Date).Sum(a => a.BesAmount);
            var totalBedAmount = docArticles.Where(a => a.Article.Doc.DocDate.Date < orgFrom.Date).Sum(a => a.BedAmount);

            var result = docArticles.Where(a => a.Article.Doc.DocDate.Date >= orgFrom.Date).ToList();
            
            // Collapses the remaining articles into one new, untracked DTO per document UId,
            // merging document UId, date, description and article type, with Amount summed. The
            // rows are then ordered by date, then type, then UId, which is the order the running
            // balance below accumulates in.
            result = result
                .GroupBy(a => new
                {
                    a.Article.Doc.UId, MetaUId = a.Article.Doc.MergingDoc?.UId, DocDate = a.Article.Doc.DocDate.Date, DocDesc = a.Article.Doc.Desc, a.Article.Type
                }).Select((a, g) => new DocArticleDto
                {
                    Article = new AccDocArticles
                    {
                        Doc = new AccDocs
                        {
                            UId = a.Key.UId,
                            DocDate = a.Key.DocDate,
                            MergingDoc = a.First().Doc.MergingDoc
                        },
                        Type = a.Key.Type,
                        Amount = a.Sum(d => d.Article.Amount),
                        Desc = a.Key.DocDesc
                    }
                })
                .OrderBy(a => a.Article.Doc.DocDate.Date)
                .ThenBy(a => a.Article.Type)
                .ThenBy(a => a.Article.Doc.UId)
                .ToList();
            
            // Each row adds its own amount to the Bed or Bes total according to its type, and
            // RemainAmount is Bed minus Bes after that row. With an opening Bed of 500 and Bes of
            // 200, a Bed row with BedAmount 100 gives 400, and a following Bes row with BesAmount
            // 50 gives 350.
            result.ForEach(a =>
            {
                if (a.Article.Type == ArticleNature.Bed)
                    totalBedAmount += a.BedAmount;
                else
                    totalBesAmount += a.BesAmount;

                a.RemainAmount = totalBedAmount - totalBesAmount;
            });

            return result;
        }

        /// <summary>
        /// Same highest-plus-one scheme as GetNextServiceUId, applied to repairs; it starts at 1
        /// when there are none.
        /// </summary>
        public async Task<int> GetNextRepairUId()
        {
            var latestUid = await context.Set<ElRepair>().OrderByDescending(a => a.UId).Select(a => a.UId)
                .FirstOrDefaultAsync();
            return latestUid + 1;
        }

        public async Task<IEnumerable<ElRepairUnit>> GetRepairUnits()
        {
            return await context.Set<ElRepairUnit>().ToListAsync();
        }

        public async Task<IEnumerable<ElRepairReason>> GetRepairReasons()
        {
            return await context.Set<ElRepairReason>().ToListAsync();
        }

        public async Task<List<ElRepair>> GetPersonRepairs(int personId)
        {
            return await context.Set<ElRepair>().Where(a => a.PersonId == personId)
                .Include(a => a.Person).ThenInclude(a => a.FloatItem).Include(a => a.Serviceman)
                .ThenInclude(a => a.Person).ThenInclude(a => a.FloatItem).Include(a => a.Unit).Include(a => a.Reason)
                .ToListAsync();
        }

        public async Task<ElRepairReason> InsertRepairReason(ElRepairReason reason)
        {
            await context.Set<ElRepairReason>().AddAsync(reason);
            await context.SaveChangesAsync();

            return reason;
        }

        public async Task<ElRepairUnit> InsertRepairUnit(ElRepairUnit unit)
        {
            await context.Set<ElRepairUnit>().AddAsync(unit);
            await context.SaveChangesAsync();

            return unit;
        }

        public async Task<ElRepair> UpdateRepair(ElRepair repair)
        {
            context.Set<ElRepair>().Update(repair);
            await context.SaveChangesAsync();

            return repair;
        }

        public async Task<ElRepair> InsertRepair(ElRepair repair)
        {
            await context.Set<ElRepair>().AddAsync(repair);
            await context.SaveChangesAsync();

            return repair;
        }

        /// <summary>
        /// The optional filters compare only the date part of CreatedAt; each DTO gets a 1-based
        /// row number in the order the rows came back, and no sort is applied here.
        /// </summary>
        public async Task<IEnumerable<RepairDto>> GetRepairs(ServiceFindRequest req)
        {
            var repairs = await context.Set<ElRepair>()
                .Where(a => (!req.From.HasValue || a.CreatedAt.Date >= req.From.GetValueOrDefault().Date) &&
                            (!req.Until.HasValue || a.CreatedAt.Date <= req.Until.Value.Date) &&
                            (!req.CustomerId.HasValue || a.PersonId == req.CustomerId) &&
                            (!req.ServicemanId.HasValue || a.ServicemanId == req.ServicemanId))
                .Include(a => a.Person).ThenInclude(a => a.FloatItem).Include(a => a.Serviceman)
                .ThenInclude(a => a.Person).ThenInclude(a => a.FloatItem).Include(a => a.Unit).Include(a => a.Reason)
                .ToListAsync();
            return repairs.Select((a, i) => new RepairDto(a, i + 1));
        }

        /// <summary>
        /// Loads one sell factor with its articles, their variables, products, categories, prices,
        /// units and warehouse accesses, plus customer, users, marketer and document. FirstAsync
        /// throws when no factor has that id, and a null id matches no row.
        /// </summary>
        public async Task<TrSellFactors> GetSellFactor(int? sellFactorId)
        {
            return await context.TrSellFactors
                .Where(a => a.Id == sellFactorId)
                .OrderByDescending(a => a.Date)
                .ThenByDescending(a => a.UId)
                .ThenBy(a => a.FactorReason)
                .Include(a => a.UpdatedBy)
                .Include(a => a.Articles)
                .ThenInclude(a => a.Vars)
                .ThenInclude(a => a.Value)
                .ThenInclude(a => a.Var)
                .Include(a => a.User)
                .Include(a => a.Customer)
                .ThenInclude(a => a.Person)
                .Include(a => a.Articles)
                .ThenInclude(a => a.Product)
                .ThenInclude(a => a.Cat)
                .Include(a => a.Articles)
                .ThenInclude(a => a.Product)
                .ThenInclude(a => a.ProductPrices)
                .Include(a => a.Articles)
                .ThenInclude(a => a.Unit)
                .Include(a => a.Articles)
                .ThenInclude(a => a.Warehouse)
                .ThenInclude(a => a.WarehouseAccesses)
                .Include(a => a.SellFactorMarketer)
                .ThenInclude(a => a.Marketer)
                .Include(a => a.DocReference)
                .ThenInclude(a => a.Doc)
                .AsSplitQuery()
                .FirstAsync();
        }

        /// <summary>
        /// Loads one person with group memberships, relations, province, city and personnel, and
        /// throws if the id is not found.
        /// </summary>
        public async Task<FloatPersons> GetPerson(int id)
        {
            return await context.FloatPersons.Where(a => a.Id == id).Include(a => a.FloatItem)
                .ThenInclude(a => a.ItemGroups).ThenInclude(a => a.FloatGroup).Include(a => a.Relations)
                .Include(a => a.Provience).Include(a => a.City).Include(a => a.Personels).AsSplitQuery()
                .FirstAsync();
        }

        /// <summary>
        /// Only groups of the Person float type, each with its accounts and roles.
        /// </summary>
        public async Task<IEnumerable<FloatGroups>> GetFloatGroups()
        {
            return await context.FloatGroups.Where(a => a.FloatType == FloatTypes.Person)
                .Include(a => a.GroupAccounts).ThenInclude(a => a.Account).Include(a => a.FloatGroupRoles)
                .ThenInclude(a => a.Role).ToListAsync();
        }

        /// <summary>
        /// Plans for one calendar day, with time parts ignored on both sides, numbered from 1 in
        /// the order returned.
        /// </summary>
        public async Task<List<ServicePlanDto>> GetReservedPlans(DateTime date)
        {
            var plans = await context.Set<ElServicePlan>()
                .Where(a => a.Date.Date == date.Date)
                .Include(a => a.Serviceman)
                .ThenInclude(a => a.Person)
                .ThenInclude(a => a.FloatItem)
                .ToListAsync();

            return plans.Select((a, i) => new ServicePlanDto(a, i + 1)).ToList();
        }

        /// <summary>
        /// Yields one id per matching service article, so a customer with two articles on that day
        /// appears twice.
        /// </summary>
        public async Task<List<int>> GetCustomersThatHasServiceInDate(DateTime date, IEnumerable<int> customerIds)
        {
            return await context.Set<ElServiceArticles>().Where(a => a.Service.Date.Date == date.Date &&
                                                                                    customerIds.Contains(a.CustomerId))
                .AsNoTracking().Select(a => a.CustomerId).ToListAsync();
        }

        /// <summary>
        /// Returns contracts lying wholly inside the range. The contract dates are truncated but
        /// the parameters are not, so a startDate with a time part excludes contracts starting that
        /// day, while an endDate at midnight still admits contracts ending that day.
        /// </summary>
        public async Task<IEnumerable<ElContract>> GetContracts(DateTime startDate, DateTime endDate)
        {
            return await context.Set<ElContract>().Where(a => a.StartDate.Date >= startDate && a.EndDate.Date <= endDate)
                .Include(a => a.Person).ThenInclude(a => a.FloatItem).ToListAsync();
        }

        /// <summary>
        /// Pages through the non-deleted sell factors of the current SaleMali, optionally for one
        /// customer, and returns each with its article lines, using one raw SQL query mapped by
        /// Dapper.
        /// </summary>
        public async Task<IEnumerable<SellListDto>> GetSellFactorList(SellFactorFindRequest request)
        {
            string? from = null;
            string? until = null;

            // Both bounds become invariant-culture strings, the lower one at the start of its day
            // and the upper one at the last second of its day.
            if (request.FromDate.HasValue)
                from = request.FromDate.Value
                    .ToString("yyyy-MM-dd 00:00:00", CultureInfo.InvariantCulture);
            if (request.UntilDate.HasValue)
                until = request.UntilDate.Value
                    .Date.AddDays(1).AddSeconds(-1)
                    .ToString("yyyy-MM-dd 23:59:59", CultureInfo.InvariantCulture);

            // The CTE picks the page first: factors are sorted by UId descending, Skip rows are
            // skipped and Take rows kept, so paging counts factors rather than article lines. Only
            // then are the lines joined, and the outer query returns the page in ascending UId;
            // UIds 1 to 100 with Skip 0 and Take 20 give factors 81 to 100. Inner joins drop a
            // factor that has no lines, and HasTaxFactor is 1 when any TrTaxFactors row points at
            // the factor.
            var query = $@"WITH SellFactors AS (
	SELECT Id, UId, Date, Time, IsFormal, Cost, Extra, Discount, [Desc], Serial, FactorType, IsCash,
		ExpireDate, UpdatedAt, CustomerId, UserId, UpdatedById, FormalUId, 
        (CASE WHEN EXISTS (SELECT 1 FROM TrTaxFactors WHERE SellFactorId = sf.Id) THEN 1 ELSE 0 END) HasTaxFactor
	FROM TrSellFactors sf
	WHERE SaleMaliId = @SaleMaliId AND IsDeleted = 0
		AND (@CustomerId IS NULL OR CustomerId = @CustomerId)
	ORDER BY UId DESC
	OFFSET @Skip ROWS
	FETCH NEXT @Take ROWS ONLY)

SELECT sf.Id, sf.UId, sf.Date, sf.Time, sf.IsFormal, sf.Cost, sf.Extra, sf.Discount, sf.[Desc], sf.Serial, sf.FactorType,
		sf.ExpireDate, sf.UpdatedAt, sf.IsCash, fi.Name Customer, u.Name [User], doc.UId DocUId, updater.Name Updater,
		sf.HasTaxFactor, sf.FormalUId,
		sfa.Id, sfa.Avarez, sfa.Tax, sfa.Discount, sfa.FinalPrice, sfa.Price, sfa.Quantity, sfa.Row, sfa.TotalPrice,
		p.Name Product,
		c.Name Cat,
		un.Name Unit,
		w.Name Warehouse
		FROM SellFactors sf
		JOIN FloatItems fi ON fi.Id = sf.CustomerId
		JOIN MainUsers u ON u.Id = sf.UserId
		JOIN TrSellFactorArticles sfa ON sfa.SellFactorId = sf.Id
			JOIN TrProducts p ON p.Id = sfa.ProductId
				JOIN TrCats c ON c.Id = p.CatId
			JOIN TrUnits un ON un.Id = sfa.UnitId
			JOIN TrWarehouses w ON w.Id = sfa.WarehouseId
		LEFT JOIN AccDocReferences dr ON dr.SellFactorId = sf.Id
			LEFT JOIN AccDocs doc ON doc.Id = dr.DocId
		LEFT JOIN MainUsers updater ON updater.Id = sf.UpdatedById
	ORDER BY sf.UId";

            // Dapper yields one row per article line; this map keeps the first factor object seen
            // for each Id and appends every row's article to it, collapsing the repeated factor
            // columns into one entry.
            var result = new Dictionary<int, SellListDto>();

            // With no splitOn given, Dapper splits each row at the next column named Id, so sfa.Id
            // and the columns after it fill SellArticleListDto, and the columns before it fill
            // SellListDto.
            await connection.QueryAsync<SellListDto, SellArticleListDto, SellListDto>(query,
                (f, a) =>
                {
                    result.TryAdd(f.Id, f);
                    result[f.Id].Articles.Add(a);
                    return f;
                }, new
                {
                    request.FromUId,
                    request.UntilUId,
                    FromDate = from,
                    UntilDate = until,
                    request.FactorReason,
                    request.FactorType,
                    CustomerId = request.PersonId,
                    request.SourceType,
                    request.CashNum,
                    UserId = request.UserId,
                    request.Skip,
                    request.Take,
                    SaleMaliId = ConstValues.SaleMali.Id,
                    request.HasTaxFactor
                });

            return result.Values;
        }

        /// <summary>
        /// The name filter is a substring match, and Skip and Take apply to an unordered query, so
        /// which persons land on a page follows whatever order the database returns.
        /// </summary>
        public async Task<IEnumerable<FloatPersons>> GetPersons(CustomerFindRequest req)
        {
            return await context.Set<FloatPersons>()
                .Where(a => string.IsNullOrEmpty(req.PersonName) || a.FloatItem.Name.Contains(req.PersonName))
                .Include(a => a.FloatItem)
                .Skip(req.Skip)
                .Take(req.Take).ToListAsync();
        }

        /// <summary>
        /// Counts with the same name filter used by GetGroupPersons when GroupId is set, and by
        /// GetPersons with a request otherwise; the call runs synchronously.
        /// </summary>
        public int GetAllPersonsCount(CustomerFindRequest req)
        {
            if (req.GroupId.HasValue)
                return context.Set<ElPersonGroupItem>().Where(a => a.GroupId == req.GroupId &&
                                                                   (string.IsNullOrEmpty(req.PersonName) || a.Person.FloatItem.Name.Contains(req.PersonName)))
                    .Count();

            return context.Set<FloatPersons>()
                .Where(a => string.IsNullOrEmpty(req.PersonName) || a.FloatItem.Name.Contains(req.PersonName))
                .Count();
        }

        /// <summary>
        /// For each listed person, picks the contract that ends soonest among those ending today or
        /// later; persons without such a contract are absent from the map.
        /// </summary>
        public async Task<Dictionary<int, ElContract>> GetActiveContracts(List<int> personIds)
        {
            return await context.Set<ElContract>().Where(a =>
                    personIds.Contains(a.PersonId) && a.EndDate.Date >= DateTime.Now.Date).AsNoTracking()
                .GroupBy(a => a.PersonId).ToDictionaryAsync(a => a.Key,
                    a => a.OrderBy(d => d.EndDate).FirstOrDefault());
        }

        /// <summary>
        /// Works like GetActiveContracts but for insurances, found through each device's owner: the
        /// earliest end date that is still today or later, per person.
        /// </summary>
        public async Task<Dictionary<int, DateTime?>> GetFirstExpireInsuranceDates(List<int> personIds)
        {
            return await context.Set<ElDeviceInsurance>().Where(a =>
                    personIds.Contains(a.Device.PersonId) && a.EndDate.Date >= DateTime.Now.Date).AsNoTracking()
                .GroupBy(a => a.Device.PersonId).ToDictionaryAsync(a => a.Key,
                    a => a.OrderBy(d => d.EndDate).FirstOrDefault()?.EndDate);
        }

        public async Task<IEnumerable<FloatPersons>> GetGroupPersons(CustomerFindRequest req)
        {
            return await context.Set<ElPersonGroupItem>().Where(a => a.GroupId == req.GroupId &&
                                                                     (string.IsNullOrEmpty(req.PersonName) || a.Person.FloatItem.Name.Contains(req.PersonName)))
                .Include(a => a.Person).ThenInclude(a => a.FloatItem)
                .Select(a => a.Person).ToListAsync();
        }

        /// <summary>
        /// For every person with contracts, gives the start and end of the contract with the latest
        /// EndDate, whether or not that contract is still running.
        /// </summary>
        public async Task<Dictionary<int, (DateTime, DateTime)>> GetLatestCustomerContracts()
        {
            return await context.Set<ElContract>().GroupBy(a => a.PersonId)
                .Select(a => new
                {
                    PersonId = a.Key,
                    StartDate = a.OrderByDescending(x => x.EndDate).First().StartDate,
                    EndDate = a.OrderByDescending(x => x.EndDate).First().EndDate,
                }).AsNoTracking().ToDictionaryAsync(a => a.PersonId,
                    a => new ValueTuple<DateTime, DateTime>(a.StartDate, a.EndDate));
        }

        public async Task<List<FloatPersons>> GetCustomers(List<int> personIds)
        {
            return await context.Set<FloatPersons>().Where(a => personIds.Contains(a.Id))
                .Include(a => a.FloatItem).AsSplitQuery().Include(a => a.Relations)
                .ToListAsync();
        }

        /// <summary>
        /// Latest service date per listed customer; a customer with no service articles is missing
        /// from the map rather than mapped to null.
        /// </summary>
        public async Task<Dictionary<int, DateTime?>> GetLatestServiceDates(List<int> personIds)
        {
            return await context.Set<ElServiceArticles>().Include(a => a.Service).AsNoTracking()
                .Where(a => personIds.Contains(a.CustomerId)).GroupBy(a => a.CustomerId)
                .ToDictionaryAsync(a => a.Key,
                    a => a.OrderByDescending(x => x.Service.Date).FirstOrDefault()?.Service?.Date);
        }

        public async Task<Dictionary<int, DateTime?>> GetLatestReservedDates(List<int> personIds)
        {
            // Latest reserved plan date per listed person; persons without plans are left out.
            return await context.Set<ElServicePlan>().Where(a => personIds.Contains(a.PersonId))
                .GroupBy(a => a.PersonId)
                .ToDictionaryAsync(a => a.Key,
                    a => a.OrderByDescending(x => x.Date).FirstOrDefault()?.Date);
        }

        /// <summary>
        /// Customer ids planned on that day; a customer planned twice appears twice.
        /// </summary>
        public async Task<List<int>> GetCustomerIdsInPlan(DateTime date)
        {
            return await context.Set<ElServicePlan>().Where(a => a.Date.Date == date.Date).Select(a => a.PersonId)
                .ToListAsync();
        }

        /// <summary>
        /// Adds a plan without checking for an existing one on that day, and date is stored with
        /// any time part it carries.
        /// </summary>
        public async Task AddCustomerToPlan(int id, DateTime date)
        {
            var plan = new ElServicePlan { PersonId = id, Date = date };
            await context.Set<ElServicePlan>().AddAsync(plan);
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Removes at most one plan, the first found for that customer and day, and returns quietly
        /// when there is none.
        /// </summary>
        public async Task RemoveCustomerFromPlan(int id, DateTime date)
        {
            var plan = await context.Set<ElServicePlan>()
                .Where(a => a.PersonId == id && a.Date.Date == date.Date)
                .FirstOrDefaultAsync();

            if (plan == null)
                return;

            context.Set<ElServicePlan>().Remove(plan);
            await context.SaveChangesAsync();
        }

        public async Task<List<ElServicePlan>> GetReservedPlans(int customerId)
        {
            return await context.Set<ElServicePlan>().Where(a => a.PersonId == customerId)
                .Include(a => a.Serviceman).ThenInclude(a => a.Person).ThenInclude(a => a.FloatItem).ToListAsync();
        }

        /// <summary>
        /// Detaches a serviceman from every plan on that day by clearing ServicemanId and resetting
        /// IsAdded. Running this before UpdatePlanStatuses for the same day and serviceman leaves
        /// only the new customer list marked as added.
        /// </summary>
        public async Task RevertPreviousPlanStatuses(DateTime date, int servicemanId)
        {
            var plan = await context.Set<ElServicePlan>().Where(a => a.Date.Date == date.Date && a.ServicemanId == servicemanId)
                .ToListAsync();

            if (plan.Any())
            {
                plan.ForEach(a =>
                {
                    a.ServicemanId = null;
                    a.IsAdded = false;
                });
                context.Set<ElServicePlan>().UpdateRange(plan);
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Marks each plan on that day whose customer is listed as added and assigns the serviceman
        /// to it; listed customers without a plan that day are skipped, and when nothing matches,
        /// nothing is saved.
        /// </summary>
        public async Task UpdatePlanStatuses(DateTime date, int servicemanId, List<int> customerIds)
        {
            var plan = await context.Set<ElServicePlan>()
                .Where(a => a.Date.Date == date.Date && customerIds.Contains(a.PersonId))
                .ToListAsync();

            if (plan.Any())
            {
                plan.ForEach(a =>
                {
                    a.IsAdded = true;
                    a.ServicemanId = servicemanId;
                });
                context.Set<ElServicePlan>().UpdateRange(plan);
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Combines service visits (ServiceType 0, priced from the article) and repairs
        /// (ServiceType 1, price 0) into one list with customer and serviceman names. Each filter
        /// is skipped when its parameter is null, and dates keep their time parts, so an Until at
        /// midnight leaves out later visits that day. UNION also drops rows that are identical in
        /// every column.
        /// </summary>
        public async Task<IEnumerable<ServicemanReportDto>> GetServicemanReport(ServiceFindRequest req)
        {
            var query = @"SELECT es.ServicemanId, smi.Name ServicemanName, 0 ServiceType, sa.CustomerId PersonId,
	                fi.Name PersonName, es.Date, sa.Price, sa.Description FROM ElServiceArticles sa
	                JOIN FloatPersons p ON p.Id = sa.CustomerId
		                JOIN FloatItems fi ON fi.Id = p.FloatItemId
	                JOIN ElServices es ON es.Id = sa.ServiceId
		                JOIN ElServicemen sm ON sm.Id = es.ServicemanId
			                JOIN FloatPersons smp ON smp.Id = sm.PersonId
				                JOIN FloatItems smi ON smi.Id = smp.FloatItemId
	                WHERE (@from IS NULL OR es.Date >= @from)
	                AND (@until IS NULL OR es.Date <= @until)
	                AND (@servicemanId IS NULL OR es.ServicemanId = @servicemanId)

                UNION

                SELECT r.ServicemanId, smi.Name ServicemanName, 1 ServiceType, r.PersonId,
	                fi.Name PersonName, r.RepairDate Date, 0 Price, r.Description FROM ElRepairs r 
	                JOIN FloatPersons p ON p.Id = r.PersonId
		                JOIN FloatItems fi ON fi.Id = p.FloatItemId
	                JOIN ElServicemen sm ON sm.ID = r.ServicemanId
		                JOIN FloatPersons smp ON smp.Id = sm.PersonId
			                JOIN FloatItems smi ON smi.Id = smp.FloatItemId
		                WHERE (@from IS NULL OR r.RepairDate >= @from)
	                AND (@until IS NULL OR r.RepairDate <= @until)
	                AND (@servicemanId IS NULL OR r.ServicemanId = @servicemanId)";

            return await connection.QueryAsync<ServicemanReportDto>(query, new
            {
                from = req.From,
                until = req.Until,
                servicemanId = req.ServicemanId
            });
        }
    }
}
