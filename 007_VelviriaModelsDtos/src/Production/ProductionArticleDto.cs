/*
 * Holds one consumed component of a production: name, quantity, unit.
 */
namespace Velviria.Models.Dtos.Production;
public class ProductionArticleDto
{
    public string ComponentName { get; set; }
    public decimal Quantity { get; set; }
    public string ComponentBaseUnitName { get; set; }
}
