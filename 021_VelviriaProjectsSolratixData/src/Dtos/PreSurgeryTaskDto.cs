/*
 * Wraps one AkPreSurgeryTasks entity as a read-only display row. Each computed property reads the
 * wrapped task every time it is accessed, turning enums into their descriptions, the payment date
 * into ConvertMiladiToShamsi text, and the price into one column per checkout type. PreSurgeryTask
 * must be set before any computed property is read.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using System.Text;

namespace Velviria.Projects.Solratix.Data.Dtos;

public class PreSurgeryTaskDto
{
    public int Row { get; set; }
    public AkPreSurgeryTasks PreSurgeryTask { get; set; }

    public string TaskType => PreSurgeryTask.TaskType.GetDescription();
    public string Status => PreSurgeryTask.Status.GetDescription();
    public string CheckoutType => PreSurgeryTask.CheckoutType.GetDescription();
    public string Date => PreSurgeryTask.PaymentDate?.ConvertMiladiToShamsi();
    public string PatientName => PreSurgeryTask.Surgery?.Patient?.Name;
    public string PatientLastName => PreSurgeryTask.Surgery?.Patient?.LastName;
    public string PatientFullName => $"{PatientName} {PatientLastName}";
    /// <summary>
    /// Pos, CardToCard and Cash split the price into columns, and at most one of them is non-zero:
    /// a CashBox task priced 500 gives Pos 0, CardToCard 0 and Cash 500.
    /// </summary>
    public decimal Pos => PreSurgeryTask.CheckoutType == CheckoutTypes.Pos ? PreSurgeryTask.Price : decimal.Zero;
    public decimal CardToCard => PreSurgeryTask.CheckoutType == CheckoutTypes.CardToCard ? PreSurgeryTask.Price : decimal.Zero;
    public decimal Cash => PreSurgeryTask.CheckoutType == CheckoutTypes.CashBox ? PreSurgeryTask.Price : decimal.Zero;
    public string PaymentDescription => GetPaymentDescription(PreSurgeryTask);
    public bool IsDone => PreSurgeryTask.Status == PreSurgeryTaskStatuses.Paid;

    /// <summary>
    /// Builds text only for CardToCard tasks, so any other checkout type yields an empty string.
    /// Each appended line ends with a newline, and a missing PaymentDate leaves the date part
    /// blank.
    /// </summary>
    private string GetPaymentDescription(AkPreSurgeryTasks preTask)
    {
        var paymentDescription = new StringBuilder();

        if (!string.IsNullOrEmpty(preTask.CardNumber) && preTask.CheckoutType == CheckoutTypes.CardToCard)
        {
            paymentDescription.AppendLine($"شماره کارت {preTask.CardNumber}");
        }

        if (preTask.DepositDate != null && preTask.CheckoutType == CheckoutTypes.CardToCard)
        {
            paymentDescription.AppendLine($"ساعت واریزی {preTask.DepositDate} در تاریخ {preTask.PaymentDate?.ConvertMiladiToShamsi()}");
        }

        return paymentDescription.ToString();
    }
}
