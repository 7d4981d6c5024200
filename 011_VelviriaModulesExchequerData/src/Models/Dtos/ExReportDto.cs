/*
 * Builds one report row: the caller fills the plain string and amount fields, and the
 * cheque-derived members are computed from the attached cheque when they are read. Account,
 * ChequeStatus, ChequeVagozarTo and TransferDate each sort the cheque's statuses again and use the
 * entry with the highest Row. They yield null when Cheque is null or the cheque has no status
 * entries.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Exchequer.Data.Models.Dtos
{
    public class ExReportDto
    {
        public ExCheques? Cheque { get; set; }
        public int Row { get; set; }
        public string? Date { get; set; }
        public string? Type { get; set; }
        public decimal Price { get; set; }
        public string? Person { get; set; }
        public string? PersonGroup { get; set; }
        public string? Babat { get; set; }
        public string? ArticleDesc { get; set; }
        public string? Peygiri { get; set; }
        public string? Bank { get; set; }
        public string? Desc { get; set; }
        public string? Account => Cheque?.ChequeStatuses?.OrderByDescending(a => a.Row).FirstOrDefault()?.Account?.Desc;
        /// <summary>
        /// A cheque whose IsOurs is true reports its PaymentUId, and any other cheque reports its
        /// own UId. A null Cheque gives null.
        /// </summary>
        public int? ChequeUId => Cheque is { IsOurs: true } ? Cheque?.PaymentUId : Cheque?.UId;
        public string? ChequeNumber => Cheque?.Number;
        public string? ChequeReceiptDate => Cheque?.ReceiptDate.ConvertMiladiToShamsi("yyyy/MM/dd");
        public string? ChequeDesc => Cheque?.Desc;
        public string? ChequeStatus => Cheque?.ChequeStatuses?.OrderByDescending(a => a.Row).FirstOrDefault()?
            .ChequeStatus.GetDescription();
        public string? ChequeVagozarTo => Cheque?.ChequeStatuses?.OrderByDescending(a => a.Row).FirstOrDefault()?.Person?.Name;
        /// <summary>
        /// Uses the extension's default format, unlike the yyyy/MM/dd format passed for
        /// ChequeReceiptDate.
        /// </summary>
        public string? TransferDate => Cheque?.ChequeStatuses?.OrderByDescending(a => a.Row).FirstOrDefault()?.Date
                .ConvertMiladiToShamsi();
    }
}
