namespace Velviria.Modules.Trade.Data.Utils;

public static class TehranTimeExtensions
{
    private static readonly TimeZoneInfo Tehran = FindTehran();

    // Document dates are entered as Tehran wall-clock time; a Local value (DateTime.Now) is already
    // a known instant. The result is that instant as UTC, so new DateTimeOffset(result) gives the
    // right Unix time on any machine.
    public static DateTime ToTehran(this DateTime date)
    {
        if (date.Kind == DateTimeKind.Utc)
            return date;
        if (date.Kind == DateTimeKind.Local)
            return date.ToUniversalTime();
        return TimeZoneInfo.ConvertTimeToUtc(date, Tehran);
    }

    private static TimeZoneInfo FindTehran()
    {
        foreach (var id in new[] { "Asia/Tehran", "Iran Standard Time" })
        {
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(id);
            }
            catch (TimeZoneNotFoundException)
            {
            }
            catch (InvalidTimeZoneException)
            {
            }
        }
        return TimeZoneInfo.CreateCustomTimeZone("Tehran", TimeSpan.FromMinutes(210), "Tehran", "Tehran");
    }
}
