/*
 * Wraps a POS device and a port. PSP gives the provider's description, while FriendlyName joins
 * UId, the raw PSP value, Name and Terminal with dashes.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos.Trade
{
    public class CashierPosDto
    {
        public TrPosDevices Device { get; set; } = null!;
        public string? PSP { get => Device.PSP.GetDescription(); }
        public string? FriendlyName { get => $"{Device.UId} - {Device.PSP} - {Device.Name} - {Device.Terminal}"; }
        public int Port { get; set; }
    }
}
