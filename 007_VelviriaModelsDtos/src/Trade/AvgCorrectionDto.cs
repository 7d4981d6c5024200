/*
 * Identifies one transaction by its type and id, with the product, the average price tied to it
 * and an optional date.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using System;

namespace Velviria.Models.Dtos.Trade
{
    public class AvgCorrectionDto
    {
        public TransactionTypes TxType { get;set; }
        public int TxId { get; set; }
        public int ProductId { get; set; }
        public decimal AvgPrice { get; set; }
        public DateTime? Date { get; set; }
    }
}
