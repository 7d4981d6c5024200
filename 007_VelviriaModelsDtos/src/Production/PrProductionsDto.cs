/*
 * Lists one production run with its product, quantity, prices, warehouse and optional consumed
 * articles.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos.Production;
public class PrProductionsDto
{
    public PrProduction Production { get; set; }
    public int UId { get; set; }
    public DateTime Date { get; set; }
    /// <summary>
    /// Converts Date to a Shamsi yyyy/MM/dd string on each read; Time is kept separately.
    /// </summary>
    public string PDate => Date.ConvertMiladiToShamsi("yyyy/MM/dd");
    public TimeSpan Time { get; set; }
    public string ProductName { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal TotalPrice { get; set; }
    public string WarehouseName { get; set; }
    public IList<ProductionArticleDto>? ProductionArticles { get; set; }
}
