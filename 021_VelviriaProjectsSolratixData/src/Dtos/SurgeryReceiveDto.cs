/*
 * Presents one AkSurgeryReceives record for display. Source is the only member not derived from
 * the wrapped record, so whoever builds the view must set it.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using System.ComponentModel.DataAnnotations;
using System.Text;

namespace Velviria.Projects.Solratix.Data.Dtos;

public class SurgeryReceiveDto
{
    public AkSurgeryReceives Receive { get; set; }
    public int Row { get; set; }


    public string Date => Receive.Date.ConvertMiladiToShamsi();
    public string User => Receive?.User?.Name;
    public decimal Amount => Receive.Amount;
    public string Type => Receive.ReceiveType.GetDescription();
    public string CheckoutType => Receive.CheckoutType.GetDescription();
    public string Source { get; set; }
    public string PaymentDescription => GetPaymentDescription(Receive);

    /// <summary>
    /// Unlike the pre-surgery views, no checkout type is checked: any receipt with a card number or
    /// a deposit date gets the matching line. The deposit line shows only the time of day, and a
    /// null receipt gives an empty string.
    /// </summary>
    private string GetPaymentDescription(AkSurgeryReceives receive)
    {
        if (receive == null)
        {
            return string.Empty;
        }

        var paymentDescription = new StringBuilder();

        if (!string.IsNullOrEmpty(receive.CardNumber))
        {
            paymentDescription.AppendLine($"شماره کارت {receive.CardNumber}");
        }

        if (receive.DepositDate != null)
        {
            paymentDescription.AppendLine($"ساعت واریزی {receive.DepositDate.Value.TimeOfDay}");
        }

        return paymentDescription.ToString();
    }
}
