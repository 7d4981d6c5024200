using Velviria.Models.Entities;

namespace Velviria.Modules.Accountant.Data.Models;

public class TankhahPaymentMethodDto
{
    public AccTankhahPaymentMethods PaymentMethod { get; set; }
    public int Row { get; set; }
    public string Name => PaymentMethod?.Name;
    public string AccountName => PaymentMethod?.Account == null ? null : PaymentMethod.Account.Code + " - " + PaymentMethod.Account.Desc;
}
