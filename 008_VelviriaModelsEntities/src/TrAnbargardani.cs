/*
 * Records an AGQuantity and a Contradiction amount for one product in one warehouse on a date.
 * Each row also carries the user, the SaleMali row and an IsInput flag.
 */
using Velviria.Models.Base;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrAnbargardani : EntityDef
    {
        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }

        public int ProductId { get; set; }
        public TrProducts Product { get; set; }

        public int UserId { get; set; }
        public MainUsers User { get; set; }

        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }

        /// <summary>
        /// Both amounts use DECIMAL(18,2), so a fractional quantity keeps two places, e.g. 3.25.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal AGQuantity { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Contradiction { get; set; }
        public DateTime Date { get; set; }
        public bool IsInput { get; set; }

    }
}
