/*
 * Carries one product's summed buy and sell discounts.
 */
namespace Velviria.Models.Dtos.Trade;
public class DiscountDto
{
    public int ProductId { get; set; }
    public decimal TotalBuyDiscount { get; set; }
    public decimal TotalSellDiscount { get; set; }
}
