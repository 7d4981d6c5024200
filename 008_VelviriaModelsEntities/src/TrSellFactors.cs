/*
 * Sell factor header: UId and FormalUId numbers, a required FloatItems customer with an optional
 * FloatGroups group, date and time, type, reason, checkout and status enums, the user, the
 * MainSaleMali record, money fields and flags, its article lines, TaxFactors and PubSellFactors
 * rows, and single links to a marketer row, document reference, external factor and service
 * factor. ShallowCopy duplicates the scalar values but shares every referenced object and
 * collection with the original.
 */
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;

public class TrSellFactors : EntityDef
{
    public int UId { get; set; }
    public int FormalUId { get; set; }
    public int CustomerId { get; set; }
    public FloatItems Customer { get; set; }
    public int? FloatGroupId { get; set; }
    public FloatGroups FloatGroup { get; set; }
    public DateTime Date { get; set; }
    /// <summary>
    /// Time defaults to the local time of day at the moment the object is constructed, e.g.
    /// 14:05:30 if created then, while Date has no default and stays DateTime.MinValue unless set.
    /// </summary>
    public TimeSpan Time { get; set; } = DateTime.Now.TimeOfDay;
    public FactorTypes FactorType { get; set; }
    public FactorReasons FactorReason { get; set; }
    public int UserId { get; set; }
    public MainUsers User { get; set; }
    public bool IsFormal { get; set; }
    public string Serial { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Cost { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Extra { get; set; }
    public string Desc { get; set; }
    /// <summary>
    /// HasDoc starts true, unlike IsFormal, IsQuest and IsPersonel, which default to false.
    /// </summary>
    public bool HasDoc { get; set; } = true;
    public int? ReceiveUId { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Discount { get; set; }
    public int CashNumber { get; set; }
    public DateTime? ExpireDate { get; set; } = null;
    public CheckoutTypes CheckoutType { get; set; }
    public SellFactorStatuses Status { get; set; } = SellFactorStatuses.None;
    public bool IsQuest { get; set; }
    public bool IsPersonel { get; set; }
    public int SaleMaliId { get; set; }
    public MainSaleMali SaleMali { get; set; }
    public int? SourceUId { get; set; }
    public bool? IsTransfered { get; set; }
    /// <summary>
    /// SourceType is nullable yet defaults to SourceTypes.None, so it holds null only after being
    /// set to null.
    /// </summary>
    public SourceTypes? SourceType { get; set; } = SourceTypes.None;
    public SellFactorOuterTypes OuterType { get; set; } = SellFactorOuterTypes.None;
    public bool? IsCash { get; set; }
    public TrSellFactorMarketers SellFactorMarketer { get; set; }
    public ICollection<TrSellFactorArticles> Articles { get; set; }
    public ICollection<TrTaxFactors> TaxFactors { get; set; }
    public ICollection<TrPubSellFactors> PubSellFactors { get; set; }
    public AccDocReferences DocReference { get; set; }
    public TrExternalFactors ExternalFactor { get; set; }
    public TrSellServiceFactors SellServiceFactor { get; set; } = null;

    /// <summary>
    /// MemberwiseClone copies references, so adding to the copy's Articles also adds to the
    /// original's Articles, since both point at the same collection.
    /// </summary>
    public TrSellFactors ShallowCopy()
    {
        return (TrSellFactors)this.MemberwiseClone();
    }
}
