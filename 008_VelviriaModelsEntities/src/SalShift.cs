/*
 * Describes a shift: a WorkingDays set with a from and until time, a second PartTimeDays set with
 * its own pair of times, and a night-work flag. Contracts, productions and personnel traffic rows
 * refer to it.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class SalShift : EntityDef
    {
        public int UId { get; set; }
        public string Name { get; set; }
        public WorkingDays WorkingDays { get; set; }
        public TimeSpan FromTime { get; set; }
        public TimeSpan UntilTime { get; set; }

        public WorkingDays PartTimeDays { get; set; }
        public TimeSpan PartFromTime { get; set; }
        public TimeSpan PartUntilTime { get; set; }

        public bool IsNightWork { get; set; }


        public ICollection<SalContracts> Contracts { get; set; }
        public ICollection<FacProductions> FacProductions { get; set; }
        public ICollection<SalPersonelTeraffics> PersonelTeraffics { get; set; }
    }
}
