/*
 * Exposes totals, quantities and dates for a buy request via ConvertMiladiToShamsi, and reports
 * whether every result on every request article has a buy factor.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Dtos
{
    public class BuyRequestDto
    {
        public TrBuyRequests BuyRequest { get; set; }
        /// <summary>
        /// TotalPrice and FinalPrice tolerate a null article list and give 0; the quantity sums
        /// below read the list directly.
        /// </summary>
        public decimal TotalPrice { get => BuyRequest.BuyRequestArticles?.Sum(a => a.TotalPrice) ?? 0m; set { } }
        public decimal FinalPrice { get => BuyRequest.BuyRequestArticles?.Sum(a => a.FinalPrice) ?? 0m; set { } }
        /// <summary>
        /// An empty or null list yields 0.
        /// </summary>
        public int TotalCount => BuyRequest.BuyRequestArticles?.Select(a => a.Row).DefaultIfEmpty().Max() ?? 0;
        public string Date => BuyRequest.Date.ConvertMiladiToShamsi();
        public string ExpireDate => BuyRequest.ExpireDate.ConvertMiladiToShamsi();
        public decimal TotalRequestQuantity => BuyRequest.BuyRequestArticles.Sum(a => a.Quantity);
        public decimal TotalRemainQuantity => BuyRequest.BuyRequestArticles.Sum(a => a.Remain);
        /// <summary>
        /// Before checking, each article with null BuyRequestResults gets an empty list, so reading
        /// this getter changes the entity. Because All over an empty sequence is true, an article
        /// with no results and a request with no articles both count as true; the getter never
        /// returns null.
        /// </summary>
        public bool? AreAllFactorsExists
        {
            get
            {
                if (BuyRequest.BuyRequestArticles.Any(a => a.BuyRequestResults == null))
                {
                    BuyRequest.BuyRequestArticles.Where(a => a.BuyRequestResults == null).ToList().ForEach(a =>
                    {
                        a.BuyRequestResults = new List<TrBuyRequestResults>();
                    });
                }
                
                return BuyRequest.BuyRequestArticles.All(a => a.BuyRequestResults.All(x => x.IsBuyFactorExist));
            }
        }
    }
}
