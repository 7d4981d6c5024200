/*
 * Flat record for one article line of a sale, holding already computed amounts and display names;
 * SellListDto sums its TotalPrice, Discount and FinalPrice.
 */
using Prism.Mvvm;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Models.Enums.Entities;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class SellArticleListDto
    {
        public int Id { get; set; }

        public decimal Avarez { get; set; }

        public decimal Tax { get; set; }

        public decimal Discount { get; set; }

        public decimal FinalPrice { get; set; }

        public decimal Price { get; set; }

        public decimal Quantity { get; set; }

        public int Row { get; set; }

        /// <summary>
        /// Not derived from Price and Quantity here; whatever the filler sets is what SellListDto
        /// sums.
        /// </summary>
        public decimal TotalPrice { get; set; }

        public string Product { get; set; }
        public string Cat { get; set; }

        public string Unit { get; set; }

        public string Warehouse { get; set; }
    }
}
