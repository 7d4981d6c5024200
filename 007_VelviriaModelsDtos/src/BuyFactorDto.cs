/*
 * Derives totals and display values for a buy factor from its article lines plus the factor-level
 * Cost, Extra and Discount.
 */
using Velviria.Models.Base;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using System;
using System.Linq;

namespace Velviria.Models.Dtos
{
    public class BuyFactorDto
    {
        public TrBuyFactors BuyFactor { get; set; }
        /// <summary>
        /// A formal factor with a positive FormalUId shows that number; otherwise the ordinary UId
        /// is used.
        /// </summary>
        public int UId => BuyFactor.IsFormal && BuyFactor.FormalUId > 0 ? BuyFactor.FormalUId : BuyFactor.UId;
        /// <summary>
        /// The setter is empty, so assigned values are discarded and the getter always recomputes;
        /// a null factor or article list gives 0.
        /// </summary>
        public decimal TotalPrice { get => BuyFactor?.BuyFactorArticles?.Sum(a => a.TotalPrice) ?? 0; set { } }
        /// <summary>
        /// Lifted nullable arithmetic gives 0 for the whole result when the article list is null;
        /// otherwise, e.g., articles 500 + Cost 20 + Extra 10 − Discount 30 = 500.
        /// </summary>
        public decimal FinalPrice { get => (BuyFactor?.BuyFactorArticles?.Sum(a => a.FinalPrice) + BuyFactor.Cost + BuyFactor.Extra - BuyFactor.Discount) ?? 0; set { } }
        /// <summary>
        /// Reports the highest Row number among the articles, not how many articles there are; no
        /// articles gives 0.
        /// </summary>
        public int TotalCount => BuyFactor.BuyFactorArticles?.Any() == true ? BuyFactor.BuyFactorArticles?.Max(a => a.Row) ?? 0 : 0;
        public string Date => BuyFactor?.Date.ConvertMiladiToShamsi();
        public int? DocUId => BuyFactor.DocReference?.Doc?.UId;
        public string CheckoutType => BuyFactor.CheckoutType.GetDescription();
        public decimal TotalDiscount => BuyFactor.BuyFactorArticles.Sum(a => a.Discount) + BuyFactor.Discount;
        public decimal TotalTax => BuyFactor.BuyFactorArticles.Sum(a => a.Tax) + BuyFactor.BuyFactorArticles.Sum(a => a.Avarez);
        public string UpdatedAt => GetUpdatedAt(BuyFactor.UpdatedAt);

        /// <summary>
        /// Returns an empty string for null, or when the conversion throws.
        /// </summary>
        private string GetUpdatedAt(DateTime? updatedAt)
        {
            if (updatedAt == null)
                return "";
            try
            {
                return updatedAt?.ConvertMiladiToShamsi();
            }
            catch
            {
                return "";
            }
        }
    }
}
