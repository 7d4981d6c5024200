/*
 * Records one purchase of a product on a date. TotalPrice is Price times Quantity, so 3 at 40
 * gives 120.
 */
using System;

namespace Velviria.Models.Dtos.Trade
{
    public class BuyPLDto
    {
        public int ProductId { get; set; }
        public DateTime Date { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get => Price * Quantity; }
    }
}
