using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Accountant.Data.Models.Dto;

// A line of a float's statement: one document line that names the float. The remain fields are
// filled by the caller as a running balance.
public class FloatReviewDto
{
    public int ArticleId { get; set; }
    public int DocId { get; set; }
    public int DocUId { get; set; }
    public int MergingDocUId { get; set; }
    public DateTime Date { get; set; }
    public DocCats DocCat { get; set; }
    public ArticleNature Type { get; set; }
    public string AccountDesc { get; set; }
    public string Description { get; set; }
    public decimal BedAmount { get; set; }
    public decimal BesAmount { get; set; }
    public decimal RemainBedAmount { get; set; }
    public decimal RemainBesAmount { get; set; }
    public decimal RemainAmount { get; set; }
    public string Remain { get; set; }
    public string PersianDate => Date.ConvertMiladiToShamsi();
    public string PersianDocCat => DocCat.GetDescription();
}
