/*
 * Central product record: identity fields (Name, UId, Identifier, Barcode), a required base unit
 * and category, a ProductType, tax settings and flags, and many inverse collections through which
 * prices, stock rows, factor and request lines, components, productions and formulas refer back to
 * it. ToString returns Name, so text conversion shows the product name, or null when Name is
 * unset.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities;

public class TrProducts : EntityDef
{
    public string Name { get; set; }
    public int UId { get; set; }
    public string Identifier { get; set; }
    /// <summary>
    /// InBoxCount is a float, so fractional counts such as 0.5 are allowed, with float precision
    /// rather than decimal precision.
    /// </summary>
    public float InBoxCount { get; set; }
    public int BaseUnitId { get; set; }
    public TrUnits BaseUnit { get; set; }
    public int CatId { get; set; }
    public TrCats Cat { get; set; }
    public ProductTypes ProductType { get; set; }
    public string Barcode { get; set; }
    public bool AvoidCustomerDiscount { get; set; }
    /// <summary>
    /// ShouldHaveTaxInFormalFactors and DeactiveInCashier start false on a new instance unless
    /// assigned.
    /// </summary>
    public bool ShouldHaveTaxInFormalFactors { get; set; } = false;
    public string TaxCode { get; set; }
    public bool NextPrinter { get; set; }
    /// <summary>
    /// PubTradeCode is the only string here declared with ?, marking it as optional where nullable
    /// reference types are checked.
    /// </summary>
    public string? PubTradeCode { get; set; }
    public bool DeactiveInCashier { get; set; } = false;
    public ICollection<TrProductPrices> ProductPrices { get; set; }
    public ICollection<TrBuyFactorArticles> BuyFactorArticles { get; set; }
    public ICollection<TrFPMojudi> FPMojudis { get; set; }
    public ICollection<TrBuyRequestArticles> BuyRequestArticles { get; set; }
    public ICollection<TrProductWarehouseMojudi> ProductWarehouseMojudis { get; set; }
    /// <summary>
    /// Both collections hold TrProductComponents, which carries two TrProducts references, Product
    /// and Component, so each collection covers one of those two roles.
    /// </summary>
    public ICollection<TrProductComponents> ProductComponents { get; set; }
    public ICollection<TrProductComponents> ComponentProducts { get; set; }
    public ICollection<PrProduction> Productions { get; set; }
    public ICollection<PrProductionArticles> ProductionArticles { get; set; }
    public ICollection<TrWarehouseFactorArticles> WarehouseFactorArticles { get; set; }
    public ICollection<TrProductRelations> ProductRelations { get; set; }
    public ICollection<TrProductChars> ProductChars { get; set; }
    public ICollection<TrProductVars> ProductVars { get; set; }
    public ICollection<FacFormulas> Formulas { get; set; }
    public ICollection<FacFormulaComponents> FormulaComponents { get; set; }
    public ICollection<FacProductions> FacProductions { get; set; }
    public ICollection<FacProductionComponents> FacProductionComponents { get; set; }
    public ICollection<PrFormulaCosts> FormulaCosts { get; set; }
    public override string ToString()
    {
        return Name;
    }
}
