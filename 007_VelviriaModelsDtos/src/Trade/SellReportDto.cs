/*
 * Describes one sold product line of a sell factor: customer, date, product with category and
 * parent category, quantity, prices and warehouse.
 */
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos.Trade;
public class SellReportDto
{
    public string SellFactorCustomerName { get; set; }
    public int SellFactorCustomerId { get; set; }
    public DateTime SellFactorDate { get; set; }
    /// <summary>
    /// Uses a two-digit year Shamsi format, unlike the yyyy/MM/dd used by the other report dates.
    /// </summary>
    public string Date => SellFactorDate.ConvertMiladiToShamsi("yy/MM/dd");
    public int ProductId { get; set; }
    public string ProductName { get; set; }
    public string ProductCatName { get; set; }
    public string ProductCatParentCatName { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal TotalPrice { get; set; }
    public decimal FinalPrice { get; set; }
    public int WarehouseId { get; set; }
    public string WarehouseName { get; set; }
    public int SellFactorId { get; set; }
    public int Id { get; set; }
}
