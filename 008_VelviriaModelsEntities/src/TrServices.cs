/*
 * A service definition with name, UId, identifier, tax code, a required unit and account, and
 * inverse links to the service lines using it and to one TrSellServiceFactors row, null by
 * default.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;
public class TrServices : EntityDef
{
    public string Name { get; set; }
    public int AccountId { get; set; }
    public AccAccounts Account { get; set; }
    public string TaxCode { get; set; }
    public int UId { get; set; }
    public string Identifier { get; set; }
    public int UnitId { get; set; }
    public TrUnits Unit { get; set; }
    public ICollection<TrServiceFactorArticles> ServiceFactorArticles { get; set; }
    public TrSellServiceFactors SellServiceFactor { get; set; } = null;
}
