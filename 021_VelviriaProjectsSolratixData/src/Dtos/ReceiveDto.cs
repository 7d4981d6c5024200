/*
 * Wraps a turn receipt with a Row, checkout type and reason descriptions, a date with a two-digit
 * year, and a multi-line payment description.
 */
using System.Text;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class ReceiveDto
    {
        public AkTurnReceives Receive { get; set; }

        public int Row { get; set; }

        public string CheckoutType => Receive.CheckoutType.GetDescription();

        public string ReceiveDate => Receive.Date.ConvertMiladiToShamsi("yy/MM/dd");

        public string Reason => Receive.Reason.GetDescription();

        public string ReceiveDescription => GetReceiveDescription(Receive);
        /// <summary>
        /// Adds a labelled card-number line, then a labelled deposit-time line in 24-hour HH:mm,
        /// then Desc with no trailing newline; card "1234", a deposit at 14:05 and "paid" give
        /// three lines, and a null receipt or no parts give an empty string.
        /// </summary>
        private string GetReceiveDescription(AkTurnReceives receive)
        {
            if (receive == null) return string.Empty;
            var descpriptonBuilder = new StringBuilder();
            if(!string.IsNullOrEmpty(receive.CardNumber))
            {
                descpriptonBuilder.AppendLine($"شماره کارت {receive.CardNumber}");
            }

            if (receive.DepositDate != null)
            {
                descpriptonBuilder.AppendLine($"ساعت واریزی {receive.DepositDate.GetValueOrDefault().ToString("HH:mm")}");
            }

            if (!string.IsNullOrEmpty(receive.Desc))
            {
                descpriptonBuilder.Append(receive.Desc);
            }

            return descpriptonBuilder.ToString();
        }
    }
}
