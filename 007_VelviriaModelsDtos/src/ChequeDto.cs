/*
 * Wraps a cheque with display values. Its current status is taken from the status history entry
 * with the highest Row, and the Vagozar person is read from that same entry.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Velviria.Models.Dtos
{
    public class ChequeDto
    {
        public ExCheques Cheque { get; set; }
        public string ReceiptDate => Cheque.ReceiptDate.ConvertMiladiToShamsi();
        /// <summary>
        /// Price and Person come from the linked receive article; when that article is absent, they
        /// fall back to zero and null.
        /// </summary>
        public decimal Price => Cheque.ReceiveArticle?.Price ?? decimal.Zero;
        public FloatItems Person => Cheque.ReceiveArticle?.Person;
        /// <summary>
        /// Builds a new list of wrappers on every read, so repeated reads do not share instances.
        /// </summary>
        public List<ChequeStatusDto> ChequeStatuses => Cheque.ChequeStatuses.Select(a => new ChequeStatusDto
        {
            ChequeStatus = a
        }).ToList();
        /// <summary>
        /// Returns the person on the latest status entry only when the current status is Vagozari;
        /// otherwise it returns an empty string.
        /// </summary>
        public string VagozarPerson => ChequeStatus == Velviria.Models.Enums.Entities.ChequeStatuses.Vagozari ? ChequeStatuses.OrderByDescending(a => a.ChequeStatus.Row).First().ChequeStatus.Person.Name : string.Empty;
        /// <summary>
        /// With no status history, the enum's default value is returned.
        /// </summary>
        public ChequeStatuses ChequeStatus => ChequeStatuses.Any() ? ChequeStatuses.OrderByDescending(a => a.ChequeStatus.Row).First().ChequeStatus.ChequeStatus : default;
        public string Status => ChequeStatus.GetDescription();

        /// <summary>
        /// Returns the cheque number, or null when Cheque is null.
        /// </summary>
        public override string ToString()
        {
            return Cheque?.Number;
        }
    }
}
