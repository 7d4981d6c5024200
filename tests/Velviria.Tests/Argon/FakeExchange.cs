using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Velviria.Tests.Argon;

/// <summary>
/// A tiny GraphQL server of the test's own on 127.0.0.1 standing for the gold exchange: each POST
/// is answered with the JSON that the test's function gives for its operation and variables. It
/// stops after 20 seconds at the latest. It also writes the query files that ArgonService reads
/// from Graphs/ in the working directory (the program ships none).
/// </summary>
public sealed class FakeExchange : IDisposable
{
    private static readonly string[] operations = ["GetInvoice", "GetReceives", "GetPayments", "GetTransaction", "GetInvoices", "GetDeposits", "GetWithdraws", "GetLogFileNames", "GetLogContent"];
    private readonly HttpListener listener = new();
    private readonly CancellationTokenSource stop = new(TimeSpan.FromSeconds(20));
    private readonly Func<string, JObject, string> answer;

    public List<JObject> Requests { get; } = [];
    public Uri Url { get; }

    static FakeExchange()
    {
        Directory.CreateDirectory("Graphs");
        foreach (var operation in operations)
            File.WriteAllText(Path.Combine("Graphs", operation + ".gpql"), $"query {operation} {{ {operation} }}");
    }

    public FakeExchange(Func<string, JObject, string> answer)
    {
        this.answer = answer;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = new Uri($"http://127.0.0.1:{port}/graphql/");
        listener.Prefixes.Add(Url.ToString());
        listener.Start();
        _ = Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (!stop.IsCancellationRequested)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync().WaitAsync(stop.Token); }
            catch { return; }
            var request = JObject.Parse(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
            lock (Requests) Requests.Add(request);
            var body = Encoding.UTF8.GetBytes(answer((string)request["operationName"], request["variables"] as JObject));
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = body.Length;
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        stop.Cancel();
        listener.Close();
    }
}
