/*
 * Pairs an account with its id and its summed Bed and Bes amounts. Nothing here computes those
 * totals.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos.Trade
{
    public class AccountReviewDto
    {
        public int AccountId { get; set; }
        public decimal TotalBedAmount { get; set; }
        public decimal TotalBesAmount { get; set; }
        public AccAccounts Account { get; set; } = null!;
    }
}
