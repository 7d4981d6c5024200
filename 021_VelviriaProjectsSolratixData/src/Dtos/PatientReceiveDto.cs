/*
 * Holds one flat row of a patient's receipt list: the date as preformatted text, the time of day,
 * user, transaction, type, reason and amount.
 */
using System;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PatientReceiveDto
    {
        public int Row { get; set; }

        public string Date { get; set; }

        public TimeSpan Time { get; set; }

        public string User { get; set; }

        public string Transaction { get; set; }

        public string ReceiveType { get; set; }

        public string ReceiveReason { get; set; }

        public decimal Amount { get; set; }
    }
}
