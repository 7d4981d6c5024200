using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Models.Dto;

namespace Velviria.Modules.Accountant.Data.Repository.Contract;

public interface IAccountRepository
{
    #region Codings
    Task<IEnumerable<AccAccounts>> GetAllAccounts(AccountNatures? nature);
    Task<List<AccountDto>> GetRawAccountsWithParent(bool withCode = true);
    bool IsCodingExists(string code);
    int InsertAccount(AccAccounts account);
    Task UpdateAccount(AccAccounts account);
    Task<bool> HasAccDocArticles(AccAccounts account);
    Task UpdateDocArticlesAccountToChild(AccAccounts parent, AccAccounts child);
    Task<bool> IsDocExistsForCoding(int accountId);
    Task<bool> IsSelectedExistsForCoding(int accountId);
    Task RemoveCoding(AccAccounts account);
    #endregion

    #region Documents
    Task BeginTransaction();
    Task CommitTransaction();
    Task RollbackTransaction();
    int GetLatestDocUId(int saleMaliId);
    Task<int?> GetLatestDocUIdAsync(int saleMaliId);
    Task<IReadOnlyDictionary<int, bool>> GetAllDocUIds();
    Task<bool> GetAnyDocCat(DocCats cat);
    Task<AccDocs> GetDoc(int uId);
    Task<AccDocs> GetFullDocById(int docId);
    Task<DocDto> GetDocDto(int docId);
    Task<IEnumerable<DocDto>> GetDocs(List<int> docIds);
    Task<IEnumerable<DocListDto>> GetDocList(DocFindRequest request);
    int GetAllDocsCount(DocFindRequest request);
    Task<int> InsertDocAsync(AccDocs doc);
    Task UpdateDocAsync(AccDocs doc);
    void DeleteDoc(AccDocs doc);
    Task<DocDto> MergeDocs(AccDocs mergedDoc, List<DocDto> docs);
    Task UnmergeDoc(AccDocs mergedDoc);
    void ReOrderDocs();
    bool CloseDocExists(int saleMaliId, out int docId);
    bool PLDocExists(int saleMaliId, out int docId);
    Task<IEnumerable<AccDocArticles>> GetReviewAccountArticles(AccFindRequest request);
    Task<List<AccDocReferences>> ExtractFactorFromDoc(List<int> docIds);
    IEnumerable<AccDocAutoDescs> GetDocAutoDescs();
    AccDocAutoDescs InsertDocAutoDesc(AccDocAutoDescs autoDesc);
    AccDocAutoDescs UpdateDocAutoDesc(AccDocAutoDescs autoDesc);
    void RemoveDocAutoDesc(AccDocAutoDescs autoDesc);
    #endregion

    #region Floats
    Task<IEnumerable<FloatGroupAccounts>> GetFloatGroupAccounts();
    IEnumerable<FloatGroups> GetFloatGroups(FloatTypes floatType);
    Task<IEnumerable<FloatItemGroupDto>> GetFloatGroups(FloatTypes floatType, int accountId, string query, CancellationToken cancellationToken);
    Task<IEnumerable<FloatGroups>> GetFloatGroupsAsync(FloatTypes floatType);
    Task<IEnumerable<FloatGroupItem>> GetFloatGroupWithItems(FloatTypes floatType);
    Task<IEnumerable<FloatItemGroupDto>> GetFloatItemGroups(int accountId, FloatTypes floatType);
    Task<IEnumerable<FloatItems>> GetFloatItems(FloatTypes floatType, int? floatGroupId);
    Task<IEnumerable<FloatItems>> GetFloats(FloatTypes floatType, int? floatGroupId, string query, CancellationToken cancellationToken);
    FloatGroups InsertFloatGroup(FloatGroups group);
    FloatGroups EditFloatGroup(FloatGroups group);
    void RemoveFloatGroup(FloatGroups group);
    Task<bool> IsFloatGroupUsedInDocs(int floatGroupId);
    Task<bool> IsFloatItemUsedInDocs(int floatItemId);
    Task<IEnumerable<PersonDto>> GetPersonList();
    Task<IEnumerable<FloatPersons>> GetSimplePersons();
    Task<FloatPersons> GetPerson(int floatItemId);
    int? GetLatestPersonUId();
    Task<FloatPersons> InsertPerson(FloatPersons person);
    Task<FloatPersons> EditPerson(FloatPersons person);
    void RemovePerson(FloatPersons person);
    Task<IEnumerable<FloatCostCenters>> GetCostCenters();
    int? GetLatestCostCenterUId();
    FloatCostCenters InsertCostCenter(FloatCostCenters costCenter);
    FloatCostCenters EditCostCenter(FloatCostCenters costCenter);
    Task<IEnumerable<FloatProjects>> GetProjects();
    int? GetLatestProjectUId();
    FloatProjects InsertProject(FloatProjects project);
    FloatProjects EditProject(FloatProjects project);
    void RemoveFloatProject(FloatProjects project);
    #endregion

    #region Reports
    Task<IEnumerable<LedgerDto>> GetLedgerReport(DocFindRequest request, AccAccounts account, List<int> docCats);
    Task<IEnumerable<DocArticleDto>> GetLedgerArticles(DocFindRequest request, AccAccounts account, bool withPreAmount);
    Task<IEnumerable<FloatReviewDto>> GetFloatReviewReport(DocFindRequest request);
    Task<IEnumerable<FloatReviewGroupDto>> GetGroupReviewReport(AccFindRequest request, FloatTypes floatType);
    #endregion
}
