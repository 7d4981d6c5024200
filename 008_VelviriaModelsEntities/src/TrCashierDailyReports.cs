/*
 * A cashier's daily report for one user and warehouse. It records three POS terminals with their
 * numbers and totals, cash and card movements, sums per sales channel, counts, and opening and
 * remaining cash. It also links to two accounting documents and holds lists of expired and broken
 * items.
 */
using Velviria.Models.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrCashierDailyReports : EntityDef
    {
        public int UserId { get; set; }
        public MainUsers User { get; set; }

        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Set from the local clock when the object is built; a value loaded from the store
        /// replaces it.
        /// </summary>
        public TimeSpan Time { get; set; } = DateTime.Now.TimeOfDay;

        /// <summary>
        /// The three terminal numbers are strings, paired by position with TotalPosOne, TotalPosTwo
        /// and TotalPosThree.
        /// </summary>
        public string PosOneNumber { get; set; }

        public string PosTwoNumber { get; set; }

        public string PosThreeNumber { get; set; }

        /// <summary>
        /// All money columns here are DECIMAL(18,2); for example, 1234567.89 fits with both decimal
        /// places kept.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalPosOne { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalPosTwo { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalPosThree { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Cash { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal CardToCard { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Costs { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Tankhah { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal BackOfSell { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal SumSell { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal SumPos { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal SumSnapp { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal SumVitrin { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal SumJet { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal PalladiumSell { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal CardToCash { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal CashToCard { get; set; }

        /// <summary>
        /// Debt columns exist only for cash and for terminals one and two; the third terminal has
        /// none.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal CashDebt { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal PosOneDebt { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal PosTwoDebt { get; set; }

        /// <summary>
        /// Channel counts are whole ints, unlike the matching Sum amounts, which keep two decimal
        /// places.
        /// </summary>
        public int JetQnt { get; set; }
        public int SnappQnt { get; set; }
        public int VelviriaQnt { get; set; }
        public int VitrinQnt { get; set; }

        public string Desc { get; set; }

        /// <summary>
        /// PreCashAmount and RemainCashAmount are stored separately; nothing in the entity derives
        /// one from the other.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal PreCashAmount { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal RemainCashAmount { get; set; }

        /// <summary>
        /// DocId and PosDocId are both nullable references to AccDocs, so a report can have
        /// neither, one or both documents linked.
        /// </summary>
        public int? DocId { get; set; }
        public AccDocs Doc { get; set; }


        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal CashDailyReduce { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal SumVelviria { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal DayDebts { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal ReturnedCustomerPrice { get; set; }

        public int? PosDocId { get; set; }
        public AccDocs PosDoc { get; set; }

        /// <summary>
        /// UserName is a plain string kept next to UserId and User; the entity does not read it
        /// from the user row.
        /// </summary>
        public string UserName { get; set; }

        public ICollection<TrCashierDailyReportExpires> DailyReportExpires { get; set; }
        public ICollection<TrCashierDailyReportBrokens> DailyReportBrokens { get; set; }
    }
}
