/*
 * Aggregates a product's SimpleProductMojudiWrapperDto rows into input, output, price and balance
 * totals. Mojudi adds the first row's pre-period quantity to the net movement, and the rial value
 * multiplies Mojudi by the last row's average price, so row order matters.
 */
using Velviria.Models.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Velviria.Models.Dtos
{
    public class GroupMojudiWrapper
    {
        public List<SimpleProductMojudiWrapperDto> Items { get; set; }
        public string ProductName { get; set; }
        public int ProductUId { get; set; }
        public int ProductId { get; set; }
        /// <summary>
        /// Items must be set before these are read; sums over an empty list give 0.
        /// </summary>
        public double Inputs => Items.Sum(a => a.Input);
        public double Outputs => Items.Sum(a => a.Output);
        public double Mojudi => PrePeriodMojudi + (Inputs - Outputs);
        public double TotalInputPrice => Items.Sum(a => a.TotalInputPrice);
        public double TotalOutputPrice => Items.Sum(a => a.TotalOutputPrice);
        public int Row { get; set; }
        public double FPMojudi => Items.FirstOrDefault()?.FirstPeriodQuantity ?? 0;
        public string CatName { get; set; }
        /// <summary>
        /// Inputs 30, Outputs 10 and a pre-period quantity of 5 give Mojudi 25. GroupMojudi, which
        /// leaves out the pre-period part, gives 20.
        /// </summary>
        public double PrePeriodMojudi => Items.FirstOrDefault().PrePeriodQuantity;
        public double AvgPrice => Items.Last().AvgPrice;
        public double GroupMojudi => Inputs - Outputs;
        /// <summary>
        /// AvgPrice 4 with Mojudi 25 gives GroupRialiMojudi 100.
        /// </summary>
        public double GroupRialiMojudi => AvgPrice * Mojudi;
        public double InputQuantity { get; set; }
        public double OutputQuantity { get; set; }
    }
}
