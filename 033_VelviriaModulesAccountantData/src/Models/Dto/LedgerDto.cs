using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Accountant.Data.Models.Dto;

// A ledger row: one document line of the account (or of its sub-accounts). The remain fields are
// filled by the caller as a running balance.
public class LedgerDto
{
    public int Id { get; set; }
    public int AccountId { get; set; }
    public int DocUId { get; set; }
    public int? MergingDocUId { get; set; }
    public DateTime DocDate { get; set; }
    public DocCats DocCat { get; set; }
    public string Description { get; set; }
    public ArticleNature Type { get; set; }
    public decimal BedAmount { get; set; }
    public decimal BesAmount { get; set; }
    public decimal RemainBedAmount { get; set; }
    public decimal RemainBesAmount { get; set; }
    public string Remain { get; set; }
    /// <summary>The row's net debit (zero when the row nets to credit).</summary>
    public decimal BedRemainValue => BedAmount - BesAmount > 0 ? BedAmount - BesAmount : 0;
    /// <summary>The row's net credit (zero when the row nets to debit).</summary>
    public decimal BesRemainValue => BesAmount - BedAmount > 0 ? BesAmount - BedAmount : 0;
    public string PersianDocDate => DocDate.ConvertMiladiToShamsi();
    public string PersianDocCat => DocCat.GetDescription();
}
