/*
 * Holds one invoice line: product, quantity, tax, discount, unit price, description and seller
 * UId.
 */
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Models.Inputs;

public record InvoiceArticleInput(ProductTypes Product, decimal Quantity, decimal Tax, decimal Discount, decimal UnitPrice, string Desc, int SellerUId) : IInput;
