/*
 * Wraps one cheque entity for display and derives its receipt date, amount, party, current status
 * and accounting document from the cheque and its status history. Each read of ChequeStatuses
 * builds a new list of ChequeStatusDto wrappers. ChequeStatus, VagozarPerson, Doc and TransferDate
 * each treat the entry with the highest Row as the current one. Cheque must be set before Price,
 * ChequeStatuses, ChequeStatus, Status or VagozarPerson is read, or the null-forgiving dereference
 * throws.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Exchequer.Data.Models.Dtos
{
    public class ChequeDto
    {
        public int Row { get; set; }
        public ExCheques? Cheque { get; set; }
        public string? ReceiptDate => Cheque?.ReceiptDate.ConvertMiladiToShamsi("yyyy/MM/dd");
        public decimal Price => Cheque!.ReceiveArticle?.Price ?? decimal.Zero;
        public FloatItems? Person => Cheque?.ReceiveArticle?.Person;
        public List<ChequeStatusDto> ChequeStatuses => new(Cheque!.ChequeStatuses
            .Select(a => new ChequeStatusDto { ChequeStatus = a }));
        /// <summary>
        /// Only a current status of Vagozar yields a name, taken from the person on the highest-Row
        /// entry; for example, entries Row 1 Daryafti and Row 3 Vagozar give the Row 3 person. Any
        /// other status yields an empty string.
        /// </summary>
        public string? VagozarPerson => ChequeStatus == Velviria.Models.Enums.Entities.ChequeStatuses.Vagozar ?
            ChequeStatuses.OrderByDescending(a => a.ChequeStatus!.Row).First().ChequeStatus!.Person!.Name : string.Empty;

        /// <summary>
        /// An empty history gives the enum's default value rather than throwing.
        /// </summary>
        public ChequeStatuses ChequeStatus => ChequeStatuses.Any() ?
            ChequeStatuses.OrderByDescending(a => a.ChequeStatus!.Row).First().ChequeStatus!.ChequeStatus : default;
        public string? Status => ChequeStatus.GetDescription();
        public AccDocs? Doc
        {
            get
            {
                // Prefers the first document reference on the latest status entry, then falls back
                // to the receive's document, then the payment's document.
                var result = ChequeStatuses?.OrderByDescending(a => a.ChequeStatus?.Row)
                    .FirstOrDefault()?.ChequeStatus?.DocReferences?.FirstOrDefault()?.Doc;

                result ??= Cheque?.ReceiveArticle?.Receive?.DocReference?.Doc ?? 
                    Cheque?.PaymentArticle?.Payment?.DocReference?.Doc;

                return result;
            }

        }
        public override string? ToString() => Cheque?.Number ?? string.Empty;
        public string? TransferDate => ChequeStatuses?.OrderByDescending(a => a.ChequeStatus?.Row).FirstOrDefault()?.Date;
    }
}
