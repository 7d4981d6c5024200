/*
 * Wraps one cheque status entry, exposing its date as a Shamsi yyyy/MM/dd string and a Persian
 * label for its status. ChequeStatus must be set before Date or Status is read.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Exchequer.Data.Models.Dtos
{
    public class ChequeStatusDto
    {
        public ExChequeStatuses? ChequeStatus { get; set; }
        public string Date => ChequeStatus.Date.ConvertMiladiToShamsi("yyyy/MM/dd");
        public string Status => GetStatusName(ChequeStatus.ChequeStatus);
        public int DocUId { get; set; }
        public int DocId { get; set; }
        /// <summary>
        /// Five statuses get their own label, and any other value yields an empty string, so an
        /// added enum member shows blank until a case is added here.
        /// </summary>
        private string GetStatusName(ChequeStatuses chequeStatus)
        {
            switch (chequeStatus)
            {
                case ChequeStatuses.Barkashti:
                    return "برگشتی";
                case ChequeStatuses.InRahandazi:
                    return "در جریان وصول";
                case ChequeStatuses.Vagozar:
                    return "واگذاری";
                case ChequeStatuses.Vosoolshodeh:
                    return "وصول شده";
                case ChequeStatuses.Daryafti:
                    return "دریافتی";
                default:
                    return string.Empty;
            }
        }
    }
}
