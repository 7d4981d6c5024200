namespace Velviria.Models.Dtos.Accountant
{
    // A general (kol) ledger row: one kol account's debit and credit in one document, with the
    // account's running balance after it.
    public class KolLedgerDto
    {
        public string AccountCode { get; set; }
        public string AccountDesc { get; set; }
        public int DocUId { get; set; }
        public DateTime DocDate { get; set; }
        public string PersianDocDate { get; set; }
        public string Desc { get; set; }
        public decimal Bed { get; set; }
        public decimal Bes { get; set; }
        public decimal RemainBed { get; set; }
        public decimal RemainBes { get; set; }
    }
}
