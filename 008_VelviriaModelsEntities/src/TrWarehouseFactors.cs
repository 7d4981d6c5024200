/*
 * Header entity for a warehouse document. It holds an optional customer and float group, a
 * required user and MainSaleMali row, a Date plus a separate Time of day, and its article lines in
 * WarehouseFactorArticles.
 */
using System;
using System.Collections.Generic;
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrWarehouseFactors : EntityDef
    {
        public int UId { get; set; }

        #region Foreign keys

        public int? CustomerId { get; set; }
        public FloatItems Customer { get; set; }

        public DateTime Date { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }
        public string Serial { get; set; }
        public string Desc { get; set; }
        public int? FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }
        public ICollection<TrWarehouseFactorArticles> WarehouseFactorArticles { get; set; }
        public AccDocReferences DocReference { get; set; }

        #endregion Foreign keys

        /// <summary>
        /// Defaults to the local time of day at construction, independently of Date.
        /// </summary>
        public TimeSpan Time { get; set; } = DateTime.Now.TimeOfDay;
        public bool HasDoc { get; set; } = true;
        public WarehouseFactorTypes WarehouseFactorType { get; set; } = WarehouseFactorTypes.Normal;

        public enum WarehouseFactorTypes
        {
            Normal,
            Closing,
            /// <summary>
            /// An alias sharing Closing's value 1, so the two names cannot be told apart once
            /// stored.
            /// </summary>
            Warehouse_InRemainAuto = Closing
        }
    }
}
