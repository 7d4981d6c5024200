/*
 * Records one charge: a unit price, a total of meters and a total price, dated. Each charge is
 * tied to two accounting accounts, a user, a SaleMali row, a float group and an accounting
 * document. Persons holds the CaldalinChargePersons rows that link the charge to FloatItems
 * entries.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class CaldalinCharge : EntityDef
    {
        /// <summary>
        /// Bed and Bes both reference AccAccounts, so one charge carries two separate account
        /// links, each with its own id.
        /// </summary>
        public int BedAccountId { get; set; }
        public AccAccounts BedAccount { get; set; }

        public int BesAccountId { get; set; }
        public AccAccounts BesAccount { get; set; }

        public int UserId { get; set; }
        public MainUsers User { get; set; }

        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal UnitPrice { get; set; }

        public int FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }


        public DateTime Date { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalPrice { get; set; }
        public int DocId { get; set; }
        public AccDocs Doc { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalMeters { get; set; }

        public string Desc { get; set; }




        public ICollection<CaldalinChargePersons> Persons { get; set; }
    }
}
