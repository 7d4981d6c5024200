/*
 * Extends the sell factor search with tax id and reference filters.
 */
namespace Velviria.Models.Dtos.Trade;
public class TaxFactorFindRequest : SellFactorFindRequest
{
    public string TaxUId { get; set; }
    public string TaxReferenceId { get; set; }
}
