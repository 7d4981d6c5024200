using System.Linq;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos
{
    public class ProductionDto
    {
        public PrProduction Production { get; set; }

        /// <summary>
        /// Getter-only in effect: the empty setter discards assigned values so the sum is always
        /// recomputed.
        /// </summary>
        public decimal TotalPrice { get => Production.ProductionArticles?.Sum(a => a.TotalPrice) ?? 0; set { } }

        public decimal FinalPrice { get => Production.ProductionArticles?.Sum(a => a.TotalPrice) ?? 0; set { } }

        /// <summary>
        /// Zero when there are no articles, otherwise the highest Row number rather than the number
        /// of articles; a null article list also gives zero.
        /// </summary>
        public int TotalCount { get => Production.ProductionArticles?.Max(a => (int?)a.Row) ?? 0; }

        public string Date { get => Production.Date.ConvertMiladiToShamsi("yyyy/MM/dd"); }

        public string Reason { get => Production.ProductionReason.GetDescription(); }

        /// <summary>
        /// Null when the production has no document reference or the reference has no document.
        /// </summary>
        public int? DocUId { get => Production?.DocReference?.Doc?.UId; }
    }
}
