/*
 * Configures the shared tax API service with a memory id and signing key, then runs server
 * information, token, fiscal information and invoice submission in turn, returning the packet
 * responses or throwing with error details.
 */
using System.Linq;
using Newtonsoft.Json;
using TaxCollectData.Library;
using TaxCollectData.Library.Abstraction;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Config;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Properties;
using TaxCollectData.Library.Dto.Transfer;
using TaxCollectData.Library.Enums;

namespace Velviria.Modules.Trade.TaxSender;

class Send
{
    private readonly ITaxApis _api;

    private readonly string memoryId;

    public Send(string memoryId, string privateKey, List<InvoiceDto> invoices)
    {
        // Removes line breaks so a key pasted across several lines reaches the signatory config as
        // one string.
        privateKey = privateKey.Trim().Replace("\n", "").Replace("\r", "").Trim();
        TaxApiService.Instance.Init(memoryId, new SignatoryConfig(privateKey), new NormalProperties(ClientType.SelfManagement),
            addressBase: "https://tp.tax.gov.ir/req/api/");
        _api = TaxApiService.Instance.TaxApis;
        this.memoryId = memoryId;
        this.invoices = invoices;
    }

    public List<InvoiceDto> invoices { get; }

    /// <summary>
    /// The steps run in this order, so the token is requested before fiscal information and invoice
    /// submission.
    /// </summary>
    public async Task<List<PacketResponse>> RunAsync()
    {
        this.GetServerInformation();
        this.GetToken();
        this.GetFiscalInformation();
        return (await this.SendInvoicesAsync()).ToList();
    }

    public void GetServerInformation()
    {
        _api.GetServerInformation();
    }

    void GetToken()
    {
        _api.RequestToken();
    }

    async Task<HashSet<PacketResponse>> SendInvoicesAsync()
    {
        var results = await _api.SendInvoicesAsync(invoices).ConfigureAwait(false);
        // A null or empty result set is treated as failure, and the error details are joined one
        // per line into the exception message.
        if (results?.Body?.Result is not null && results.Body.Result.Any())
        {
            return results.Body.Result;
        }

        throw new Exception(string.Join('\n', results?.Body?.Errors?.Select(error => error.Detail)));
    }

    void GetFiscalInformation()
    {
        _api.GetFiscalInformation(memoryId);
    }
}
