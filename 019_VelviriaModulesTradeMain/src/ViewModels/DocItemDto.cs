/*
 * Carries a document's products with average prices, its accounting document, float, float group,
 * discount, total and final price, and a sell factor id.
 */
using Velviria.Models.Dtos;
using Velviria.Models.Entities;

namespace Velviria.Modules.Trade.Main.ViewModels;

public class DocItemDto
{
    public List<ProductAvgPriceDto> Products { get; set; } = new();
    public AccDocs Doc { get; set; } = new();
    public int FloatId { get; set; }
    public decimal Discount { get; set; }
    public decimal TotalPrice { get; set; }
    public decimal FinalPrice { get; set; }
    public int? FloatGroupId { get; internal set; }
    public int? SellFactorId { get; internal set; }
}
