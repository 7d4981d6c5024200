/*
 * Carries a product id with its average cost, quantity and price as plain values.
 */
namespace Velviria.Models.Dtos
{
    public class ProductCostDto
    {
        public int ProductId { get; set; }
        public decimal AverageCost { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
    }

}
