/*
 * Wraps a warehouse transfer and derives its total, article count and formatted date from the
 * record.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Helpers.Extensions;
using System;
using System.Linq;

namespace Velviria.Models.Dtos
{
    public class WarehouseTransferDto
    {
        public TrWarehouseTransfers WarehouseTransfer { get; set; } = null!;
        /// <summary>
        /// Sums the articles' TotalPrice, not FinalPrice. A null list gives 0, and the empty setter
        /// ignores assignments.
        /// </summary>
        public decimal FinalPrice { get => WarehouseTransfer.TransferArticles?.Sum(a=>a.TotalPrice) ?? 0; set { } }
        public int TotalCount { get => WarehouseTransfer.TransferArticles.Count(); }
        public string? Date { get => WarehouseTransfer.Date.ConvertMiladiToShamsi("yyyy/MM/dd"); }
    }
}
