/*
 * Wraps a pre-surgery task for listing with its payment date, type descriptions, a done flag and a
 * payment description text.
 */
using System.Text;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PreTaskDto
    {
        public AkPreSurgeryTasks PreTask { get; set; }

        public int Row { get; set; }

        public string Date => PreTask.PaymentDate.GetValueOrDefault().ConvertMiladiToShamsi();

        public string PreTaskType => PreTask.TaskType.GetDescription();

        public string CheckoutType => PreTask.CheckoutType.GetDescription();

        public string ReceiveType => PreTask.ReceiveType.GetDescription();

        /// <summary>
        /// True only for the Confirmed status; every other status reads as not done.
        /// </summary>
        public bool IsDone => PreTask.Status == PreSurgeryTaskStatuses.Confirmed;

        public string PaymentDescription => GetPaymentDescription(PreTask);
        /// <summary>
        /// Builds one labelled line for a non-empty card number and one for a deposit date, each
        /// ending in a newline; with neither, it returns an empty string, as it does for a null
        /// task.
        /// </summary>
        private string GetPaymentDescription(AkPreSurgeryTasks preTask)
        {
            if (preTask == null) return string.Empty;
            var descpriptonBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(preTask.CardNumber))
            {
                descpriptonBuilder.AppendLine($"شماره کارت {preTask.CardNumber}");
            }

            if (preTask.DepositDate != null)
            {
                // DepositDate is written in its default DateTime format, unlike ReceiveDto, which
                // prints only HH:mm.
                descpriptonBuilder.AppendLine($"ساعت واریزی {preTask.DepositDate}");
            }

            return descpriptonBuilder.ToString();
        }
    }
}
