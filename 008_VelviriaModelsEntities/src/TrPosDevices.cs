/*
 * Describes one POS device by terminal, device id, serial, IP address and port, with a PSPs value,
 * UId, name and an optional receive account; cashiers are tied to it through TrCashierPosDevices
 * rows.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities;

public class TrPosDevices : EntityDef
{
    public string Terminal { get; set; }
    public string DeviceId { get; set; }
    public string DeviceSerial { get; set; }
    public string IpAddress { get; set; }
    public PSPs PSP { get; set; }
    public int UId { get; set; }
    public string Name { get; set; }
    public int PortNumber { get; set; }
    public int? ReceiveAccountId { get; set; }
    public AccAccounts ReceiveAccount { get; set; }
    public ICollection<TrCashierPosDevices> CashierPosDevices { get; set; }
}
