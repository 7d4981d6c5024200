using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos.Exchequer;

/// <summary>
/// A payment with its articles numbered from 1, and its Persian date, totals and document number.
/// </summary>
public class PaymentDto
{
    public ExPayments Payment { get; set; }
    public List<PaymentArticleDto> Articles => Payment.PaymentArticles.Select((a, i) => new PaymentArticleDto { PaymentArticle = a, Row = i + 1 }).ToList();
    public int TotalCount => Payment.PaymentArticles.Count;
    public decimal TotalPrice => Payment.PaymentArticles.Sum(a => a.Price);
    public string Date => Payment.Date.ConvertMiladiToShamsi("yyyy/MM/dd");
    public int? DocUId => Payment.DocReference?.Doc?.UId;
}
