using System.Globalization;

namespace Velviria.Modules.Accountant.Data.Models;

// A Shamsi month of the current fiscal year, with its first and last day in the Miladi calendar.
public class MonthModel
{
    private static readonly string[] names = ["فروردین", "اردیبهشت", "خرداد", "تیر", "مرداد", "شهریور", "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند"];

    public static IReadOnlyList<string> Names => names;

    public int Number { get; set; }
    public string Name { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }

    public override string ToString() => Name;

    /// <summary>
    /// The twelve months of the Shamsi year in which the fiscal year starts (or the current year
    /// when no fiscal year is set).
    /// </summary>
    public static IEnumerable<MonthModel> GetMonths()
    {
        var pc = new PersianCalendar();
        var start = Velviria.Libs.Data.ConstValues.SaleMali?.From ?? DateTime.Now;
        var year = pc.GetYear(start);
        return Enumerable.Range(1, 12).Select(m => new MonthModel
        {
            Number = m,
            Name = names[m - 1],
            StartDate = pc.ToDateTime(year, m, 1, 0, 0, 0, 0),
            EndDate = pc.ToDateTime(year, m, pc.GetDaysInMonth(year, m), 0, 0, 0, 0)
        });
    }
}
