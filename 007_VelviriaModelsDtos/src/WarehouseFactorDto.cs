using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Helpers.Extensions;
using System.Linq;

namespace Velviria.Models.Dtos
{
    public class WarehouseFactorDto
    {
        public TrWarehouseFactors WarehouseFactor { get; set; } = null!;
        /// <summary>
        /// The empty setter discards assignments, so the value is always recomputed from the
        /// articles. A null article collection gives zero.
        /// </summary>
        public decimal FinalPrice { get => WarehouseFactor.WarehouseFactorArticles?.Sum(a => a.FinalPrice) ?? 0; set { } }
        /// <summary>
        /// The highest row number is used as the count, not the number of articles.
        /// </summary>
        public int TotalCount { get => WarehouseFactor.WarehouseFactorArticles?.Max(a => (int?)a.Row) ?? 0; }
        public string? Date { get => WarehouseFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd"); }
        public int? DocUId { get => WarehouseFactor.DocReference?.Doc?.UId; }
    }
}
