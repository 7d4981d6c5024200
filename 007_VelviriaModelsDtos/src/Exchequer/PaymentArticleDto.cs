using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos.Exchequer;

/// <summary>
/// One article of a payment with its row number.
/// </summary>
public class PaymentArticleDto
{
    public ExPaymentArticles PaymentArticle { get; set; }
    public int Row { get; set; }
    public string PaymentType => PaymentArticle.PaymentType.GetDescription();
    public string ChequeNumber => PaymentArticle.Cheque?.Number;
}
