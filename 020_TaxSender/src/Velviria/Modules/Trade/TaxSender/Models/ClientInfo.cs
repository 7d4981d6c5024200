/*
 * Carries the memory id and private key deserialized from the input file's first segment.
 */
namespace Velviria.Modules.Trade.TaxSender.Models;

class ClientInfo
{
    public string PrivateKey { get; set; }

    public string MemoryId { get; set; }
}
