/*
 * Join row that attaches a float item and a float group to a payment method. All three keys are
 * non-nullable, so each row needs every one of them.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class AccTankhahPaymentMethodFloats : EntityDef
    {
        public int FloatItemId { get; set; }
        public FloatItems FloatItem { get; set; }

        public int FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }

        public int PaymentMethodId { get; set; }

        public AccTankhahPaymentMethods PaymentMethod { get; set; }
    }
}
