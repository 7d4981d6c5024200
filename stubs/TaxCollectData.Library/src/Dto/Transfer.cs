// Stand-in for TaxCollectData.Library (the tax authority's client; not served here): responses of the client's calls.
namespace TaxCollectData.Library.Dto.Transfer;

public class TaxResponse<TBody>
{
    public int Status { get; set; }
    public TBody Body { get; set; }
}

public class AsyncResponseModel
{
    public long Timestamp { get; set; }
    public HashSet<PacketResponse> Result { get; set; } = new();
    public List<ErrorModel> Errors { get; set; } = new();
}

public class PacketResponse
{
    public string Uid { get; set; }
    public string ReferenceNumber { get; set; }
    public string ErrorCode { get; set; }
    public string ErrorDetail { get; set; }

    public override string ToString() => $"{Uid} {ReferenceNumber} {ErrorCode} {ErrorDetail}".Trim();
}

public class ErrorModel
{
    public string Code { get; set; }
    public string Detail { get; set; }

    public override string ToString() => $"{Code}: {Detail}";
}

public class ServerInformationModel
{
    public long ServerTime { get; set; }
    public string AddressBase { get; set; }
}

public class TokenModel
{
    public string Token { get; set; }
    public long ExpiresIn { get; set; }
}

public class FiscalInformationModel
{
    public string MemoryId { get; set; }
    public string FiscalStatus { get; set; }
}
