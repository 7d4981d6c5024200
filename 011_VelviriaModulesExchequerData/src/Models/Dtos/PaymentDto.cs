/*
 * Wraps a payment and builds one PaymentArticleDto per article. An article with a cheque gets a
 * one-element ChequeDto list, and one without a cheque gets null. Articles is rebuilt on every
 * read, so TotalCount and TotalPrice each build their own copy.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Exchequer.Data.Models.Dtos
{
    public class PaymentDto
    {
        public ExPayments? Payment { get; set; }
        public List<PaymentArticleDto>? Articles => new(Payment!.PaymentArticles.Select(a => new PaymentArticleDto
        {
            Cheque = a.Cheque is not null ? new List<ChequeDto> { new() { Cheque = a.Cheque } } : null,
            PaymentArticle = a
        }));
        public int TotalCount => Articles!.Count;
        /// <summary>
        /// Sums the raw article prices; for example, articles of 100 and 250 give 350.
        /// </summary>
        public decimal TotalPrice => Articles!.Sum(a => a.PaymentArticle!.Price);
        public string Date => Payment!.Date.ConvertMiladiToShamsi("yyyy/MM/dd");
        public int? DocUId => Payment!.DocReference?.Doc?.UId;
    }
}
