namespace Velviria.Models.Dtos.Accountant
{
    // A row of the summary (sarjam) report: one kol account's debit and credit total in the period.
    public class TotalBalanceDto
    {
        public string AccountCode { get; set; }
        public string AccountDesc { get; set; }
        public decimal TotalBed { get; set; }
        public decimal TotalBes { get; set; }
    }
}
