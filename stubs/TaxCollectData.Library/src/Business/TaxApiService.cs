// Stand-in for TaxCollectData.Library (the tax authority's client; not served here): the client entry point and its calls,
// answered here without any network call (the server cannot be reached).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaxCollectData.Library.Abstraction;
using TaxCollectData.Library.Dto.Config;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Properties;
using TaxCollectData.Library.Dto.Transfer;

namespace TaxCollectData.Library.Business;

public class TaxApiService
{
    private ITaxApis taxApis;

    public static TaxApiService Instance { get; } = new();

    public ITaxApis TaxApis => taxApis ?? throw new InvalidOperationException("TaxApiService.Instance.Init has not been called");

    public void Init(string clientId, SignatoryConfig signatoryConfig, NormalProperties normalProperties, string addressBase = null)
    {
        if (string.IsNullOrWhiteSpace(clientId))
            throw new ArgumentException("memory id is required", nameof(clientId));
        taxApis = new TaxApis(clientId.Trim(), signatoryConfig ?? throw new ArgumentNullException(nameof(signatoryConfig)),
            normalProperties, addressBase);
    }
}

internal sealed class TaxApis : ITaxApis
{
    // Results of every invoice sent in this process, by reference number, for inquiries.
    private static readonly ConcurrentDictionary<string, InquiryResultModel> Sent = new();
    private static readonly ConcurrentDictionary<string, string> AcceptedTaxIds = new(StringComparer.OrdinalIgnoreCase);

    private readonly string clientId;
    private readonly SignatoryConfig signatory;
    private readonly NormalProperties properties;
    private readonly string addressBase;
    private string token;

    public TaxApis(string clientId, SignatoryConfig signatory, NormalProperties properties, string addressBase)
    {
        this.clientId = clientId;
        this.signatory = signatory;
        this.properties = properties;
        this.addressBase = addressBase;
    }

    public ServerInformationModel GetServerInformation() =>
        new() { ServerTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), AddressBase = addressBase };

    public Task<ServerInformationModel> GetServerInformationAsync() => Task.FromResult(GetServerInformation());

    public TokenModel RequestToken()
    {
        if (clientId.Length != 6 || !clientId.All(char.IsAsciiLetterOrDigit))
            throw new InvalidOperationException($"memory id '{clientId}' is not 6 letters or digits");
        var time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        token = $"{clientId}.{time}.{Sign($"{clientId}|{time}")}";
        return new TokenModel { Token = token, ExpiresIn = time + 3_600_000 };
    }

    public Task<TokenModel> RequestTokenAsync() => Task.FromResult(RequestToken());

    public FiscalInformationModel GetFiscalInformation(string memoryId)
    {
        RequireToken();
        var known = string.Equals(memoryId?.Trim(), clientId, StringComparison.OrdinalIgnoreCase);
        return new FiscalInformationModel { MemoryId = memoryId, FiscalStatus = known ? "ACTIVE" : "NOT_FOUND" };
    }

    public Task<TaxResponse<AsyncResponseModel>> SendInvoicesAsync(List<InvoiceDto> invoices)
    {
        var now = DateTimeOffset.UtcNow;
        var body = new AsyncResponseModel { Timestamp = now.ToUnixTimeMilliseconds() };
        if (token is null)
        {
            body.Errors.Add(new ErrorModel { Code = "401", Detail = "no token: RequestToken must succeed before sending" });
            return Task.FromResult(new TaxResponse<AsyncResponseModel> { Status = 401, Body = body });
        }
        if (invoices is null || invoices.Count == 0)
        {
            body.Errors.Add(new ErrorModel { Code = "400", Detail = "no invoice to send" });
            return Task.FromResult(new TaxResponse<AsyncResponseModel> { Status = 400, Body = body });
        }

        for (var index = 0; index < invoices.Count; index++)
        {
            var invoice = invoices[index];
            var errors = InvoiceValidator.Validate(invoice, clientId, now);
            var taxId = invoice?.Header?.Taxid ?? "";
            if (errors.Count == 0 && !AcceptedTaxIds.TryAdd(taxId, taxId))
                errors.Add(("taxid", $"tax id {taxId} has already been sent"));
            // Each packet is signed with the member's key; the uid comes from the memory id and tax id,
            // the reference number from the signed packet, the send time and its place in the batch.
            var signature = Sign(JsonConvert.SerializeObject(invoice));
            var uid = HashGuid($"{clientId}|{taxId}|{invoice?.Header?.Inno}").ToString();
            var reference = HashGuid($"{uid}|{signature}|{body.Timestamp}|{index}").ToString();
            var packet = new PacketResponse
            {
                Uid = uid,
                ReferenceNumber = reference,
                ErrorCode = errors.Count == 0 ? null : errors[0].Code,
                ErrorDetail = errors.Count == 0 ? null : string.Join("\n", errors.Select(e => e.Message))
            };
            body.Result.Add(packet);
            var data = new JObject
            {
                ["success"] = errors.Count == 0,
                ["error"] = new JArray(errors.Select(e => new JObject { ["code"] = e.Code, ["message"] = e.Message })),
                ["warning"] = new JArray()
            };
            Sent[reference] = new InquiryResultModel
            {
                ReferenceNumber = reference,
                Uid = uid,
                Status = errors.Count == 0 ? "SUCCESS" : "FAILED",
                Data = data
            };
        }

        return Task.FromResult(new TaxResponse<AsyncResponseModel> { Status = 200, Body = body });
    }

    public Task<List<InquiryResultModel>> InquiryByReferenceIdAsync(List<string> referenceIds)
    {
        RequireToken();
        var result = (referenceIds ?? new List<string>()).Select(r => Sent.TryGetValue(r ?? "", out var known)
            ? known
            : new InquiryResultModel
            {
                ReferenceNumber = r,
                Status = "NOT_FOUND",
                Data = new JObject
                {
                    ["success"] = false,
                    ["error"] = new JArray(new JObject { ["code"] = "404", ["message"] = $"reference {r} was not sent by this client" }),
                    ["warning"] = new JArray()
                }
            }).ToList();
        return Task.FromResult(result);
    }

    private void RequireToken()
    {
        if (token is null)
            throw new InvalidOperationException("no token: RequestToken must succeed first");
    }

    private string Sign(string text)
    {
        using var rsa = LoadKey(signatory.PrivateKey);
        return Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(text), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
    }

    // Accepts PEM (line breaks may have been removed) or bare base64, PKCS#8 or PKCS#1.
    private static RSA LoadKey(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
            throw new InvalidOperationException("private key is empty");
        var base64 = Regex.Replace(key, "-----(BEGIN|END)[^-]*-----|\\s", "");
        byte[] der;
        try
        {
            der = Convert.FromBase64String(base64);
        }
        catch (FormatException e)
        {
            throw new InvalidOperationException("private key is not base64", e);
        }
        var rsa = RSA.Create();
        try
        {
            rsa.ImportPkcs8PrivateKey(der, out _);
        }
        catch (CryptographicException)
        {
            try
            {
                rsa.ImportRSAPrivateKey(der, out _);
            }
            catch (CryptographicException e)
            {
                rsa.Dispose();
                throw new InvalidOperationException("private key is not an RSA private key", e);
            }
        }
        return rsa;
    }

    private static Guid HashGuid(string text)
    {
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
        hash[6] = (byte)((hash[6] & 0x0F) | 0x50);
        hash[8] = (byte)((hash[8] & 0x3F) | 0x80);
        return new Guid(hash.AsSpan(0, 16));
    }
}
