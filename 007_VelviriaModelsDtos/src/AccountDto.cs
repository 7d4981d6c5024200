/*
 * Wraps an account entity with balance values for display. Period totals and carried-over
 * pre-period amounts for the Bed and Bes sides are netted into one remaining amount. That amount
 * is formatted with thousands separators and a suffix that shows which side it falls on.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velviria.Models.Dtos
{
    public class AccountDto
    {
        public AccAccounts Account { get; set; }
        public string NameWithParent { get; set; }
        public string NameWithCode => Account.Desc + " - " + Account.Code;
        public decimal TotalBedAmount { get; set; }
        public decimal TotalBesAmount { get; set; }
        /// <summary>
        /// Each child entity is wrapped in a new AccountDto with only Account set, so the
        /// children's totals start at zero; a null Children collection gives null, not an empty
        /// sequence.
        /// </summary>
        public IEnumerable<AccountDto> Children => Account.Children?.Select(a => new AccountDto { Account = a });
        /// <summary>
        /// Net = (TotalBed + PrePeriodBed) − (TotalBes + PrePeriodBes); SubtractBedAmount keeps it
        /// only when positive and SubtractBesAmount keeps its absolute value only when negative, so
        /// at most one is non-zero. Example: Bed 100+20 and Bes 50+10 give net 60, so
        /// SubtractBedAmount is 60 and SubtractBesAmount is 0.
        /// </summary>
        public decimal SubtractBedAmount => (TotalBedAmount + PrePeriodBedAmount) - (TotalBesAmount + PrePeriodBesAmount) > 0 ? (TotalBedAmount + PrePeriodBedAmount) - (TotalBesAmount + PrePeriodBesAmount) : 0;
        public decimal SubtractBesAmount => (TotalBedAmount + PrePeriodBedAmount) - (TotalBesAmount + PrePeriodBesAmount) < 0 ? Math.Abs((TotalBedAmount + PrePeriodBedAmount) - (TotalBesAmount + PrePeriodBesAmount)) : 0;
        /// <summary>
        /// A balanced account takes the Bes branch and shows 0 with the Bes suffix; N0 with the
        /// invariant culture renders 1234567 as 1,234,567.
        /// </summary>
        public string RemainAmountValue => SubtractBedAmount > 0 ? SubtractBedAmount.ToString("N0", CultureInfo.InvariantCulture) + " بد" : SubtractBesAmount.ToString("N0", CultureInfo.InvariantCulture) + " بس";
        public decimal FinalRemainValue { get; set; }
        /// <summary>
        /// FinalRemainValue is set by the caller, not derived; zero or negative shows its absolute
        /// value with the Bes suffix, e.g. -1500 shows 1,500 Bes.
        /// </summary>
        public string FinalRemain => FinalRemainValue > 0 ? FinalRemainValue.ToString("N0", CultureInfo.InvariantCulture) + " بد" : Math.Abs(FinalRemainValue).ToString("N0", CultureInfo.InvariantCulture) + " بس";
        public decimal PrePeriodBedAmount { get; set; }
        public decimal PrePeriodBesAmount { get; set; }
        public string AccountNature => GetAccountNature(Account.Nature);
        public bool IsChecked { get; set; }

        /// <summary>
        /// Maps the four listed natures to fixed labels; any other value returns an empty string.
        /// </summary>
        private string GetAccountNature(AccountNatures nature)
        {
            switch (nature)
            {
                case AccountNatures.Group:
                    return "گروه";
                case AccountNatures.Kol:
                    return "کل";
                case AccountNatures.Moein:
                    return "معین";
                case AccountNatures.Tafzil:
                    return "تفصیلی";
            }
            return "";
        }
        /// <summary>
        /// Starts as an empty list, so callers can add items without a null check.
        /// </summary>
        public List<FloatItemDto> FloatItems { get; set; } = new List<FloatItemDto>();
    }
}
