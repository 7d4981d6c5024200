/*
 * Carries one row of a per-product stock movement listing. It holds the product and warehouse, the
 * transaction behind the movement (date, type, id and time), the quantities before, in and out,
 * the Mojudi and RealMojudi balances, and three quantity/price/total sets named Event, BT and
 * Remain. Every member is a plain settable property with no logic, so whatever code builds the row
 * must fill in all values. Properties tagged with the same Display GroupName are grouped together
 * for display.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class ProductMojudiDto
    {
        [Display(GroupName = "رویداد")]
        public TrProducts Product { get; set; }

        public decimal PreQuantity { get; set; }

        public decimal Input { get; set; }

        public decimal Output { get; set; }

        [Display(GroupName = "رویداد")]
        public TrWarehouses Warehouse { get; set; }

        [Display(GroupName = "رویداد")]
        public string Date { get; set; }

        [Display(GroupName = "رویداد")]
        public string TransactionType { get; set; }

        [Display(GroupName = "رویداد")]
        public int TransactionUId { get; set; }

        public decimal Mojudi { get; set; }

        public decimal RealMojudi { get; set; }

        [Display(GroupName = "رویداد")]
        public decimal EventQuantity { get; set; }

        [Display(GroupName = "رویداد")]
        public decimal EventPrice { get; set; }

        [Display(GroupName = "رویداد")]
        public decimal EventTotalPrice { get; set; }

        public decimal BTQuantity { get; set; }

        public decimal BTPrice { get; set; }

        public decimal BTTotalPrice { get; set; }

        public decimal RemainQuantity { get; set; }

        public decimal RemainPrice { get; set; }

        public decimal RemainTotalPrice { get; set; }

        public TimeSpan Time { get; set; }
    }
}
