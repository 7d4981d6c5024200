/*
 * Header of a purchase factor: customer, date and time, factor type, user, formal flag and serial,
 * cost, extra and discount amounts, status, checkout type and source details. It also holds its
 * article lines and one accounting document reference.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrBuyFactors : EntityDef
    {
        public int UId { get; set; }
        public int CustomerId { get; set; }
        public FloatItems Customer { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Taken from the local clock when the object is constructed; a later assignment replaces
        /// it.
        /// </summary>
        public TimeSpan Time { get; set; } = DateTime.Now.TimeOfDay;
        public FactorTypes FactorType { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }
        public bool IsFormal { get; set; }
        public string Serial { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Cost { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Extra { get; set; }

        public string Desc { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Discount { get; set; }

        public DateTime? ExpireDate { get; set; }
        public SellFactorStatuses Status { get; set; }

        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }

        public BuyCheckoutTypes CheckoutType { get; set; }
        /// <summary>
        /// SourceUId, IsTransfered and SourceType can each be left null. IsTransfered therefore has
        /// three states: null, true and false.
        /// </summary>
        public int? SourceUId { get; set; }
        public bool? IsTransfered { get; set; }
        public int FormalUId { get; set; }
        public SourceTypes? SourceType { get; set; }

        public ICollection<TrBuyFactorArticles> BuyFactorArticles { get; set; }
        public AccDocReferences DocReference { get; set; }
    }
}
