/*
 * An attendance entry of one personnel row in one shift. Entry and exit each keep a date and a
 * time, so an exit on the next day, such as 22:00 in and 06:00 out, fits.
 */
using Velviria.Models.Base;
using System;

namespace Velviria.Models.Entities
{
    public class SalPersonelTeraffics : EntityDef
    {
        public int PersonelId { get; set; }
        public SalPersonels Personel { get; set; }
        public int ShiftId { get; set; }
        public SalShift Shift { get; set; }
        public DateTime EntryDate { get; set; }
        public TimeSpan EntryTime { get; set; }
        public DateTime ExitDate { get; set; }
        public TimeSpan ExitTime { get; set; }
    }
}
