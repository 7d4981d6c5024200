/*
 * Records one confirmation of a pre-order line: the confirming MainUsers user, the confirmed
 * two-decimal quantity, and a SellFactorUId that is a plain number with no navigation property,
 * next to an IsSellFactorExist flag.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;
public class TrPreOrderResults : EntityDef
{
    public int PreOrderArticleId { get; set; }
    public TrPreOrderArticles PreOrderArticle { get; set; }
    public int ConfirmerId { get; set; }
    public MainUsers Confirmer { get; set; }
    public int SellFactorUId { get; set; }
    public bool IsSellFactorExist { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Quantity { get; set; }
}
