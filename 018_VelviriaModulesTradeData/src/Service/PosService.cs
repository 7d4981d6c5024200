/*
 * Sends a sale amount to a networked PC-POS device over TCP and waits for the device's reply
 * string by polling.
 */
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Kiccc.Ing.PcPos;
using Kiccc.Ing.PcPos.Tcp;
using System;
using System.Threading.Tasks;

namespace Velviria.Modules.Trade.Data.Service
{
    public class PosService:IPosService
    {
        public async Task<string> SendToPosAsync(TrPosDevices device,int price)
        {
            string response=null;
            var pc = new TcpIngenico();
            // The handler only stores the reply, and the polling loop below reads it.
            pc.ResponseReceived += (s, ev) =>
            {

                response = ev.Response;
            };
            pc.InitiateService(device.DeviceSerial, device.DeviceId, device.Terminal, device.IpAddress, device.PortNumber, 200); 
            pc.BeginSale(price.ToString());
            var triesCount = 0;
            // Checks every 2 seconds, at most 7 times, so the wait is capped near 14 seconds.
            while (triesCount<7)
            {
                await Task.Delay(2000);
                triesCount++;
                if (!string.IsNullOrEmpty(response))
                {
                     break;
                }
            }
            // Null if no reply arrived in time.
            return response;

        }
    }
}
