/*
 * Wraps a pre-order and derives its money totals, highest article row, Shamsi date strings,
 * quantity sums and an invoicing check from PreOrder and its articles.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Velviria.Models.Dtos
{
    public class PreOrderDto
    {
        public TrPreOrders PreOrder { get; set; }
        public decimal TotalPrice
        {
            // Gives 0 when the article collection is null. The empty setters here and on
            // FinalPrice ignore assignments, so both values are always recomputed.
            get => PreOrder.PreOrderArticles?.Sum(a => a.TotalPrice) ?? 0;
            set { }
        }
        public decimal FinalPrice
        {
            // Subtracts the order Discount from the summed article FinalPrice: 1000 with Discount
            // 100 gives 900, and no articles with Discount 100 gives -100.
            get => (PreOrder.PreOrderArticles?.Sum(a => a.FinalPrice) ?? 0) - PreOrder.Discount;
            set { }
        }

        /// <summary>
        /// Returns the highest article Row, not the number of articles. DefaultIfEmpty turns an
        /// empty list into a single null element, which maps to 0.
        /// </summary>
        public int TotalCount => PreOrder.PreOrderArticles?.DefaultIfEmpty().Max(a => a?.Row ?? 0) ?? 0;
        public string Date => PreOrder.Date.ConvertMiladiToShamsi();
        public string ExpireDate => PreOrder.ExpireDate.ConvertMiladiToShamsi();
        public decimal TotalRequestQuantity => PreOrder.PreOrderArticles.Sum(a => a.Quantity);
        public decimal TotalRemainQuantity => PreOrder.PreOrderArticles.Sum(a => a.Remain);
        public bool? AreAllFactorsExists
        { 
            get
            {
                // Reading this getter replaces any null PreOrderResults with an empty list, so it
                // changes the articles. An article with no results counts as satisfied, because
                // All over an empty list is true.
                if(PreOrder.PreOrderArticles.Any(a => a.PreOrderResults == null))
                    PreOrder.PreOrderArticles.Where(a => a.PreOrderResults == null).ToList().ForEach(a => a.PreOrderResults = new List<TrPreOrderResults>());
                
                return PreOrder.PreOrderArticles.All(a => a.PreOrderResults.All(x => x.IsSellFactorExist));
            }
        }
    }
}
