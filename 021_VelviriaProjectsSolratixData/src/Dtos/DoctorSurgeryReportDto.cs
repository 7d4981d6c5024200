/*
 * Holds one flat row of a doctor's surgery report, with patient details, service names, lab and
 * photography flags, time and prices.
 */
using System;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class DoctorSurgeryReportDto
    {
        public int Row { get; set; }

        public string PatientName { get; set; }

        public string PatientImage { get; set; }

        public string ServiceNames { get; set; }
        
        public bool HasLab { get; set; }

        public bool HasPhotography { get; set; }

        public TimeSpan Time { get; set; }

        public decimal TotalPrice { get; set; }

        public decimal ReceivedPrice { get; set; }

        /// <summary>
        /// Derived on each read; a total of 500 with 200 received gives 300, and the result goes
        /// negative if more was received than the total.
        /// </summary>
        public decimal RemainPrice => TotalPrice - ReceivedPrice;

        public string PatientMobile { get; set; }

        public bool HasImage { get; set; }
    }
}
