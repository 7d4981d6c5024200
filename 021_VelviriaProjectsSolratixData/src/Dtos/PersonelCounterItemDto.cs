/*
 * Wraps one turn report item and exposes its turn's counter date, first service, first service
 * price and a TurnDto view.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PersonelCounterItemDto
    {
        public int Row { get; set; }

        /// <summary>
        /// A null CounterDate becomes DateTime's default value before conversion, so a date string
        /// is still produced.
        /// </summary>
        public string Date => ReportItem.Turn.CounterDate.GetValueOrDefault().ConvertMiladiToShamsi();

        public AkTurnReportItems ReportItem { get; set; }

        public AkServices Service => ReportItem.Turn.Services?.FirstOrDefault()?.Service;

        /// <summary>
        /// Uses only the first service; a null or empty services list gives 0.
        /// </summary>
        public decimal Price => ReportItem.Turn.Services?.FirstOrDefault()?.Price ?? 0;

        public TurnDto Turn => new TurnDto { Turn = ReportItem.Turn};
    }
}
