/*
 * Describes a product with its bill of components, carrying category and base-unit names beside
 * their ids. Each ProductComponentDto can be built straight from a component entity and a
 * quantity.
 */
using Velviria.Models.Entities;
using System.Diagnostics.CodeAnalysis;

namespace Velviria.Models.Dtos.Production;
public class MultiDimProductDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int UId { get; set; }
    public int BaseUnitId { get; set; }
    public string BaseUnitName { get; set; }
    public int CatId { get; set; }
    public string CatName { get; set; }
    public int ComponentQuantity { get; set; }
    public List<ProductComponentDto> ProductComponents { get; set; }
}

public class ProductComponentDto
{
    /// <summary>
    /// Leaves every property at its default, for object initializers and deserializers.
    /// </summary>
    public ProductComponentDto()
    {

    }
    /// <summary>
    /// Copies the component's name and its base unit's name for display; a null component or
    /// BaseUnit throws NullReferenceException. Id, ProductId, ComponentId and Product stay unset.
    /// </summary>
    public ProductComponentDto(TrProducts component, decimal quantity)
    {
        ComponentName = component.Name;
        ComponentBaseUnitName = component.BaseUnit.Name;
        Quantity = quantity;
        Component = component;
    }
    public int Id { get; set; }
    public string ComponentName { get; set; }
    public string ComponentBaseUnitName { get; set; }
    public TrProducts Component { get; set; }
    public decimal Quantity { get; set; }
    public int ProductId { get; set; }
    public TrProducts Product { get; set; }
    public int ComponentId { get; set; }
}
