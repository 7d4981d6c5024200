using System.Globalization;
using Newtonsoft.Json;

namespace Velviria.Libs.Core.Extensions
{
    public static class ValueExtensions
    {
        // A number as short as it reads: at most two decimals and no trailing zeros (2.50 -> "2.5", 3.00 -> "3").
        public static string StupidFormat(this decimal value) => Math.Round(value, 2).ToString("0.##", CultureInfo.InvariantCulture);

        // The selected flags of a [Flags] enum joined into one value; an empty list gives no flag.
        public static T ConvertListToFlaggedEnum<T>(this List<T> flags) where T : struct, Enum
        {
            long value = 0;
            foreach (var flag in flags)
                value |= Convert.ToInt64(flag);
            return (T)Enum.ToObject(typeof(T), value);
        }

        // A separate copy of the object and everything it holds (through a JSON round trip).
        public static T DeepClone<T>(this T source)
        {
            if (source == null) return default;
            var settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, ObjectCreationHandling = ObjectCreationHandling.Replace };
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source, settings), settings);
        }
    }

    public static class DateTimeExtension
    {
        // The wall-clock time without the daylight-saving hour that the local time zone adds, if it adds one.
        public static DateTime RemoveDSTFromDateTime(this DateTime date)
        {
            var zone = TimeZoneInfo.Local;
            return zone.IsDaylightSavingTime(date) ? date - (zone.GetUtcOffset(date) - zone.BaseUtcOffset) : date;
        }

        public static string ToHHMMSS(this TimeSpan time) => time.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);

        // The time of day on today's date.
        public static DateTime ToDateTime(this TimeSpan time) => DateTime.Today.Add(time);
    }
}
