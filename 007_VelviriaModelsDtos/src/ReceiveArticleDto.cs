/*
 * Exposes one receive article as display strings for a receipt listing. Row and the Cheque list
 * are set by the builder, usually ReceiveDto. The read-only properties are worked out from
 * ReceiveArticle on each read, so it must be assigned before any of them is read. They map the
 * reason and receive type enums to fixed Persian labels, pick the bank name by receive type, and
 * pass cheque fields through with a null check.
 */
using System.Collections.Generic;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos
{
    public class ReceiveArticleDto
    {
        public ExReceiveArticles ReceiveArticle { get; set; }

        public int Row { get; set; }

        public string Babat { get => GetReason(ReceiveArticle.Reason); }

        public string ReceiveType { get => GetReceiveType(ReceiveArticle.ReceiveType); }

        public string Bank { get => GetBankName(ReceiveArticle); }

        public string ChequeNumber { get => ReceiveArticle.Cheque?.Number; }

        public string ChqueDate { get => ReceiveArticle.Cheque?.ReceiptDate.ConvertMiladiToShamsi("yyyy/MM/dd"); }

        /// <summary>
        /// Bank receipts take the linked bank's name and cheque receipts take the name stored on
        /// the cheque; cash and any other type give an empty string.
        /// </summary>
        private string GetBankName(ExReceiveArticles receiveArticle)
        {
            if (receiveArticle.ReceiveType == ReceiveTypes.Bank)
            {
                return receiveArticle.Bank.Name;
            }
            else if (receiveArticle.ReceiveType == ReceiveTypes.Cheque)
            {
                return ReceiveArticle.Cheque.BankName;
            }

            return string.Empty;
        }

        private string GetReceiveType(ReceiveTypes receiveType)
        {
            switch (receiveType)
            {
                case ReceiveTypes.Bank:
                    return "حواله بانکی";

                case ReceiveTypes.Cash:
                    return "نقد";

                case ReceiveTypes.Cheque:
                    return "چک";

                // An enum value outside the three listed cases gives null, not an empty string.
                default:
                    return null;
            }
        }

        private string GetReason(ReceiveReasons reason)
        {
            switch (reason)
            {
                case ReceiveReasons.BuyFactor:
                    return "فاکتور خرید";

                case ReceiveReasons.SellFactor:
                    return "فاکتور فروش";
                case ReceiveReasons.Unknown:
                    return "نامشخص";
                // Reasons other than the three mapped here give null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Starts empty, but ReceiveDto replaces it with null for articles that have no cheque.
        /// </summary>
        public List<ChequeDto> Cheque { get; set; } = new();
    }
}
