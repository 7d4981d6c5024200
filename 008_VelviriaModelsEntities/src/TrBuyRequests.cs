/*
 * Header of a purchase request: requester, date, done flag, warehouse, an optional FloatItems
 * person, expire date, discount and SaleMali row, with its article lines.
 */
using Velviria.Models.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrBuyRequests : EntityDef
    {
        public int UId { get; set; }
        public int RequesterId { get; set; }
        public System.DateTime Date { get; set; }

        public bool IsDone { get; set; }

        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }

        /// <summary>
        /// PersonFloatId is nullable and pairs with PersonFloat. ExpireDate, unlike the one on
        /// TrBuyFactors, is not nullable and always holds a date.
        /// </summary>
        public int? PersonFloatId { get; set; }
        public DateTime ExpireDate { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Discount { get; set; }
        public int SaleMaliId { get; set; }

        public MainUsers Requester { get; set; }
        public MainSaleMali SaleMali { get; set; }
        public FloatItems PersonFloat { get; set; }
        public ICollection<TrBuyRequestArticles> BuyRequestArticles { get; set; }
    }
}
