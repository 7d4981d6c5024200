/*
 * Carries one commission record: the person charged, coin, amount, price, percentage and the
 * resulting commission, with a type label.
 */
using Velviria.Projects.Argon.Data.Models.Dtos;

namespace Velviria.Projects.Argon.Data.Models
{
    public class ArgCommissionDto
    {
        public Guid Serial { get; set; }

        /// <summary>
        /// Date is a string, while the time of day is kept separately as a TimeSpan.
        /// </summary>
        public string Date { get; set; }

        public TimeSpan Time { get; set; }

        public decimal Commission { get; set; }

        public ArgPersonDto Person { get; set; }

        public decimal Amount { get; set; }

        public decimal Percentage { get; set; }

        public string Coin { get; set; }

        public decimal Price { get; set; }

        public string CommissionType { get; set; }
    }
}
