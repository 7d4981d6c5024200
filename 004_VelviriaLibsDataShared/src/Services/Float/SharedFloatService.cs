/*
 * Passes float person, group and item queries through to the float repository, mostly unchanged.
 * GetFloatRemains holds the only logic: it fetches float document articles for a request, groups
 * them by float item, and nets each group's debits against its credits. GetPersons wraps the
 * repository list in a success response.
 */
using Velviria.Libs.Data.Shared.Repositories.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using System.Data.SqlClient;

namespace Velviria.Libs.Data.Shared.Services.Float
{
    public class SharedFloatService : ISharedFloatService
    {
        private readonly ISharedFloatRepository repo;
        private readonly SqlConnection connection;
        public SharedFloatService(ISharedFloatRepository repo, DapperConnection connection)
        {
            this.repo = repo;
            // The connection is fetched once here and kept for the service's lifetime.
            this.connection = connection.GetConnection();
        }
        public async Task<FloatPersons> InsertPerson(FloatPersons person, int floatGroupId)
        {
            return await repo.InsertPerson(person, floatGroupId);
        }
        public FloatPersons GetSystemPerson()
        {
            return repo.GetSystemPerson();
        }
        public async Task<IEnumerable<FloatItemGroupDto>> GetFloatItemGroups(FloatTypes floatType)
        {
            return await repo.GetFloatItemGroupDtos(floatType);
        }
        public IEnumerable<FloatGroups> GetFloatGroupsWithAccounts(FloatTypes floatType = FloatTypes.Person)
        {
            return repo.GetFloatGroupsWithAccounts(floatType);
        }
        public async Task<Dictionary<int, decimal>> GetFloatRemains(FloatRequest floatRequest)
        {
            var result = new Dictionary<int, decimal>();
            var floatDocArticles = await repo.GetFloatRemains(floatRequest);
            // Produces one entry per distinct FloatItemId, so items with no matching articles are
            // absent rather than zero.
            return floatDocArticles.GroupBy(a => a.FloatItemId).ToDictionary(a => a.Key, a => GetFloatItemRemain(a.ToList()));
        }
        public IQueryable<FloatItems> GetFloatItems(FloatTypes? floatType)
        {

            return repo.GetFloatItems(floatType);
        }
        /// <summary>
        /// Debits add and credits subtract, so a positive result means debits exceed credits. For
        /// example, debits of 500 and 150 with a credit of 200 give 450. Articles of any other
        /// nature are ignored, and an empty list gives 0.
        /// </summary>
        decimal GetFloatItemRemain(List<FloatDocArticles> articles)
        {
            var amount = default(decimal);
            amount += articles.Where(a => a.DocArticle.Type == ArticleNature.Bedehkar)
                             .Sum(a => a.DocArticle.Amount);
            amount -= articles.Where(a => a.DocArticle.Type == ArticleNature.Bestankar)
                            .Sum(a => a.DocArticle.Amount);
            return amount;
        }
        public IQueryable<FloatGroups> GetFloatGroups(FloatTypes floatType)
        {
            return repo.GetFloatGroups(floatType);
        }
        public async Task<ListResponseBase<FloatPersons>> GetPersons()
        {
            // Always reports success with the repository list; a failure in the repository call
            // surfaces only as an exception.
            return ListResponseBase<FloatPersons>.Success(await repo.GetPersons());
        }
        public async Task<FloatPersons> GetPerson(int floatItemId)
        {
            return await repo.GetPerson(floatItemId);
        }
    }
}
