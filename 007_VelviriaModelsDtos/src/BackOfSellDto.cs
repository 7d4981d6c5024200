/*
 * Exposes display values for a back-of-sell entity: its date via ConvertMiladiToShamsi, article
 * totals, and the linked document number and factor type.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using System.Linq;

namespace Velviria.Models.Dtos
{
    public class BackOfSellDto
    {
        public TrBackOfSells BackOfSell { get; set; }
        public string Date => BackOfSell.Date.ConvertMiladiToShamsi();
        public decimal TotalPrice => BackOfSell.Articles.Sum(a => a.Price * a.Quantity);
        /// <summary>
        /// Each article adds Price × Quantity − Discount + Tax + Avarez, e.g. 10 × 3 − 5 + 2 + 1 =
        /// 28.
        /// </summary>
        public decimal FinalPrice => BackOfSell.Articles.Sum(a => (a.Price * a.Quantity) - a.Discount + a.Tax + a.Avarez);
        public int? DocUId => BackOfSell?.DocReference?.Doc?.UId;
        public string FactorType => BackOfSell?.SellFactor?.FactorType.GetDescription();
    }
}
