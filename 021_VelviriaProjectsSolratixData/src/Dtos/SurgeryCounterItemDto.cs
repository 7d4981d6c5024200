/*
 * Presents an AkSurgeryCounterItems row through its linked pre-surgery task. It uses the same
 * price-column and payment-description logic as PreSurgeryTaskDto, and adds the task's own price
 * and creation time. The date, time and patient properties dereference PreSurgeryTask, Surgery and
 * Patient without null checks, so the loaded item must carry all three.
 */
using Velviria.Models.Base;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using System.Text;

namespace Velviria.Projects.Solratix.Data.Dtos;

public class SurgeryCounterItemDto
{
    public int Row { get; set; }
    public AkSurgeryCounterItems CounterItem { get; set; }

    public string Date => CounterItem.PreSurgeryTask.PaymentDate?.ConvertMiladiToShamsi();
    /// <summary>
    /// Time comes from when the task was created, not from PaymentDate, so Date and Time can
    /// describe different moments.
    /// </summary>
    public TimeSpan? Time => CounterItem.PreSurgeryTask.CreatedAt.TimeOfDay;
    public string PatientName => CounterItem.PreSurgeryTask.Surgery.Patient.Name;
    public string PatientLastName => CounterItem.PreSurgeryTask.Surgery.Patient.LastName;
    public string PatientFullName => $"{PatientName} {PatientLastName}";
    public decimal Price => CounterItem.PreSurgeryTask.Price;
    public decimal Pos => CounterItem.PreSurgeryTask.CheckoutType == CheckoutTypes.Pos ? CounterItem.PreSurgeryTask.Price : decimal.Zero;
    public decimal CardToCard => CounterItem.PreSurgeryTask.CheckoutType == CheckoutTypes.CardToCard ? CounterItem.PreSurgeryTask.Price : decimal.Zero;
    public decimal Cash => CounterItem.PreSurgeryTask.CheckoutType == CheckoutTypes.CashBox ? CounterItem.PreSurgeryTask.Price : decimal.Zero;
    public string PaymentDescription => GetPaymentDescription(CounterItem.PreSurgeryTask);
    public bool IsDone => CounterItem.PreSurgeryTask.Status == PreSurgeryTaskStatuses.Paid;

    /// <summary>
    /// Same rule as the pre-surgery view: only CardToCard tasks get a card-number line and a
    /// deposit line, each ending in a newline, and other checkout types return an empty string.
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
