using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Libs.Data.Shared.Repositories.Account.Contracts;

public interface ISharedAccountRepository
{
    Task RemoveDocs(IEnumerable<int> docIds);
    void RemoveDoc(AccDocs doc);
    Task<AccDocs> GetDocById(int docId);
    Task<IEnumerable<FloatGroupAccounts>> GetAllGroupAccounts();
    Task<IEnumerable<DocDto>> GetDocs(DocFindRequest request);
    Task<List<AccountDto>> GetRawAccountsWithParent(bool withCode = true);
    Task<IEnumerable<AccTankhah>> GetTankhahItems();
    Task<IEnumerable<FloatGroupAccounts>> GetFloatGroupAccounts();
    Task<IEnumerable<FloatItemGroupDto>> GetFloatItemGroupDtos(FloatTypes? floatType = null);
    AccDocs InsertDoc(AccDocs doc);
    int GetLatestDocUId(int saleMaliId);
    Task<List<AccDocArticles>> GetAccountRemain(AccFindRequest req);
    AccAccounts? GetSelectedAccount(SelectedAccountTypes accountType);
    Task<IEnumerable<AccSelectedAccounts>> GetSelectedAccounts();
    AccDocs UpdateDoc(AccDocs doc);
    AccDocs GetDocFromReference(DocReferenceTypes referenceType, int refId);
    Task<FloatItems?> GetPerson(int customerId);
}
