/*
 * Describes one deposit transaction with the member's identity and mobile, a tracking code, the
 * amount and the related invoice number.
 */
using System.ComponentModel;

namespace Velviria.Projects.Argon.Data.Models;

public class DepositDto
{
    /// <summary>
    /// Each Description attribute holds a Persian-language label for its property.
    /// </summary>
    [Description("شناسه تراکنش")]
    public string Id { get; set; }

    [Description("تاریخ")]
    public DateTime CreatedAt { get; set; }

    [Description("کد ملی شخص")]
    public string MemberNationalCode { get; set; }

    [Description("نام شخص")]
    public string MemberName { get; set; }

    [Description("کد رهگیری")]
    public string TrackingCode { get; set; }

    [Description("مبلغ")]
    public decimal Amount { get; set; }

    [Description("شناسه فاکتور")]
    public string InvoiceNumber { get; set; }

    [Description("شماره موبایل شخص")]
    public string MemberMobile { get; set; }
}
