using System.Globalization;

namespace Velviria.Models.Helpers.Extensions
{
    public static class ShamsiStringExtensions
    {
        private static readonly PersianCalendar Calendar = new();

        /// <summary>Reads a Persian (Shamsi) date "yyyy/MM/dd" (an optional " HH:mm[:ss]" follows) as a Gregorian date; null or empty gives DateTime.MinValue.</summary>
        public static DateTime ConvertShamsiToMiladi(this string date)
        {
            if (string.IsNullOrWhiteSpace(date))
                return DateTime.MinValue;
            var parts = date.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var day = parts[0].Split('/', '-');
            var time = parts.Length > 1 ? TimeSpan.Parse(parts[1], CultureInfo.InvariantCulture) : TimeSpan.Zero;
            return Calendar.ToDateTime(int.Parse(day[0]), int.Parse(day[1]), int.Parse(day[2]), 0, 0, 0, 0).Add(time);
        }
    }
}
