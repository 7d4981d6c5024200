/*
 * Loads a file named by the first argument, decodes client credentials and invoices from it,
 * submits the invoices through Send, and prints the URL-encoded JSON of the responses.
 */
using Velviria.Modules.Trade.TaxSender;
using Velviria.Modules.Trade.TaxSender.Models;
using Newtonsoft.Json;
using TaxCollectData.Library.Dto.Content;
using System.Linq;

if (args is not null && args.Any())
{
    var filePath = Path.Combine(args[0].Trim());
    if (!File.Exists(filePath))
    {
        throw new FileNotFoundException("the argument is " + filePath);
    }

    // Segment 0 holds URL-encoded client info JSON and segment 1 the invoice list; later segments
    // are ignored.
    var lines = File.ReadAllText(Path.Combine(filePath)).Split("$$$");
    var invoices = JsonConvert.DeserializeObject<List<InvoiceDto>>(Uri.UnescapeDataString(lines[1]));
    var clientInfo = JsonConvert.DeserializeObject<ClientInfo>(Uri.UnescapeDataString(lines[0]));

    if (clientInfo is not null && invoices is not null)
    {
        var sender = new Send(clientInfo.MemoryId, clientInfo.PrivateKey, invoices);
        Console.WriteLine(Uri.EscapeDataString(JsonConvert.SerializeObject(await sender.RunAsync())));
    }
}
else
{
    throw new Exception("empty parameters");
}
