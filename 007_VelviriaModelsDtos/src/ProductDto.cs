/*
 * Wraps a product, splits its prices into buy and sell lists, builds a display name and groups its
 * components into named formulas.
 */
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Dtos
{
    public class ProductDto
    {
        public TrProducts Product { get; set; }
        /// <summary>
        /// Both lists are null when the product or its price collection is null. Otherwise each
        /// read builds a new filtered list.
        /// </summary>
        public List<TrProductPrices> BuyPrices => Product?.ProductPrices?.Where(a => a.PriceSide == PriceSides.Buy).ToList();
        public List<TrProductPrices> SellPrices => Product?.ProductPrices?.Where(a => a.PriceSide == PriceSides.Sell).ToList();
        /// <summary>
        /// UId 12, Name "Bolt" and Identifier "M8" give "12- Bolt M8".
        /// </summary>
        public string NameWithIdentifier => $"{Product.UId}- {Product.Name} {Product.Identifier}";
        public int? ComponentCount => Product.ProductComponents?.Count();
        /// <summary>
        /// Components that share a Name form one formula. Each entry is an anonymous object holding
        /// that Name and the list of its components.
        /// </summary>
        public IEnumerable<object> Formulas => Product.ProductComponents.GroupBy(a => a.Name).Select(x => new { Name = x.Key, Components = x.ToList() });
        /// <summary>
        /// Returns the product name, so any display that relies on ToString shows the name.
        /// </summary>
        public override string ToString()
        {
            return Product.Name;
        }
    }
}
