namespace Velviria.Modules.Accountant.Data.Models.Dto;

// A document line with its document, account and floats side by side, for the matrix report.
public class MatrixArticleDto
{
    public int DocUId { get; set; }
    public DateTime DocDate { get; set; }
    public string PersianDocDate { get; set; }
    public string DocDesc { get; set; }
    public int Row { get; set; }
    public string AccountCode { get; set; }
    public string AccountDesc { get; set; }
    public string Desc { get; set; }
    public string Person { get; set; }
    public string Project { get; set; }
    public string CostCenter { get; set; }
    public decimal Bed { get; set; }
    public decimal Bes { get; set; }
}
