/*
 * Join row linking one CaldalinCharge to one FloatItems entry; both ids are non-nullable ints, so
 * each row holds both links.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class CaldalinChargePersons : EntityDef
    {
        public int ChargeId { get; set; }
        public CaldalinCharge Charge { get; set; }

        public int FloatItemId { get; set; }
        public FloatItems FloatItem { get; set; }

    }
}
