/*
 * A pay slip for one contract and month, covering FromDate to UntilDate. It holds working days,
 * hour counts stored as long values, reward and shortages, a status and tax figures. The slip
 * stores its own SalDefId beside the contract's, so the two can name different SalDefs rows.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class SalPaySlips:EntityDef
    {
        public int ContractId { get; set; }
        public SalContracts Contract { get; set; }
        public int WorkingDays { get; set; }
        public long ExtraHoursTicks { get; set; }
        public long NobatHoursTicks { get; set; }
        public long NightHoursTicks { get; set; }
        public long MissionHoursTicks { get; set; }
        public long VacationHoursTicks { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Reward { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal OtherShortages { get; set; }
        public long ShortageHoursTicks { get; set; }
        public string Desc { get; set; }
        public int Month { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime UntilDate { get; set; }
        public int SalDefId { get; set; }
        public SalDefs SalDef { get; set; }
        public PaySlipStatuses Status { get; set; }
        /// <summary>
        /// TaxTotal is stored as given; nothing here derives it from TaxPercent.
        /// </summary>
        public decimal TaxPercent { get; set; }
        public decimal TaxTotal { get; set; }
    }
}
