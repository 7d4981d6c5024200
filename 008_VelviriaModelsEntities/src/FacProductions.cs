/*
 * Records one production run of a product under a formula, on a line and shift, with a quantity,
 * date, time, mode and status, and ties it to a SaleMali and a warehouse. The run's own detail
 * rows sit in Components and Costs. A run can point at another FacProductions row through Request,
 * and it also lists FacProductions rows in Productions.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class FacProductions:EntityDef
    {
        public int UId { get; set; }
        public int ProductId { get; set; }
        public TrProducts Product { get; set; }
        public int FormulaId { get; set; }
        public FacFormulas Formula { get; set; }
        public int LineId { get; set; }
        public FacLines Line { get; set; }
        public int ShiftId { get; set; }
        public SalShift Shift { get; set; }
        /// <summary>
        /// ShiftHead and User both point at MainUsers, so one user row can fill both roles of a
        /// run.
        /// </summary>
        public int ShiftHeadId { get; set; }
        public MainUsers ShiftHead { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }
        /// <summary>
        /// Quantity keeps four digits after the point, so 12.3456 fits exactly and 12.34567 does
        /// not.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,4)")]
        public decimal Quantity { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan Time { get; set; }
        public FacProductionModes Mode { get; set; }
        /// <summary>
        /// RequestId is nullable, so a run may stand without a linked request row.
        /// </summary>
        public int? RequestId { get; set; }
        public FacProductions Request { get; set; }
        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }
        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }
        public FacProductionStatuses Status { get; set; }
        /// <summary>
        /// FromDate and UntilDate are nullable and separate from Date, so a run can carry a single
        /// date and no range.
        /// </summary>
        public DateTime? FromDate { get; set; }
        public DateTime? UntilDate { get; set; }
        public ICollection<FacProductions> Productions { get; set; }
        public ICollection<FacProductionComponents> Components { get; set; }
        public ICollection<FacProductionCosts> Costs { get; set; }
    }
}
