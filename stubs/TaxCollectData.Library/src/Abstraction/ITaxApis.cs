// Stand-in for TaxCollectData.Library (the tax authority's client; not served here): the client's interfaces.
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Transfer;

namespace TaxCollectData.Library.Abstraction;

public interface ITaxApis
{
    ServerInformationModel GetServerInformation();
    Task<ServerInformationModel> GetServerInformationAsync();
    TokenModel RequestToken();
    Task<TokenModel> RequestTokenAsync();
    FiscalInformationModel GetFiscalInformation(string memoryId);
    Task<TaxResponse<AsyncResponseModel>> SendInvoicesAsync(List<InvoiceDto> invoices);
    Task<List<InquiryResultModel>> InquiryByReferenceIdAsync(List<string> referenceIds);
}

public interface IVerhoffProvider
{
    int GenerateVerhoff(string number);
    bool ValidateVerhoff(string number);
}
