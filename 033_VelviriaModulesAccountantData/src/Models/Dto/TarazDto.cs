namespace Velviria.Modules.Accountant.Data.Models.Dto;

// A trial balance row: the account (indented with one tab per level below the group level), its
// code and its debit and credit turnover in the period, its sub-accounts included.
public class TarazDto
{
    public string Account { get; set; }
    public string Code { get; set; }
    public decimal BedAmount { get; set; }
    public decimal BesAmount { get; set; }
}
