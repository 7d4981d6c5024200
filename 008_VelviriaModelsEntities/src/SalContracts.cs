/*
 * An employment contract binding one personnel row to a SalDefs record, a shift and a SalRulings
 * record over a FromDate to UntilDate span, with a code, a name and an active flag. Both dates are
 * required, and pay slips refer to the contract.
 */
using Velviria.Models.Base;
using System;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class SalContracts:EntityDef
    {
        public DateTime FromDate { get; set; }
        public DateTime UntilDate { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int PersonelId { get; set; }
        public SalPersonels Personel { get; set; }
        public int SalDefId { get; set; }
        public SalDefs SalDef { get; set; }
        public int ShiftId { get; set; }
        public SalShift Shift { get; set; }
        public int RulingId { get; set; }
        public SalRulings Ruling { get; set; }
        public bool IsActive { get; set; }
        public ICollection<SalPaySlips> PaySlips { get; set; }
    }
}
