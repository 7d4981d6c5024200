/*
 * Sums one customer's sales, returns, receivables and remaining balance for a sales report, with
 * marketer and city.
 */
namespace Velviria.Models.Dtos.Trade;
public class CustomerSellReportDto
{
    public string Marketer { get; set; }
    public string Customer { get; set; }
    public string City { get; set; }
    public decimal TotalSell { get; set; }
    /// <summary>
    /// Net sales after discount and returns; e.g. 1000 total, 50 discount and 100 returned give
    /// 850.
    /// </summary>
    public decimal PoorSell => TotalSell - Discount - BackOfSell;
    public decimal Discount { get; set; }
    public decimal BackOfSell { get; set; }
    public decimal ReceivableAmount { get; set; }
    public decimal ReceivableDocAmount { get; set; }
    public decimal BackedDocsAmount { get; set; }
    public decimal Remain { get; set; }
    public int CustomerId { get; set; }
    public int? MarketerId { get; set; }

}
