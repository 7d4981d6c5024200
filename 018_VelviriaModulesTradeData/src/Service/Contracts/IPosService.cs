/*
 * Contract with one asynchronous call that sends an integer price to a POS device and returns a
 * string.
 */
using Velviria.Models.Entities;

namespace Velviria.Modules.Trade.Data.Service.Contracts;

public interface IPosService
{
    Task<string> SendToPosAsync(TrPosDevices device, int price);
}
