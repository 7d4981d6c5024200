/*
 * Records one step of a product's average-price history: average price, quantity, transaction
 * type, optional date and time, balance, a major flag defaulting to false, transaction id and
 * discount. All fields are plain settable values, and nothing is derived.
 */
using System;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Dtos
{
    public class ProductAvgPriceDto
    {
        public int ProductId { get; set; }
        public decimal AvgPrice { get; set; }
        public decimal Quantity { get; set; }
        public TransactionTypes TransactionType { get; set; }
        public DateTime? Date { get; set; }
        public TimeSpan? Time { get; set; }
        public decimal Mojudi { get; set; }
        public bool IsMajor { get; set; } = false;
        public int TxId { get; set; }
        public decimal Discount { get; set; }

    }
}
