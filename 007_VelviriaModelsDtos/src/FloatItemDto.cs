/*
 * Carries a float item and its group, with debit and credit totals, a document reference and a
 * running remainder.
 */
using System;
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class FloatItemDto
    {
        public FloatItems FloatItem { get; set; }
        public FloatGroups FloatGroup { get; set; }
        public decimal TotalBedAmount { get; set; }
        public decimal TotalBesAmount { get; set; }
        /// <summary>
        /// Each Subtract value keeps only the positive side of the difference: Bed 700 and Bes 300
        /// give SubtractBedAmount 400 and SubtractBesAmount 0.
        /// </summary>
        public decimal SubtractBedAmount => TotalBedAmount - TotalBesAmount > 0 ? TotalBedAmount - TotalBesAmount : 0;
        public decimal SubtractBesAmount => TotalBesAmount - TotalBedAmount > 0 ? TotalBesAmount - TotalBedAmount : 0;
        public string PersianDocDate { get; set; }
        public int DocUId { get; set; }
        public decimal RemainAmount { get; set; }
        public string Remain
        {
            // Positive values print with the first suffix; zero or negative ones print their
            // absolute value with the second suffix, so -250 prints as 250. The empty setter
            // ignores assignments, so Remain always follows RemainAmount.
            get => RemainAmount > 0 ? $"{RemainAmount:n0} بد" : $"{Math.Abs(RemainAmount):n0} بس";
            set { }
        }
    }
}
