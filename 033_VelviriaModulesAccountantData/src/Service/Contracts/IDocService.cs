using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Accountant.Data.Models.Dto;

namespace Velviria.Modules.Accountant.Data.Service.Contracts;

public interface IDocService
{
    AccDocs AddDoc(AccDocs doc);
    Task<IEnumerable<DocDto>> GetDocs(DocFindRequest request);
    int GetLatestDocUId();
    Task UpdateDocs(IEnumerable<AccDocs> docs);
    Task<IEnumerable<TarazDto>> GetTarazReport(DateTime from, DateTime until);
    Task<IEnumerable<MatrixArticleDto>> GetMatrixReport(DateTime from, DateTime until, string accountCode);
}
