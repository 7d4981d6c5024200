/*
 * Builds one exchequer report row from stored display fields plus values read live from the
 * attached cheque entity. Every cheque-based property uses null-conditional access, so each yields
 * null when Cheque is null.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos.Exchequer;
public class ExReportDto
{
    public ExCheques Cheque { get; set; }
    public int Row { get; set; }
    public string Date { get; set; }
    public string Type { get; set; }
    public decimal Price { get; set; }
    public string? Person { get; set; }
    public string? PersonGroup { get; set; }
    public string? Babat { get; set; }
    public string? ArticleDesc { get; set; }
    public string? Peygiri { get; set; }
    public string? Bank { get; set; }
    public string? Desc { get; set; }
    /// <summary>
    /// Takes the status entry with the highest Row as the latest; ChequeStatus and ChequeVagozarTo
    /// repeat this same sort on every read.
    /// </summary>
    public string? Account => Cheque?.ChequeStatuses?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.Account?.Desc;
    /// <summary>
    /// Cheques with IsOurs set show PaymentUId instead of UId.
    /// </summary>
    public int? ChequeUId => Cheque is not null && Cheque.IsOurs ? Cheque?.PaymentUId : Cheque?.UId;
    public string? ChequeNumber => Cheque?.Number;
    public string? ChequeReceiptDate => Cheque?.ReceiptDate.ConvertMiladiToShamsi();
    public string? ChequeDesc => Cheque?.Desc;
    public string? ChequeStatus => Cheque?.ChequeStatuses?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.ChequeStatus.GetDescription();
    public string? ChequeVagozarTo => Cheque?.ChequeStatuses?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.Person?.Name;
}
