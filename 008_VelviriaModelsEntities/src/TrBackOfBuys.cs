/*
 * Header of a returned purchase: customer, date and time, user, discount, SaleMali row and
 * description, with its article lines and one accounting document reference.
 */
using Velviria.Models.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrBackOfBuys : EntityDef
    {
        public int UId { get; set; }
        public int CustomerId { get; set; }
        public FloatItems Customer { get; set; }
        public DateTime Date { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Discount { get; set; }
        /// <summary>
        /// Read from the local clock when the object is constructed; any later assignment, such as
        /// a value loaded from the store, replaces it.
        /// </summary>
        public TimeSpan Time { get; set; } = DateTime.Now.TimeOfDay;
        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }
        public string Desc { get; set; }

        public ICollection<TrBackOfBuysArticles> Articles { get; set; }
        public AccDocReferences DocReference { get; set; }
    }
}
