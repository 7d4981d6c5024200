/*
 * Wraps a back-of-buy record and derives totals, the row count and display values from its
 * articles.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using System.Linq;

namespace Velviria.Models.Dtos.Trade
{
    public class BackOfBuyDto
    {
        public TrBackOfBuys BackOfBuy { get; set; } = null!;
        /// <summary>
        /// The empty setter drops assigned values. A null record or a null article list gives 0.
        /// </summary>
        public decimal TotalPrice { get => BackOfBuy?.Articles?.Sum(a=>a.FinalPrice) ?? 0; set { } }
        /// <summary>
        /// Article sum minus Discount: articles of 300 and 200 with discount 50 give 450. A null on
        /// either side gives 0.
        /// </summary>
        public decimal FinalPrice { get => (BackOfBuy?.Articles?.Sum(a => a.FinalPrice) - BackOfBuy?.Discount) ?? 0; set { } }
        /// <summary>
        /// Returns 0 when the article list is null or empty.
        /// </summary>
        public int TotalCount { get => BackOfBuy?.Articles?.Max(a=>(int?)a.Row) ?? 0;  }
        public string? Date { get => BackOfBuy?.Date.ConvertMiladiToShamsi("yyyy/MM/dd"); }
        public int? DocUId { get => BackOfBuy.DocReference?.Doc?.UId; }
    }
}
