using System.Globalization;

namespace Velviria.Models.Helpers.Extensions
{
    public static class NumberExtensions
    {
        /// <summary>Thousands-separated, rounded to the given number of decimal places.</summary>
        public static string ToStringNumber(this decimal value, int digits = 0)
            => value.ToString("N" + digits, CultureInfo.InvariantCulture);

        /// <summary>Thousands-separated, with no trailing zeros after the decimal point.</summary>
        public static string ConvertDecimalToString(this decimal value)
            => value.ToString("#,0.##########", CultureInfo.InvariantCulture);
    }
}
