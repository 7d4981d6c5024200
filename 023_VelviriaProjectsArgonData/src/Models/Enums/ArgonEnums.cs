using System.ComponentModel;

namespace Velviria.Projects.Argon.Data.Models.Enums
{
    public enum ProductTypes
    {
        Gold,
        OutCom
    }

    public enum ServiceTypes
    {
        Commission,
        OutCom
    }

    /// <summary>
    /// Transaction kinds of the exchange; the names are also sent to its server in upper case.
    /// </summary>
    public enum TxTypes
    {
        ReyGiriPardakht,
        BardashtFee,
        Variz,
        Bardasht,
        BargashtReyGiri,
        BargashtBardashtFee,
        SellCommision,
        Receive,
        Payment,
        Hedging,
        Arbitrage,
        Reygiri,
        FeeBardasht,
        FeeVariz,
        ReyBardasht,
        FeeBardashtBargasht,
        FeeForoosh,
        Pay,
        Referral
    }

    public enum PersonSides
    {
        [Description("بدهکار")]
        Bed,
        [Description("بستانکار")]
        Bes
    }

    public enum AssetPairs
    {
        ArgonIrt
    }

    public enum InvoiceTypes
    {
        BuyAndSale,
        Offset
    }

    public enum ArgBalanceTypes
    {
        [Description("خرید")]
        Buy,
        [Description("فروش")]
        Sell,
        [Description("کمیسیون خرید")]
        BuyCommission,
        [Description("کمیسیون رفرال")]
        ReferralCommission,
        [Description("تهاتر خریدار")]
        OffsetBuyer,
        [Description("تهاتر فروشنده")]
        OffsetSeller
    }
}
