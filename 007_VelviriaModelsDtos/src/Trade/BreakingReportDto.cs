/*
 * Holds one report line of a factor article, with text already formatted and prices derived from
 * Quantity, Price, Discount, Tax and Avarez.
 */
namespace Velviria.Models.Dtos.Trade
{
    public class BreakingReportDto
    {
        public int Row { get; set; }
        public string? Date { get; set; }
        public string? FactorType { get; set; }
        public string? Person { get; set; }
        public string? Warehouse { get; set; }
        public string? ParentCat { get; set; }
        public string? ChildCat { get; set; }
        public int ProductUId { get; set; }
        public string? Product { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Discount { get; set; }
        /// <summary>
        /// Returns 0 when Price or Discount is 0. A zero Quantity also
        /// returns 0. Discount 50 on 2 × 250 gives 10.
        /// </summary>
        public decimal DiscountPercent { get => Price == 0 || Discount ==0 || Quantity == 0 ? 0: (Discount /(Quantity*Price) * 100); }
        public decimal Tax { get; set; }
        public decimal TotalPrice { get => Quantity * Price; }
        /// <summary>
        /// Subtracts Discount from Quantity times Price, then adds Tax and Avarez. For example, 2 ×
        /// 250 with discount 50, tax 45 and avarez 9 gives 504.
        /// </summary>
        public decimal FinalPrice { get => TotalPrice - Discount + Tax + Avarez; }
        public int FactorUId { get; set; }
        public string? Marketer { get; set; }
        public decimal Avarez { get; set; }
        public int ProductPackage { get; set; }
        public string? SourceType { get; set; }
    }
}
