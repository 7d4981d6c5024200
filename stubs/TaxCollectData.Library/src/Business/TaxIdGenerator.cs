// Stand-in for TaxCollectData.Library (the tax authority's client; not served here): builds and checks the 22-character tax id.
using System.Globalization;
using TaxCollectData.Library.Abstraction;

namespace TaxCollectData.Library.Business;

// Tax id = memory id (6) + days since 1970-01-01 in hex (5) + serial in hex (10) + Verhoeff digit (1).
// The check digit runs over the decimal form: each memory-id character as a digit or its ASCII code,
// the day count padded to 6 digits and the serial padded to 12.
public class TaxIdGenerator
{
    private readonly IVerhoffProvider verhoffProvider;

    public TaxIdGenerator(IVerhoffProvider verhoffProvider)
    {
        this.verhoffProvider = verhoffProvider ?? throw new ArgumentNullException(nameof(verhoffProvider));
    }

    public string GenerateTaxId(string clientId, long serial, DateTime date)
    {
        if (string.IsNullOrWhiteSpace(clientId) || clientId.Trim().Length != 6)
            throw new ArgumentException("The memory id must have 6 characters", nameof(clientId));
        if (serial < 0 || serial > 0xFF_FFFF_FFFF)
            throw new ArgumentOutOfRangeException(nameof(serial));
        clientId = clientId.Trim().ToUpperInvariant();
        var days = DaysSinceEpoch(date);
        var check = verhoffProvider.GenerateVerhoff(CheckNumber(clientId, days, serial));
        return clientId + days.ToString("X5") + serial.ToString("X10") + check;
    }

    internal static int DaysSinceEpoch(DateTime date) => (int)(date.Date - DateTime.UnixEpoch.Date).TotalDays;

    internal static string CheckNumber(string clientId, int days, long serial) =>
        string.Concat(clientId.Select(c => char.IsAsciiDigit(c) ? c.ToString() : ((int)c).ToString()))
        + days.ToString("D6") + serial.ToString("D12");

    // Returns null when valid, otherwise the reason.
    internal static string Check(string taxId, out string clientId, out int days, out long serial)
    {
        clientId = null;
        days = 0;
        serial = 0;
        if (string.IsNullOrWhiteSpace(taxId) || taxId.Length != 22)
            return "tax id must have 22 characters";
        clientId = taxId[..6].ToUpperInvariant();
        if (!clientId.All(char.IsAsciiLetterOrDigit))
            return "memory id part of the tax id is not alphanumeric";
        if (!int.TryParse(taxId.AsSpan(6, 5), NumberStyles.HexNumber, null, out days)
            || !long.TryParse(taxId.AsSpan(11, 10), NumberStyles.HexNumber, null, out serial)
            || !char.IsAsciiDigit(taxId[21]))
            return "tax id date, serial or check digit is not well formed";
        if (!new VerhoffProvider().ValidateVerhoff(CheckNumber(clientId, days, serial) + taxId[21]))
            return "tax id check digit is wrong";
        return null;
    }
}
