// Stand-in for the PersianDateTime package's PersianDate namespace (not served here): the same Persian date under the name callers alias.
namespace PersianDate;

public class PersianDateTime : global::PersianDateTime.PersianDateTime
{
    public PersianDateTime(DateTime dateTime) : base(dateTime) { }
    public PersianDateTime(int year, int month, int day) : base(year, month, day) { }
    public PersianDateTime(int year, int month, int day, int hour, int minute, int second) : base(year, month, day, hour, minute, second) { }
}
