using System.Net;
using System.Net.Sockets;
using OutsideServers;

namespace Velviria.Tests;

/// <summary>
/// The outside servers' stand-in (stubs/OutsideServers, with its example-data.json) started once in
/// this test run on a free port of 127.0.0.1; it stops after ten minutes at the latest. Tests point
/// the program's clients at Url as the launcher's App.config settings point them at the stand-in.
/// </summary>
public static class OutsideServersRun
{
    private static readonly Lazy<string> url = new(() =>
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var server = new OutsideServer(address, Path.Combine(AppContext.BaseDirectory, "example-data.json"), TextWriter.Null);
        _ = server.Run(new CancellationTokenSource(TimeSpan.FromMinutes(10)).Token);
        return address;
    });

    public static string Url => url.Value;
}
