// Stand-in for Kiccc.Ing.PcPos (card-terminal library; not served here): a sale is answered from its input, no device is reached.
using System.Net;
using System.Text.Json;

namespace Kiccc.Ing.PcPos
{
    public class PosResponseEventArgs : EventArgs
    {
        public PosResponseEventArgs(string response) => Response = response;

        // JSON: ResponseCode ("00" approved), Description, Amount, TerminalId, SerialNumber, TraceNumber, ReferenceNumber, DateTime.
        public string Response { get; }
    }
}

namespace Kiccc.Ing.PcPos.Tcp
{
    public class TcpIngenico
    {
        private string serialNumber, deviceId, terminalId, ipAddress;
        private int port, timeout;
        private bool initiated;
        private int trace;

        public event EventHandler<PosResponseEventArgs> ResponseReceived;

        public bool InitiateService(string serialNumber, string deviceId, string terminalId, string ipAddress, int port, int timeout)
        {
            (this.serialNumber, this.deviceId, this.terminalId, this.ipAddress, this.port, this.timeout) =
                (serialNumber, deviceId, terminalId, ipAddress, port, timeout);
            initiated = IPAddress.TryParse(ipAddress?.Trim() ?? "", out _) && port is > 0 and <= 65535;
            return initiated;
        }

        // Answers on another thread, as the terminal's reply arrives after the call returns.
        public void BeginSale(string amount)
        {
            var number = Interlocked.Increment(ref trace);
            Task.Run(() => ResponseReceived?.Invoke(this, new PosResponseEventArgs(Answer(amount, number))));
        }

        private string Answer(string amount, int number)
        {
            var valid = long.TryParse(amount?.Trim(), out var value) && value > 0;
            var (code, description) = !initiated ? ("91", "terminal not reachable: service not initiated with a valid address and port")
                : string.IsNullOrWhiteSpace(terminalId) ? ("58", "terminal id missing")
                : !valid ? ("13", "invalid amount")
                : ("00", "approved");
            var now = DateTime.Now;
            return JsonSerializer.Serialize(new
            {
                ResponseCode = code,
                Description = description,
                Amount = amount,
                TerminalId = terminalId,
                SerialNumber = serialNumber,
                TraceNumber = code == "00" ? number.ToString("D6") : null,
                ReferenceNumber = code == "00" ? $"{now:yyMMddHHmm}{number % 100:D2}" : null,
                DateTime = now.ToString("yyyy-MM-ddTHH:mm:ss")
            });
        }
    }
}
