/*
 * Holds an invoice line with only product, quantity and unit price, and no tax, discount or
 * seller.
 */
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Models.Inputs;

public record InvoiceGuidArticleInput(ProductTypes Product, decimal Quantity, decimal UnitPrice) : IInput;
