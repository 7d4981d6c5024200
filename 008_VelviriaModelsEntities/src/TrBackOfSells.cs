/*
 * Header of a sale return against one TrSellFactors row: date and time, user, cost, extra and
 * discount amounts, a whole-return flag and the SaleMali row. It also holds the returned lines,
 * one document reference and one marketer link.
 */
using Velviria.Models.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrBackOfSells : EntityDef
    {
        public int SellFactorId { get; set; }
        public TrSellFactors SellFactor { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Defaults to the local time of day when the object is built; a value loaded from the
        /// store overrides it.
        /// </summary>
        public TimeSpan Time { get; set; } = DateTime.Now.TimeOfDay;

        public MainUsers User { get; set; }

        public int UserId { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Cost { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Extra { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Discount { get; set; }

        public bool IsWholeBack { get; set; }

        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }


        public ICollection<TrBackOfSellArticles> Articles { get; set; }
        public AccDocReferences DocReference { get; set; }
        public TrBackOfSellMarketers BackOfSellMarketer { get; set; }
    }
}
