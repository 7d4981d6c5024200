/*
 * Holds one person's sales summary: sales with factor discount, cost and extra, returns, remaining
 * balance and latest factor.
 */
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos.Trade;
public class PoorReportDto
{
    public int Row { get; set; }
    public string? FloatGroup { get; set; }
    public string Person { get; set; }
    public int PersonId { get; set; }
    public decimal Sell { get; set; }
    public decimal FactorDiscount { get; set; }
    public decimal FactorCost { get; set; }
    public decimal FactorExtra { get; set; }
    public int SellFactorId { get; set; }
    public decimal BackOfSell { get; set; }
    public decimal Remain { get; set; }
    public DateTime? LatestFactorDate { get; set; }
    /// <summary>
    /// Null when no factor date is set, otherwise a Shamsi yyyy/MM/dd string.
    /// </summary>
    public string? LatestFactorDateString => LatestFactorDate?.ConvertMiladiToShamsi("yyyy/MM/dd");
    public decimal LatestFactorPrice { get; set; }
}
