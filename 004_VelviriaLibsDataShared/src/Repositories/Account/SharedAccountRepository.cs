/*
 * Reads and writes accounting documents, accounts and float groups through an EF Core
 * DatabaseContext, plus a raw SqlConnection for Dapper queries. Every write method calls
 * SaveChanges itself, so each change is committed at once and no call order is needed between
 * methods. Filtered document lists are built as single LINQ queries that run in the database.
 * GetFloatItemGroupDtos instead runs five plain SQL queries and joins the rows in memory. Other
 * reads use EF includes, and GetAllGroupAccounts also stitches in item groups in memory.
 */
using System.Linq.Expressions;
using Velviria.Libs.Data.Shared.Repositories.Account.Contracts;
using Velviria.Models;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Dapper;
using Microsoft.EntityFrameworkCore;
using System.Data.SqlClient;

namespace Velviria.Libs.Data.Shared.Repositories.Account
{
    public class SharedAccountRepository : ISharedAccountRepository
    {
        private readonly DatabaseContext context;
        /// <summary>
        /// Taken once from DapperConnection in the constructor and shared by every Dapper query in
        /// GetFloatItemGroupDtos; this class never disposes it.
        /// </summary>
        private readonly SqlConnection connection;
        public SharedAccountRepository(DatabaseContext context, DapperConnection connection)
        {
            this.context = context;
            this.connection = connection.GetConnection();
        }

        /// <summary>
        /// Soft delete: loads the matching rows, sets IsDeleted and saves once. Ids with no row are
        /// skipped, and duplicate ids change nothing because the filter uses Contains. An empty
        /// list loads no rows and saves nothing.
        /// </summary>
        public async Task RemoveDocs(IEnumerable<int> docIds)
        {
            var docs = await this.context.Set<Velviria.Models.Entities.AccDocs>()
             .Where(a => docIds.Contains(a.Id))
            .ToListAsync();
            docs.ForEach(a => a.IsDeleted = true);
            context.Set<Velviria.Models.Entities.AccDocs>().UpdateRange(docs);
            await context.SaveChangesAsync();
        }
        /// <summary>
        /// Unlike RemoveDocs, this deletes the row itself and commits with a synchronous
        /// SaveChanges.
        /// </summary>
        public void RemoveDoc(AccDocs doc)
        {
            context.Remove(doc);
            context.SaveChanges();
        }

        /// <summary>
        /// FirstOrDefaultAsync returns null when no document has this id, even though the return
        /// type is not marked nullable.
        /// </summary>
        public async Task<AccDocs> GetDocById(int docId)
        {
            return await context.Set<AccDocs>()
            .FirstOrDefaultAsync(a => a.Id == docId);
        }
        /// <summary>
        /// Leaves out deleted group accounts and accounts whose group is deleted. It then loads
        /// every item-group link whose item is not deleted in one second query. Each group's
        /// ItemGroups list is filled in memory by FloatGroupId rather than with one query per
        /// group. Any ItemGroups list already on the group is replaced.
        /// </summary>
        public async Task<IEnumerable<Velviria.Models.Entities.FloatGroupAccounts>> GetAllGroupAccounts()
        {
            var groupAccounts = await this.context.FloatGroupAccounts.Where(a => !a.IsDeleted && !a.FloatGroup.IsDeleted)
            .Include(a => a.FloatGroup)
            .ToListAsync();
            var allGroupItems = await this.context.Set<Velviria.Models.Entities.FloatItemGroups>().Include(a => a.FloatItem).Where(a => !a.FloatItem.IsDeleted).ToListAsync();
            groupAccounts.ForEach(a => a.FloatGroup.ItemGroups = allGroupItems.Where(x => x.FloatGroupId == a.FloatGroupId).ToList());
            return groupAccounts;
        }

        /// <summary>
        /// Every null or empty request field turns its filter off. Only non-deleted, non-merged
        /// documents (MergingDocId null or 0) of the SaleMali period in ConstValues are kept. Date
        /// bounds compare dates only, so Until takes in that whole day. Query matches any substring
        /// of Desc. The person, group and account filters pass when any child article matches. A
        /// null Skip or Take pages nothing away. Merged documents return MergingArticles as their
        /// articles; others return Children. AsSplitQuery sends the many includes as separate SQL
        /// queries instead of one wide join.
        /// </summary>
        public async Task<IEnumerable<DocDto>> GetDocs(DocFindRequest request)
        {
            return await this.context.AccDocs
            .Where(a => (a.MergingDocId == null || a.MergingDocId == 0)
            && a.SaleMaliId == ConstValues.SaleMali.Id
            && !a.IsDeleted
            && (!request.From.HasValue || a.DocDate.Date >= request.From.Value.Date)
            && (!request.Until.HasValue || a.DocDate.Date <= request.Until.Value.Date)
            && (string.IsNullOrEmpty(request.Query) || EF.Functions.Like(a.Desc, string.Format("%{0}%", request.Query)))
            && (!request.FromNum.HasValue || a.UId >= request.FromNum)
            && (!request.UntilNum.HasValue || a.UId <= request.UntilNum)
            && (!request.Cat.HasValue || a.Cat == request.Cat)
            && (!request.UserId.HasValue || a.UserId == request.UserId)
            && (!request.PersonGroupId.HasValue || a.Children.Any(x => x.FloatDocArticles.Any(z => z.FloatGroupId == request.PersonGroupId)))
            && (!request.PersonId.HasValue || a.Children.Any(x => x.FloatDocArticles.Any(z => z.FloatItemId == request.PersonId)))
            && (!request.AccountId.HasValue || a.Children.Any(x => x.AccountId == request.AccountId)))
            .Include(a => a.Children)
            .ThenInclude(a => a.Account)
            .Include(a => a.Children)
            .ThenInclude(a => a.FloatDocArticles)
            .ThenInclude(a => a.FloatItem)
            .Include(a => a.MergingArticles)
            .ThenInclude(a => a.Account)
            .Include(a => a.MergingArticles)
            .ThenInclude(a => a.FloatDocArticles)
            .ThenInclude(a => a.FloatItem)
            .Include(a => a.User)
            .OrderBy(a => a.DocDate)
            .OrderBy(a => a.UId)
            .Skip(request.Skip ?? 0)
            .Take(request.Take ?? Int32.MaxValue)
            .Select(a => new DocDto() { Doc = a, Articles = a.IsCreateFromMerge ? a.MergingArticles.Select(a => new DocArticleDto() { Article = a}).ToList() 
                                                                                : a.Children.Select(x => new DocArticleDto() { Article = x }).ToList() })
            .AsSplitQuery()
            .ToListAsync();
        }

        /// <summary>
        /// Loads every account in one tracked query. Parent is not included by name, but because
        /// all accounts are tracked together, EF Core fixes up each Parent link, and
        /// GetNameWithParents can walk the chain. For example, Code "101", Desc "Cash" and parent
        /// "Assets" give "101 - Cash &lt;- Assets". A null Code gives " - Cash &lt;- Assets".
        /// </summary>
        public async Task<List<AccountDto>> GetRawAccountsWithParent(bool withCode = true)
        {
            var accounts = await this.context.AccAccounts
            .Select(a => new AccountDto()
            {
                Account = a
            })
            .ToListAsync();
            foreach (var item in accounts)
            {
                var parents = GetNameWithParents(item.Account);
                var code = item.Account.Code ?? "";
                item.NameWithParent = withCode ? code + " - " + parents : parents;
            }
            return accounts.ToList();
        }

        /// <summary>
        /// Returns all tankhah rows, deleted or not, with their Account loaded.
        /// </summary>
        public async Task<IEnumerable<Velviria.Models.Entities.AccTankhah>> GetTankhahItems()
        {
            return await context.AccTankhah.Include(a => a.Account).ToListAsync();
        }
        /// <summary>
        /// Builds the label from the account up to the root, joining names with " &lt;- ". The
        /// Parent chain must end at an account with no parent, or the recursion never stops.
        /// </summary>
        private string GetNameWithParents(Velviria.Models.Entities.AccAccounts acc)
        {
            string nameWithParents = acc.Desc;
            if (acc.Parent != null)
            {
                nameWithParents += " <- " + GetNameWithParents(acc.Parent);
            }
            return nameWithParents;
        }

        /// <summary>
        /// Unlike GetAllGroupAccounts, this keeps group accounts whose own IsDeleted is set and
        /// does not fill ItemGroups.
        /// </summary>
        public async Task<IEnumerable<FloatGroupAccounts>> GetFloatGroupAccounts()
        {
            return await  context.FloatGroupAccounts.Include(a => a.FloatGroup).Where(a => !a.FloatGroup.IsDeleted).ToListAsync();
        }

        public async Task<IEnumerable<Velviria.Models.Dtos.FloatItemGroupDto>> GetFloatItemGroupDtos(FloatTypes? floatType = null)
        {
            var floatItemGroupsQuery = "SELECT FloatItemId, FloatGroupId FROM FloatItemGroups";
            var floatsQuery = "SELECT Id, Name, FloatType, SellFactorDiscountPercent, BuyFactorDiscountPercent  FROM FloatItems WHERE (@floatType IS NULL OR FloatType = @floatType) AND IsDeleted = 0";
            var floatMarketersQuery = "SELECT Id, MarketerGroupId, FloatItemId FROM TrFloatMarketers";
            var floatGroupsQuery = "SELECT Id, Name, FloatType FROM FloatGroups WHERE (@floatType IS NULL OR FloatType = @floatType) AND IsDeleted = 0";
            var groupAccountsQuery = "SELECT Id, AccountId, FloatGroupId FROM FloatGroupAccounts";
            var floats = await this.connection.QueryAsync<FloatItems>(floatsQuery, new {floatType});
            var marketers = await this.connection.QueryAsync<TrFloatMarketers>(floatMarketersQuery);
            var groups = await this.connection.QueryAsync<FloatGroups>(floatGroupsQuery, new {floatType});
            var accounts = await this.connection.QueryAsync<FloatGroupAccounts>(groupAccountsQuery);
            var floatItemGroups = await this.connection.QueryAsync<FloatItemGroups>(floatItemGroupsQuery);
            List<Velviria.Models.Dtos.FloatItemGroupDto> result = new List<FloatItemGroupDto>();
            foreach (var item in floats)
            {
                // Where never returns null, so an item with no marketers gets an empty list.
                var marketersToAdd = marketers.Where(a => a.FloatItemId == item.Id);
                item.FloatMarketers = marketersToAdd?.ToList();
            }
            foreach (var gp in groups)
            {
                var gpAccounts = accounts.Where(a => a.FloatGroupId == gp.Id);
                gp.GroupAccounts = gpAccounts?.ToList();
            }
            // One DTO per link row, kept only when both ends passed the filters. For example, link
            // (item 7, group 3) is dropped if item 7 is deleted or of another float type.
            foreach (var floatItemGroup in floatItemGroups)
            {
                FloatItems? floatItem = floats.FirstOrDefault(a => a.Id == floatItemGroup.FloatItemId);
                FloatGroups? floatGroup = groups.FirstOrDefault(a => a.Id == floatItemGroup.FloatGroupId);
                if (floatItem != null && floatGroup != null)
                    result.Add(new Velviria.Models.Dtos.FloatItemGroupDto()
                    {
                        FloatItem = floatItem,
                        FloatGroup = floatGroup,
                    });
            }
            return result;
        }

        /// <summary>
        /// Commits at once; store-generated values such as an identity key are written back to doc
        /// by SaveChanges.
        /// </summary>
        public AccDocs InsertDoc(AccDocs doc)
        {
            context.AccDocs.Add(doc);
            context.SaveChanges();
            return doc;
        }

        /// <summary>
        /// Reads the highest UId in the given period, for example 5 out of 1, 2 and 5, or 0 when
        /// the period has no documents. Deleted documents are counted too.
        /// </summary>
        public int GetLatestDocUId(int saleMaliId)
        {
            var uid = context.AccDocs.Where(a => a.SaleMaliId == saleMaliId).OrderByDescending(a => a.UId).FirstOrDefault()?.UId;
            return uid ?? 0;
        }

        /// <summary>
        /// Both bounds use GetValueOrDefault, so a null From sets no lower limit. A null Until
        /// becomes DateTime.MinValue, and then no article passes. Results are not tracked, so
        /// changes to them are not saved by this context.
        /// </summary>
        public async Task<List<AccDocArticles>> GetAccountRemain(AccFindRequest req)
        {
            return await context.Set<AccDocArticles>().Where(a => a.Doc.DocDate.Date >= req.From.GetValueOrDefault().Date
            && a.Doc.DocDate.Date <= req.Until.GetValueOrDefault().Date 
            && (req.PersonGroupId == null || a.FloatDocArticles.Any(x => x.FloatGroupId == req.PersonGroupId)))
            .AsNoTracking()
            .Include(a => a.FloatDocArticles)
            .Include(a => a.Doc)
            .AsSplitQuery()
            .ToListAsync();
        }

        /// <summary>
        /// Returns the account of the first row of this type, or null when none exists; with no
        /// ordering, which of several rows wins is not set.
        /// </summary>
        public AccAccounts? GetSelectedAccount(SelectedAccountTypes accountType)
        {
            return context.AccSelectedAccounts.Include(a => a.Account).Where(a => a.SelectedAccountType == accountType).FirstOrDefault()?.Account;
        }

        public async Task<IEnumerable<AccSelectedAccounts>> GetSelectedAccounts()
        {
            return await this.context.AccSelectedAccounts.Include(a => a.Account).ToListAsync();
        }

        /// <summary>
        /// Update marks the document and the entities reachable from it as modified, or as added
        /// when they have no key, then commits.
        /// </summary>
        public AccDocs UpdateDoc(AccDocs doc)
        {
            context.AccDocs.Update(doc);
            context.SaveChanges();
            return doc;
        }

        /// <summary>
        /// The switch sets exactly one of the nine id variables from refId, so only that column is
        /// compared; for example, Receive with 42 matches ReceiveId 42. A type not in the switch
        /// sets none, so the first reference of that type matches. No match returns null.
        /// </summary>
        public AccDocs GetDocFromReference(DocReferenceTypes referenceType, int refId)
        {
            int? buyId = null;
            int? sellId = null;
            int? chequeStatusId = null;
            int? receiveId = null;
            int? productionId = null;
            int? backOfSellFactorId = null;
            int? backOfBuyFactorId = null;
            int? paymentId = null;
            int? serviceFactorId = null;
            if(!buyId.HasValue)
            {
                switch (referenceType)
                {
                    case DocReferenceTypes.BackOfBuyFactor:
                        backOfBuyFactorId = refId;
                        break;
                    case DocReferenceTypes.BuyFactor:
                        buyId = refId;
                        break;
                    case DocReferenceTypes.SellFactor:
                        sellId = refId;
                        break;
                    case DocReferenceTypes.BackOfSellFactor:
                        backOfSellFactorId = refId;
                        break;
                    case DocReferenceTypes.ChequeStatus:
                        chequeStatusId = refId;
                        break;
                    case DocReferenceTypes.Receive:
                        receiveId = refId;
                        break;
                    case DocReferenceTypes.Production:
                        productionId = refId;
                        break;
                    case DocReferenceTypes.Payment:
                        paymentId = refId;
                        break;
                    case DocReferenceTypes.ServiceFactor:
                        serviceFactorId = refId;
                        break;
                }
            }
            return context.AccDocReferences
                .Include(a => a.Doc)
                .ThenInclude(a => a.Children)
                .ThenInclude(a => a.FloatDocArticles)
                .Where(a => a.DocReferenceType == referenceType 
                && (buyId == null || a.BuyFactorId == buyId)
                && (sellId == null || a.SellFactorId == sellId) 
                && (chequeStatusId == null || a.ChequeStatusId == chequeStatusId) 
                && (receiveId == null || a.ReceiveId == receiveId)
                && (productionId == null || a.ProductionId == productionId)
                && (backOfBuyFactorId == null || a.BackOfBuyId == backOfBuyFactorId)
                && (backOfSellFactorId == null || a.BackOfSellId == backOfSellFactorId)
                && (paymentId == null || a.PaymentId == paymentId)
                && (serviceFactorId == null || a.ServiceFactorId == serviceFactorId))
                .Select(a => a.Doc)
                .FirstOrDefault();
        }

        /// <summary>
        /// Looks up a FloatItems row by primary key and returns null when none has that id.
        /// </summary>
        public async Task<Velviria.Models.Entities.FloatItems?> GetPerson(int customerId)
        {
            return await context.Set<FloatItems>().FirstOrDefaultAsync(a => a.Id == customerId);
        }
    }
}
