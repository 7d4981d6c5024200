// Stand-in for the PersianDateTime package (not served here): a Persian (Shamsi) date on System.Globalization.PersianCalendar, parsed, formatted and converted for real.
// The same file builds PersianToolkit.PersianDateTime (PERSIAN_TOOLKIT) and MD.PersianDateTime.PersianDateTime (MD_PERSIAN_DATETIME).
using System.Globalization;

#if PERSIAN_TOOLKIT
namespace PersianToolkit;
#elif MD_PERSIAN_DATETIME
namespace MD.PersianDateTime;
#else
namespace PersianDateTime;
#endif

public class PersianDateTime
{
    private static readonly PersianCalendar Calendar = new();

    private readonly DateTime dateTime;

    public PersianDateTime(DateTime dateTime) { this.dateTime = dateTime; }

    public PersianDateTime(int year, int month, int day)
        : this(year, month, day, 0, 0, 0) { }

    public PersianDateTime(int year, int month, int day, int hour, int minute, int second)
    {
        dateTime = Calendar.ToDateTime(year, month, day, hour, minute, second, 0);
    }

    public static PersianDateTime Now => new(DateTime.Now);

    public int Year => Calendar.GetYear(dateTime);
    public int Month => Calendar.GetMonth(dateTime);
    public int Day => Calendar.GetDayOfMonth(dateTime);

    public static int GetDaysInMonth(int year, int month) => Calendar.GetDaysInMonth(year, month);

    public DateTime ToDateTime() => dateTime;

    // Accepts yyyy/MM/dd (one- or two-digit month and day, Latin or Persian digits), optionally
    // followed by a time HH:mm[:ss].
    public static PersianDateTime Parse(string text)
    {
        if (text == null) throw new ArgumentNullException(nameof(text));
        var s = ToLatinDigits(text).Trim();
        if (s.Length == 0) throw new FormatException("The Persian date is empty.");

        string datePart = s, timePart = null;
        var space = s.IndexOf(' ');
        if (space > 0) { datePart = s[..space]; timePart = s[(space + 1)..].Trim(); }

        int y, m, d;
        var parts = datePart.Split('/');
        if (parts.Length != 3 || !int.TryParse(parts[0], out y) || !int.TryParse(parts[1], out m) || !int.TryParse(parts[2], out d))
            throw new FormatException($"'{text}' is not a Persian date.");

        if (m < 1 || m > 12 || y < 1 || y > 9378 || d < 1 || d > Calendar.GetDaysInMonth(y, m))
            throw new FormatException($"'{text}' is not a valid Persian date.");

        int hh = 0, mm = 0, ss = 0;
        if (!string.IsNullOrEmpty(timePart))
        {
            var t = timePart.Split(':');
            if (t.Length < 2 || t.Length > 3 || !int.TryParse(t[0], out hh) || !int.TryParse(t[1], out mm) || (t.Length == 3 && !int.TryParse(t[2], out ss))
                || hh > 23 || mm > 59 || ss > 59 || hh < 0 || mm < 0 || ss < 0)
                throw new FormatException($"'{text}' has no valid time.");
        }
        return new PersianDateTime(y, m, d, hh, mm, ss);
    }

    public override string ToString() => ToString("yyyy/MM/dd");

    // Format: yyyy, MM and dd.
    public string ToString(string format) =>
        format.Replace("yyyy", Year.ToString("D4")).Replace("MM", Month.ToString("D2")).Replace("dd", Day.ToString("D2"));

    private static string ToLatinDigits(string s)
    {
        var chars = s.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
            if (chars[i] >= '۰' && chars[i] <= '۹') chars[i] = (char)('0' + chars[i] - '۰');
        return new string(chars);
    }
}
