using System.Globalization;

namespace Velviria.Models.Helpers.Extensions
{
    public static class DateTimeExtensions
    {
        private static readonly PersianCalendar Calendar = new();

        /// <summary>Formats a Gregorian date as a Persian (Shamsi) date; the format knows yyyy, yy, MM, dd, HH, mm and ss.</summary>
        public static string ConvertMiladiToShamsi(this DateTime date, string format = "yyyy/MM/dd")
        {
            var year = Calendar.GetYear(date);
            return format
                .Replace("yyyy", year.ToString("0000"))
                .Replace("yy", (year % 100).ToString("00"))
                .Replace("MM", Calendar.GetMonth(date).ToString("00"))
                .Replace("dd", Calendar.GetDayOfMonth(date).ToString("00"))
                .Replace("HH", date.Hour.ToString("00"))
                .Replace("mm", date.Minute.ToString("00"))
                .Replace("ss", date.Second.ToString("00"));
        }
    }
}
