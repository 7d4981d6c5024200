/*
 * Describes one component line of a production run: the product, its warehouse, stock on hand,
 * requirement and average-price figures.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos.Production;

public class ComponentDto
{
    public TrProducts Component { get; set; }
    public decimal Mojudi { get; set; }
    public decimal Requirement { get; set; }
    public decimal AvgPrice { get; set; }
    public decimal TotalAvgPrice { get; set; }
    public decimal Quantity { get; set; }
    public decimal BaseRequirement { get; set; }
    public bool IsOriginal { get; set; } = false;
    public decimal UnitRequirement { get; set; }
    /// <summary>
    /// Only original components report extra use; e.g. Requirement 12, BaseRequirement 2 and
    /// Quantity 5 give 12 - 10 = 2, while non-original rows give 0.
    /// </summary>
    public decimal Extra => IsOriginal ? Requirement - (BaseRequirement * Quantity) : 0;
    public int Row { get; set; }
    public TrWarehouses Warehouse { get; set; }
}
