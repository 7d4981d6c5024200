/*
 * Describes one trade invoice: buyer and seller identity and contact details, the traded amount
 * and price, the asset pair, and each side's percentage and commission.
 */
using System.ComponentModel;
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Models;

public class InvoiceDto
{
    /// <summary>
    /// Id is a Guid here, unlike the string Id of DepositDto.
    /// </summary>
    [Description("شناسه")]
    public Guid Id { get; set; }

    [Description("تاریخ")]
    public DateTime FillDateTime { get; set; }

    [Description("نام خریدار")]
    public string BuyerName { get; set; }

    [Description("کد ملی خریدار")]
    public string BuyerNationalCode { get; set; }

    [Description("موبایل خریدار")]
    public string BuyerMobile { get; set; }

    [Description("نام فروشنده")]
    public string SellerName { get; set; }

    [Description("کد ملی فروشنده")]
    public string SellerNationalCode { get; set; }

    [Description("موبایل فروشنده")]
    public string SellerMobile { get; set; }

    [Description("مقدار")]
    public decimal Amount { get; set; }

    /// <summary>
    /// PairName is an AssetPairs enum value, not free text.
    /// </summary>
    [Description("جفت ارز")]
    public AssetPairs PairName { get; set; }

    /// <summary>
    /// Percentage and commission are held per side, so buyer and seller figures are stored
    /// separately for the same invoice.
    /// </summary>
    [Description("درصد خریدار")]
    public decimal BuyerPercentage { get; set; }

    [Description("درصد فروشنده")]
    public decimal SellerPercentage { get; set; }

    [Description("کمیسیون خریدار")]
    public decimal BuyerCommission { get; set; }

    [Description("کمیسیون فروشنده")]
    public decimal SellerCommission { get; set; }

    [Description("قیمت")]
    public decimal Price { get; set; }
}
