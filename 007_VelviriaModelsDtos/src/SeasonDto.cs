/*
 * Holds one period's debit (Bed) and credit (Bes) totals and works out the net balance on its
 * side. Season or Month names the period, and SeasonName maps the nullable season to a Persian
 * label.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Dtos
{
    public class SeasonDto
    {
        public Seasons? Season { get; set; }

        public string Month { get; set; }

        public decimal TotalBedAmount { get; set; }

        public decimal TotalBesAmount { get; set; }

        /// <summary>
        /// At most one of the two differences is positive; the other is clamped to zero.
        /// </summary>
        public decimal SubtractBedAmount { get => TotalBedAmount - TotalBesAmount > 0 ? TotalBedAmount - TotalBesAmount : 0; }

        public decimal SubtractBesAmount { get => TotalBesAmount - TotalBedAmount > 0 ? TotalBesAmount - TotalBedAmount : 0; }

        /// <summary>
        /// Bed 1500000 and Bes 200000 give "1,300,000 بد". Equal totals fall through to the Bes
        /// branch and give "0 بس".
        /// </summary>
        public string RemainAmountValue { get => SubtractBedAmount > 0 ? SubtractBedAmount.ToString("N0", CultureInfo.InvariantCulture) + " بد" : SubtractBesAmount.ToString("N0", CultureInfo.InvariantCulture) + " بس"; }

        public string SeasonName { get => GetSeasonName(Season); }

        private string GetSeasonName(Seasons? season)
        {
            switch (season)
            {
                case Seasons.Autumn:
                    return "پائیز";

                case Seasons.Spring:
                    return "بهار";

                case Seasons.Summer:
                    return "تابستان";

                case Seasons.Winter:
                    return "زمستان";
            }
            // A null season, or one outside the four cases, gives an empty name.
            return "";
        }
    }
}
