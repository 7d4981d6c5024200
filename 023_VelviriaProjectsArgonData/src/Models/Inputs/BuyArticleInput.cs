/*
 * Immutable IInput record holding a ProductTypes value, four decimal values and a description
 * string.
 */
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Models.Inputs
{
    public record BuyArticleInput(ProductTypes Product, decimal Quantity, decimal Tax, decimal Discount, decimal UnitPrice, string Desc) : IInput;

}
