// Stand-in for TaxCollectData.Library (the tax authority's client; not served here): checks an invoice's fields before sending.
using TaxCollectData.Library.Dto.Content;

namespace TaxCollectData.Library.Business;

internal static class InvoiceValidator
{
    // Amount checks allow one unit of rounding difference.
    private const decimal Tolerance = 1m;

    public static List<(string Code, string Message)> Validate(InvoiceDto invoice, string clientId, DateTimeOffset now)
    {
        var errors = new List<(string, string)>();
        void Add(string code, string message) => errors.Add((code, message));

        var h = invoice?.Header;
        if (h is null)
        {
            Add("header", "invoice header is missing");
            return errors;
        }

        var reason = TaxIdGenerator.Check(h.Taxid, out var idClient, out var idDays, out var idSerial);
        if (reason != null)
            Add("taxid", reason);
        else
        {
            if (!string.Equals(idClient, clientId?.Trim(), StringComparison.OrdinalIgnoreCase))
                Add("taxid", $"tax id belongs to memory id {idClient}, not {clientId}");
            if (h.Indatim is > 0 && Math.Abs(TaxIdGenerator.DaysSinceEpoch(DateTimeOffset.FromUnixTimeMilliseconds(h.Indatim.Value).UtcDateTime) - idDays) > 1)
                Add("taxid", "tax id date does not match the invoice date");
            if (long.TryParse(h.Inno, System.Globalization.NumberStyles.HexNumber, null, out var inno) && inno != idSerial)
                Add("inno", "invoice serial does not match the tax id serial");
        }

        if (string.IsNullOrWhiteSpace(h.Inno) || h.Inno.Length > 10)
            Add("inno", "invoice serial must have 1 to 10 characters");
        if (h.Indatim is null or <= 0)
            Add("indatim", "invoice date is missing");
        else if (DateTimeOffset.FromUnixTimeMilliseconds(h.Indatim.Value) > now.AddDays(1))
            Add("indatim", "invoice date is in the future");
        if (h.Inty is not (1 or 2 or 3))
            Add("inty", "invoice type must be 1, 2 or 3");
        if (h.Inp is null or < 1 or > 7)
            Add("inp", "invoice pattern must be 1 to 7");
        if (h.Ins is null or < 1 or > 4)
            Add("ins", "invoice subject must be 1 to 4");
        else if (h.Ins != 1 && string.IsNullOrWhiteSpace(h.Irtaxid))
            Add("irtaxid", "a corrective, cancelling or return invoice needs the referenced tax id");
        else if (h.Ins != 1 && TaxIdGenerator.Check(h.Irtaxid, out _, out _, out _) is { } refReason)
            Add("irtaxid", "referenced " + refReason);
        if (string.IsNullOrWhiteSpace(h.Tins) || !h.Tins.All(char.IsAsciiDigit) || h.Tins.Length is < 10 or > 14)
            Add("tins", "seller's economic code must have 10 to 14 digits");
        if (h.Inty == 1 && string.IsNullOrWhiteSpace(h.Tinb) && string.IsNullOrWhiteSpace(h.Bid))
            Add("tinb", "a type 1 invoice needs the buyer's economic code or national id");
        if (!string.IsNullOrWhiteSpace(h.Tinb) && (!h.Tinb.All(char.IsAsciiDigit) || h.Tinb.Length is < 10 or > 14))
            Add("tinb", "buyer's economic code must have 10 to 14 digits");
        if (!string.IsNullOrWhiteSpace(h.Bid) && (!h.Bid.All(char.IsAsciiDigit) || h.Bid.Length is < 10 or > 12))
            Add("bid", "buyer's national id must have 10 to 12 digits");
        if (h.Tob is < 1 or > 6)
            Add("tob", "buyer type must be 1 to 6");
        if (!string.IsNullOrEmpty(h.Bbc) && h.Bbc.Length != 4)
            Add("bbc", "buyer's branch code must have 4 characters");
        if (h.Setm is null or < 1 or > 3)
            Add("setm", "settlement method must be 1, 2 or 3");

        var body = invoice.Body ?? new List<InvoiceBodyDto>();
        if (body.Count == 0)
            Add("body", "invoice has no lines");
        for (var i = 0; i < body.Count; i++)
        {
            var b = body[i];
            var at = $" (line {i + 1})";
            if (b is null)
            {
                Add("body", "empty line" + at);
                continue;
            }
            if (string.IsNullOrWhiteSpace(b.Sstid) || b.Sstid.Length != 13 || !b.Sstid.All(char.IsAsciiDigit))
                Add("sstid", "goods/service id must have 13 digits" + at);
            if (string.IsNullOrWhiteSpace(b.Sstt))
                Add("sstt", "goods/service description is missing" + at);
            if (string.IsNullOrWhiteSpace(b.Mu))
                Add("mu", "unit of measure is missing" + at);
            if (b.Am is null || b.Am < 0 || (h.Ins == 1 && b.Am == 0))
                Add("am", "quantity must be positive" + at);
            if (b.Fee is null or < 0)
                Add("fee", "unit price must not be negative" + at);
            var prdis = b.Prdis ?? 0;
            var dis = b.Dis ?? 0;
            var adis = b.Adis ?? 0;
            var vam = b.Vam ?? 0;
            if (b.Am is not null && b.Fee is not null && Math.Abs(Math.Floor(b.Am.Value * b.Fee.Value) - prdis) > Tolerance)
                Add("prdis", "amount before discount is not quantity times unit price" + at);
            if (dis < 0 || dis > prdis)
                Add("dis", "discount must be between zero and the amount" + at);
            if (Math.Abs(prdis - dis - adis) > Tolerance)
                Add("adis", "amount after discount is not amount minus discount" + at);
            if (b.Vra is < 0 or > 100)
                Add("vra", "VAT rate must be 0 to 100" + at);
            else if (Math.Abs(Math.Floor(adis * (b.Vra ?? 0) / 100) - vam) > Tolerance)
                Add("vam", $"VAT {vam:0.##} does not match rate {b.Vra ?? 0:0.##}% of {adis:0.##}" + at);
            if (Math.Abs(adis + vam - (b.Tsstam ?? 0)) > Tolerance)
                Add("tsstam", "line total is not amount after discount plus VAT" + at);
        }

        void Total(string code, decimal? total, decimal sum)
        {
            if (Math.Abs((total ?? 0) - sum) > Tolerance)
                Add(code, $"total {total ?? 0:0.##} does not equal the sum of the lines {sum:0.##}");
        }

        var lines = body.Where(b => b != null).ToList();
        Total("tprdis", h.Tprdis, lines.Sum(b => b.Prdis ?? 0));
        Total("tdis", h.Tdis, lines.Sum(b => b.Dis ?? 0));
        Total("tadis", h.Tadis, lines.Sum(b => b.Adis ?? 0));
        Total("tvam", h.Tvam, lines.Sum(b => b.Vam ?? 0));
        Total("tbill", h.Tbill, lines.Sum(b => b.Tsstam ?? 0) + (h.Todam ?? 0));

        var paid = invoice.Payments?.Where(p => p != null).ToList() ?? new List<PaymentDto>();
        if (paid.Any(p => p.Pv is null or <= 0))
            Add("pv", "a payment has no positive amount");
        if (paid.Sum(p => p.Pv ?? 0) > (h.Tbill ?? 0) + Tolerance)
            Add("pv", "payments exceed the invoice total");
        return errors;
    }
}
