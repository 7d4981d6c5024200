/*
 * Holds one category's profit-and-loss totals: sales, discounts, returns and average cost.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos.Trade;
public class PLGroupDto
{
    public int CatId { get; set; }
    public string CatName { get; set; }
    public decimal TotalSellPrice { get; set; }
    public decimal TotalSellDiscount { get; set; }
    public decimal TotalBackOfSell { get; set; }
    public decimal TotalBuyDiscount { get; set; }
    public decimal TotalAvgPrice { get; set; }
    /// <summary>
    /// Adds buy discounts and subtracts sell discounts, returns and cost; e.g. 1000 - 50 - 100 + 20
    /// - 600 = 270.
    /// </summary>
    public decimal PLAmount => TotalSellPrice - TotalSellDiscount - TotalBackOfSell + TotalBuyDiscount - TotalAvgPrice;
    public int Row { get; set; }
}
