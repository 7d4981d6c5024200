using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Models;
using TaxCollectData.Library.Abstraction;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Transfer;

namespace Velviria.Modules.Trade.Data.Service.Contracts;

public interface ITaxService
{
    string GenerateTaxId(long serial, DateTime now, string clientId);
    int GetSellIns(OldTxType txType);
    string GetSellIrtaxid(TrSellFactors factor, int ins);
    List<InvoiceBodyDto> GetServiceInvoiceArticles(List<TrServiceFactorArticles> articles);
    string GetServiceIrtaxid(TrServiceFactors factor, int ins);
    InvoiceDto GetServiceInvoice(ServiceInvoiceInput input);
    InvoiceDto GetSellInvoice(InvoiceInput input, TrBackOfSells backOfSell = null);
    List<InvoiceBodyDto> GetSellInvoiceArticles(List<TrSellFactorArticles> articles, List<TrBackOfSellArticles> backOfSellArticles);
    ITaxApis GetTaxApi(string memberId, string privateKey);
    Task<List<PacketResponse>> SendInvoices(List<InvoiceDto> factors, ITaxApis taxApi);
    Task<List<InquiryResultModel>> GetInvoiceStatus(List<string> references, ITaxApis taxApi);
}
