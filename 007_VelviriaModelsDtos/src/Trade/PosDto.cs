/*
 * Wraps a POS device and exposes its PSP description.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos.Trade;
public class PosDto
{
    public TrPosDevices Device { get; set; }
    /// <summary>
    /// Not null-guarded, so reading this with Device null throws.
    /// </summary>
    public string PSP => Device.PSP.GetDescription();
}
