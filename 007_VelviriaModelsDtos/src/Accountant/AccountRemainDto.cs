namespace Velviria.Models.Dtos.Accountant
{
    /// <summary>Debit and credit totals of one float item's articles; a null FloatItemId gathers the articles with no float row.</summary>
    public class AccountRemainDto
    {
        public int? FloatItemId { get; set; }
        public decimal TotalBed { get; set; }
        public decimal TotalBes { get; set; }
    }
}
