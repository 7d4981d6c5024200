/*
 * Assigns one POS device to one user, with a PosBanPortNo number.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrCashierPosDevices : EntityDef
    {
        public int PosDeviceId { get; set; }
        public TrPosDevices PosDevice { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }

        public int PosBanPortNo { get; set; }
    }
}
