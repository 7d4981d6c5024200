/*
 * Wraps a pre-surgery task as a receipt row with a Row number, the payment date, task and checkout
 * type descriptions, and Price as Amount.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PreSurgeryReceiveDto
    {
        public AkPreSurgeryTasks PreSurgeryTask { get; set; }

        /// <summary>
        /// A null PaymentDate is converted as DateTime's default rather than left empty.
        /// </summary>
        public string Date => PreSurgeryTask.PaymentDate.GetValueOrDefault().ConvertMiladiToShamsi();

        public int Row { get; set; }

        public string TaskType => PreSurgeryTask.TaskType.GetDescription();

        public string CheckoutType => PreSurgeryTask.CheckoutType.GetDescription();

        public decimal Amount => PreSurgeryTask.Price;
    }
}
