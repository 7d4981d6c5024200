/*
 * Wraps one cheque status history entry, giving its date via ConvertMiladiToShamsi and a fixed
 * label for its status; DocUId and DocId are plain settable values, not derived from the entry.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos
{
    public class ChequeStatusDto
    {
        public ExChequeStatuses ChequeStatus { get; set; }
        public string Date => ChequeStatus.Date.ConvertMiladiToShamsi();
        public string Status => GetStatusName(ChequeStatus.ChequeStatus);
        public int DocUId { get; set; }
        public int DocId { get; set; }

        /// <summary>
        /// Maps the five listed statuses to fixed labels and returns an empty string for any other
        /// value; ChequeDto.Status uses GetDescription on the enum instead of this mapping.
        /// </summary>
        private string GetStatusName(ChequeStatuses chequeStatus)
        {
            switch (chequeStatus)
            {
                case ChequeStatuses.Barkasht:
                    return "برگشتی";
                case ChequeStatuses.DarJaryanVosool:
                    return "در جریان وصول";
                case ChequeStatuses.Vagozari:
                    return "واگذاری";
                case ChequeStatuses.Vosool:
                    return "وصول شده";
                case ChequeStatuses.Daryafti:
                    return "دریافتی";
                default:
                    return string.Empty;
            }
        }
    }
}
