/*
 * Defines a profit-and-loss search narrowed by category and product ids, and the per-product
 * result row.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos.Trade;

public class PLFindRequest : FindRequest
{
    /// <summary>
    /// Both lists start as null rather than empty.
    /// </summary>
    public List<int> CatIds { get; set; } = null;
    public List<int> ProductIds { get; set; } = null;
}

public class PLProductDto
{
    public int ProductId { get; set; }
    public string ProductName { get; set; }
    public int CatId { get; set; }
    public string CatName { get; set; }
    public int ParentCatId { get; set; }
    public decimal TotalSellPrice { get; set; }
    public decimal TotalSellDiscount { get; set; }
    public decimal TotalBackOfSell { get; set; }
    public decimal TotalBuyDiscount { get; set; }
    public decimal TotalAvgPrice { get; set; }
    /// <summary>
    /// Same formula as the category total; e.g. 500 - 20 - 30 + 10 - 300 = 160.
    /// </summary>
    public decimal PLAmount => TotalSellPrice - TotalSellDiscount - TotalBackOfSell + TotalBuyDiscount - TotalAvgPrice;

}
