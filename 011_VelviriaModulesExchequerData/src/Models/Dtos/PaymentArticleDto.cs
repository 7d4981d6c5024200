/*
 * Wraps one payment article for display and derives its reason label, payment type description,
 * bank name, and cheque number and date. PaymentArticle must be set before Babat, PaymentType or
 * Bank is read, because those members dereference it with the null-forgiving operator. The Cheque
 * list starts empty unless a caller replaces it.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Exchequer.Data.Models.Dtos
{
    public class PaymentArticleDto
    {
        public ExPaymentArticles? PaymentArticle { get; set; }
        public List<ChequeDto>? Cheque { get; set; } = new();
        public int Row { get; set; }
        public string Babat => GetReason(PaymentArticle!.Reason);
        public string? PaymentType => PaymentArticle!.PaymentType.GetDescription();
        public string Bank => GetBankName(PaymentArticle);
        public string? ChequeNumber => PaymentArticle.Cheque?.Number;
        public string? ChqueDate => PaymentArticle.Cheque?.ReceiptDate.ConvertMiladiToShamsi("yyyy/MM/dd");
        /// <summary>
        /// Any payment type other than Cheque gives an empty string. For Cheque, the bank is read
        /// through the PaymentArticle property, and the article's Cheque is dereferenced directly.
        /// </summary>
        private string GetBankName(ExPaymentArticles paymentArticle)
        {
            return paymentArticle.PaymentType == PaymentTypes.Cheque ?
                PaymentArticle.Cheque.Bank?.Name : string.Empty;
        }
        /// <summary>
        /// Only FactorKharid and Undefined have labels, and every other reason yields an empty
        /// string.
        /// </summary>
        private string GetReason(PaymentReasons reason)
        {
            switch (reason)
            {
                case PaymentReasons.FactorKharid:
                    return "فاکتور خرید";
                case PaymentReasons.Undefined:
                    return "نامشخص";
                default:
                    return string.Empty;
            }
        }
    }
}
