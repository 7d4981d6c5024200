/*
 * Names a payment method, ties it to one account and lists its float assignments as
 * AccTankhahPaymentMethodFloats rows.
 */
using System.Collections.Generic;
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class AccTankhahPaymentMethods : EntityDef
    {
        public string Name { get; set; }
        public int AccountId { get; set; }
        public AccAccounts Account { get; set; }

        public ICollection<AccTankhahPaymentMethodFloats> Floats { get; set; }
    }
}
