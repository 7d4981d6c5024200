// Stand-in for the PersianDateTime package (not served here): a Persian (Shamsi) date on System.Globalization.PersianCalendar, parsed, formatted and converted for real.
// The same file builds PersianToolkit.PersianDateTime (PERSIAN_TOOLKIT) and MD.PersianDateTime.PersianDateTime (MD_PERSIAN_DATETIME).
using System.Globalization;
using System.Text;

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

    public static readonly string[] MonthNames =
        { "فروردین", "اردیبهشت", "خرداد", "تیر", "مرداد", "شهریور", "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند" };

    // Indexed by DayOfWeek (Sunday = 0).
    public static readonly string[] DayNames =
        { "یکشنبه", "دوشنبه", "سه‌شنبه", "چهارشنبه", "پنجشنبه", "جمعه", "شنبه" };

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
    public int Hour => dateTime.Hour;
    public int Minute => dateTime.Minute;
    public int Second => dateTime.Second;
    public string MonthName => MonthNames[Month - 1];
    public string DayName => DayNames[(int)dateTime.DayOfWeek];

    public static int GetDaysInMonth(int year, int month) => Calendar.GetDaysInMonth(year, month);

    public DateTime ToDateTime() => dateTime;

    // Accepts yyyy/MM/dd (also '-' or '.' separators, one- or two-digit month and day, Persian or
    // Arabic digits, or 8 digits yyyyMMdd), optionally followed by a time HH:mm[:ss].
    public static PersianDateTime Parse(string text)
    {
        if (text == null) throw new ArgumentNullException(nameof(text));
        var s = ToLatinDigits(text).Trim();
        if (s.Length == 0) throw new FormatException("The Persian date is empty.");

        string datePart = s, timePart = null;
        var space = s.IndexOf(' ');
        if (space > 0) { datePart = s[..space]; timePart = s[(space + 1)..].Trim(); }

        int y, m, d;
        var parts = datePart.Split('/', '-', '.');
        if (parts.Length == 3)
        {
            if (!int.TryParse(parts[0], out y) || !int.TryParse(parts[1], out m) || !int.TryParse(parts[2], out d))
                throw new FormatException($"'{text}' is not a Persian date.");
        }
        else if (parts.Length == 1 && datePart.Length == 8 && datePart.All(char.IsDigit))
        {
            y = int.Parse(datePart[..4]); m = int.Parse(datePart.Substring(4, 2)); d = int.Parse(datePart.Substring(6, 2));
        }
        else throw new FormatException($"'{text}' is not a Persian date.");

        if (y < 100) y += 1300;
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

    public string ToShortDateString() => ToString("yyyy/MM/dd");

    // Custom format: yyyy yy MMMM MM M dddd dd d HH H hh h mm m ss s tt; text in quotes is literal.
    public string ToString(string format)
    {
        if (string.IsNullOrEmpty(format)) return ToString();
        var sb = new StringBuilder();
        for (int i = 0; i < format.Length;)
        {
            char c = format[i];
            int n = 1;
            while (i + n < format.Length && format[i + n] == c) n++;
            switch (c)
            {
                case 'y': sb.Append(n >= 3 ? Year.ToString("D4") : (Year % 100).ToString(n == 2 ? "D2" : "D")); break;
                case 'M': sb.Append(n >= 3 ? MonthName : Month.ToString(n == 2 ? "D2" : "D")); break;
                case 'd': sb.Append(n >= 3 ? DayName : Day.ToString(n == 2 ? "D2" : "D")); break;
                case 'H': sb.Append(Hour.ToString(n >= 2 ? "D2" : "D")); break;
                case 'h': sb.Append(((Hour + 11) % 12 + 1).ToString(n >= 2 ? "D2" : "D")); break;
                case 'm': sb.Append(Minute.ToString(n >= 2 ? "D2" : "D")); break;
                case 's': sb.Append(Second.ToString(n >= 2 ? "D2" : "D")); break;
                case 't': sb.Append(Hour < 12 ? "ق.ظ" : "ب.ظ"); break;
                case '\'':
                case '"':
                    var end = format.IndexOf(c, i + 1);
                    if (end < 0) end = format.Length;
                    sb.Append(format, i + 1, end - i - 1);
                    n = end - i + 1;
                    break;
                default: sb.Append(c, n); break;
            }
            i += n;
        }
        return sb.ToString();
    }

    private static string ToLatinDigits(string s)
    {
        var chars = s.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i] >= '۰' && chars[i] <= '۹') chars[i] = (char)('0' + chars[i] - '۰');
            else if (chars[i] >= '٠' && chars[i] <= '٩') chars[i] = (char)('0' + chars[i] - '٠');
        }
        return new string(chars);
    }
}
