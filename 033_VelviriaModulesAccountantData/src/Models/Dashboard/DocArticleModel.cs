namespace Velviria.Modules.Accountant.Data.Models.Dashboard;

// A document line as the dashboard's pivot grid reads it.
public class DocArticleModel
{
    public string Account { get; set; }
    public string Month { get; set; }
    public DateTime DocDate { get; set; }
    public decimal Bed { get; set; }
    public decimal Bes { get; set; }
}
