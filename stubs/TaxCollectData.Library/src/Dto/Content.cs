// Stand-in for TaxCollectData.Library (the tax authority's client; not served here): invoice DTOs and inquiry results.
namespace TaxCollectData.Library.Dto.Content;

public class InvoiceDto
{
    public InvoiceHeaderDto Header { get; set; }
    public List<InvoiceBodyDto> Body { get; set; }
    public List<PaymentDto> Payments { get; set; }
}

public class InvoiceHeaderDto
{
    public string Taxid { get; set; }
    public long? Indatim { get; set; }
    public int? Inty { get; set; }
    public string Inno { get; set; }
    public string Irtaxid { get; set; }
    public int? Inp { get; set; }
    public int? Ins { get; set; }
    public string Tins { get; set; }
    public int? Tob { get; set; }
    public string Bid { get; set; }
    public string Tinb { get; set; }
    public string Bbc { get; set; }
    public decimal? Tprdis { get; set; }
    public decimal? Tdis { get; set; }
    public decimal? Tadis { get; set; }
    public decimal? Tvam { get; set; }
    public decimal? Todam { get; set; }
    public decimal? Tbill { get; set; }
    public int? Setm { get; set; }
    public decimal? Tax17 { get; set; }
}

public class InvoiceBodyDto
{
    public string Sstid { get; set; }
    public string Sstt { get; set; }
    public string Mu { get; set; }
    public decimal? Am { get; set; }
    public decimal? Fee { get; set; }
    public decimal? Prdis { get; set; }
    public decimal? Dis { get; set; }
    public decimal? Adis { get; set; }
    public decimal? Vra { get; set; }
    public decimal? Vam { get; set; }
    public decimal? Tsstam { get; set; }
}

public class PaymentDto
{
    public int? Pmt { get; set; }
    public decimal? Pv { get; set; }
    public long? Pdt { get; set; }
    public string Trn { get; set; }
}

// Status is SUCCESS, FAILED or NOT_FOUND; Data is a JSON object { success, error: [{code, message}], warning: [] }
// whose ToString() is its JSON text.
public class InquiryResultModel
{
    public string ReferenceNumber { get; set; }
    public string Uid { get; set; }
    public string Status { get; set; }
    public object Data { get; set; }
}
