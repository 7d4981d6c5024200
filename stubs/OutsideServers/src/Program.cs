// Stand-in for the outside servers the program calls (the vendor's SMS and licence server, the gold exchange, the SMS provider's SOAP service, the online shop, Pishgaman): one address of this machine, answering from what it is sent and example-data.json.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace OutsideServers;

public static class Program
{
    // The address that the launcher's App.config settings point at.
    public const string Url = "http://127.0.0.1:5892/";

    public static async Task Main(string[] args)
    {
        var url = args.Length > 0 ? args[0] : Url;
        using var stop = new CancellationTokenSource();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Cancel(); };
        var server = new OutsideServer(url, Path.Combine(AppContext.BaseDirectory, "example-data.json"), Console.Out);
        Console.WriteLine($"Outside servers stand-in on {url} (Ctrl+C stops it); the licence check always refuses.");
        await server.Run(stop.Token);
    }
}

/// <summary>
/// Serves, on one HttpListener address: GraphQL at graphql/ (SMS, licence and exchange operations, by
/// operation name), the provider's SOAP Send at post/Send.asmx, the shop's JWT login and orders under
/// api/v2/, and Pishgaman's invoice request.
/// </summary>
public class OutsideServer
{
    private readonly HttpListener listener = new();
    private readonly JObject data;
    private readonly TextWriter log;
    private readonly HashSet<string> tokens = [];
    private int lastMessageId;

    public OutsideServer(string url, string dataFile, TextWriter log)
    {
        data = JObject.Parse(File.ReadAllText(dataFile));
        this.log = log;
        listener.Prefixes.Add(url);
        listener.Start();
    }

    public async Task Run(CancellationToken stop)
    {
        using var registration = stop.Register(listener.Stop);
        while (!stop.IsCancellationRequested)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch when (stop.IsCancellationRequested) { return; }
            _ = Task.Run(() => Serve(context));
        }
    }

    private async Task Serve(HttpListenerContext context)
    {
        var request = context.Request;
        var body = await new StreamReader(request.InputStream, Encoding.UTF8).ReadToEndAsync();
        (int status, string type, string text) answer;
        try
        {
            answer = request.Url.AbsolutePath.TrimEnd('/') switch
            {
                "/graphql" => (200, "application/json", GraphQL(JObject.Parse(body))),
                "/post/Send.asmx" => Soap(body),
                "/api/v2/jwt" => Login(body),
                "/api/v2/shopping-orders/by-business-site-domain/integrations" => Orders(request),
                "/invoice" => Pishgaman(request),
                var path => (404, "text/plain", "no such service: " + path)
            };
        }
        catch (Exception ex)
        {
            answer = (500, "text/plain", ex.Message);
        }
        var bytes = Encoding.UTF8.GetBytes(answer.text);
        context.Response.StatusCode = answer.status;
        context.Response.ContentType = answer.type;
        context.Response.ContentLength64 = bytes.Length;
        await context.Response.OutputStream.WriteAsync(bytes);
        context.Response.Close();
    }

    // The answer goes under the root field that the query selects; an unknown operation gets a GraphQL error.
    private string GraphQL(JObject request)
    {
        var operation = (string)request["operationName"];
        var variables = request["variables"] as JObject ?? new JObject();
        var field = Regex.Match((string)request["query"] ?? "", @"\{\s*(\w+)").Groups[1].Value;
        JToken answer = operation switch
        {
            "SendSms" => SendSms(variables["input"]),
            "HasCompanyFeature" => HasCompanyFeature(variables),
            "GetInvoice" => One(Transactions("INVOICE").Where(a => Same(a["guid"], variables["guid"]) && Day(a["date"]) == Day(variables["date"]))),
            "GetReceives" => Success(new JArray(Transactions("RECEIVE").Where(a => Day(a["date"]) == Day(variables["date"])).Select(Payload))),
            "GetPayments" => Success(new JArray(Transactions("PAYMENT").Where(a => Day(a["date"]) == Day(variables["date"])).Select(Payload))),
            "GetTransaction" => One(Transactions((string)variables["txType"]).Where(a => Same(a["guid"], variables["guid"]))),
            "GetInvoices" => Items(Between("invoices", "fillDateTime", variables).Where(a => (string)a["invoiceType"] == (string)variables["invoiceType"])),
            "GetDeposits" => Items(Between("deposits", "createdAt", variables)),
            "GetWithdraws" => Items(Between("withdraws", "createdAt", variables)),
            "GetLogFileNames" => new JArray(data["logFiles"].Skip((int)variables["skip"]).Take((int)variables["take"]).Select(a => new JObject { ["fileName"] = a["fileName"] })),
            "GetLogContent" => data["logFiles"].FirstOrDefault(a => ((string)a["fileName"]).Split('\\').Last() == (string)variables["fileName"])?["lines"] ?? JValue.CreateNull(),
            _ => null
        };
        log.WriteLine($"GraphQL {operation} {variables.ToString(Newtonsoft.Json.Formatting.None)}");
        if (answer is null)
            return new JObject { ["data"] = null, ["errors"] = new JArray(new JObject { ["message"] = $"unknown operation {operation}" }) }.ToString();
        return new JObject { ["data"] = new JObject { [field] = answer } }.ToString();
    }

    private JToken SendSms(JToken input)
    {
        var values = string.Join(", ", input["variables"].Select(a => $"{a["index"]}={a["value"]}"));
        log.WriteLine($"SMS to {input["destination"]}, pattern {input["patternType"]} of {input["companyName"]}: {values}");
        return Success(new JObject { ["message"] = $"پیامک به {input["destination"]} فرستاده شد" });
    }

    private JToken HasCompanyFeature(JObject variables)
    {
        log.WriteLine($"Licence check of {variables["companyName"]} for {variables["feature"]}: refused");
        var answer = Success(false);
        answer["message"] = "این امکان در مجوز شرکت نیست";
        return answer;
    }

    private IEnumerable<JToken> Transactions(string kind) => data["transactions"].Where(a => (string)a["kind"] == kind);

    private IEnumerable<JToken> Between(string list, string dateField, JObject variables) =>
        data[list].Where(a => Day(variables["from"]) <= Day(a[dateField]) && Day(a[dateField]) <= Day(variables["until"]));

    private static JObject Success(JToken payload) => new() { ["status"] = "SUCCESS", ["message"] = null, ["payload"] = payload };

    private static JObject One(IEnumerable<JToken> found) => found.FirstOrDefault() is { } record
        ? Success(Payload(record))
        : new JObject { ["status"] = "ERROR", ["message"] = "تراکنش یافت نشد", ["payload"] = null };

    private static JObject Payload(JToken record) => new() { ["serial"] = record["serial"], ["data"] = record["data"] };

    private static JObject Items(IEnumerable<JToken> items) => new() { ["items"] = new JArray(items) };

    private static bool Same(JToken a, JToken b) => string.Equals((string)a, (string)b, StringComparison.OrdinalIgnoreCase);

    private static DateTime Day(JToken date) => date.Type == JTokenType.Date ? ((DateTime)date).Date : DateTime.Parse((string)date, CultureInfo.InvariantCulture).Date;

    // SOAP 1.1 SendByBaseNumber: prints the message and answers with a new message id.
    private (int, string, string) Soap(string body)
    {
        var send = XDocument.Parse(body).Descendants().FirstOrDefault(a => a.Name.LocalName == "SendByBaseNumber");
        if (send is null)
            return (400, "text/plain", "only SendByBaseNumber is served");
        string Value(string name) => send.Elements().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
        var text = send.Elements().FirstOrDefault(a => a.Name.LocalName == "text")?.Elements().Select(a => a.Value) ?? [];
        var id = Interlocked.Increment(ref lastMessageId);
        log.WriteLine($"SMS {id} to {Value("to")}, body {Value("bodyId")}: {string.Join(", ", text)}");
        XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", tempuri = "http://tempuri.org/";
        var answer = new XElement(soap + "Envelope", new XElement(soap + "Body",
            new XElement(tempuri + "SendByBaseNumberResponse", new XElement(tempuri + "SendByBaseNumberResult", id.ToString()))));
        return (200, "text/xml; charset=utf-8", answer.ToString(SaveOptions.DisableFormatting));
    }

    // The shop's login takes a multipart form with username and password and hands out a bearer token.
    private (int, string, string) Login(string body)
    {
        var form = Regex.Matches(body, "name=\"?([^\";\r\n]+)\"?[^\r\n]*\r\n(?:[^\r\n]+\r\n)*\r\n(.*?)\r\n--", RegexOptions.Singleline)
            .ToDictionary(a => a.Groups[1].Value, a => a.Groups[2].Value);
        if (string.IsNullOrEmpty(form.GetValueOrDefault("username")) || string.IsNullOrEmpty(form.GetValueOrDefault("password")))
            return (401, "application/json", new JObject { ["meta"] = new JObject { ["status_code"] = 401 } }.ToString());
        var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        lock (tokens) tokens.Add(token);
        log.WriteLine($"Shop login of {form["username"]}");
        return (200, "application/json", new JObject { ["meta"] = new JObject { ["status_code"] = 200 }, ["data"] = new JObject { ["access"] = token } }.ToString());
    }

    // The orders of the shop's domain submitted from from_date to to_date (days of their Unix time), at most page_size.
    private (int, string, string) Orders(HttpListenerRequest request)
    {
        var token = request.Headers["Authorization"]?.Replace("Bearer ", "");
        bool known;
        lock (tokens) known = token is not null && tokens.Contains(token);
        if (!known)
            return (401, "application/json", new JObject { ["meta"] = new JObject { ["status_code"] = 401 }, ["data"] = new JArray() }.ToString());
        var query = request.QueryString;
        DateTime Date(string name) => DateTime.ParseExact(query[name], "yyyy-MM-dd", CultureInfo.InvariantCulture);
        var orders = data["orders"]
            .Where(a => (string)a["domain"] == query["domain"])
            .Where(a => DateTimeOffset.FromUnixTimeSeconds((long)a["submittedAt"]).UtcDateTime.Date is var day && Date("from_date") <= day && day <= Date("to_date"))
            .Take(int.Parse(query["page_size"] ?? "10"))
            .ToList();
        log.WriteLine($"Shop orders of {query["domain"]} from {query["from_date"]} to {query["to_date"]}: {orders.Count}");
        return (200, "application/json", new JObject { ["meta"] = new JObject { ["status_code"] = 200 }, ["data"] = new JArray(orders) }.ToString());
    }

    private (int, string, string) Pishgaman(HttpListenerRequest request)
    {
        log.WriteLine($"Pishgaman invoices from {request.QueryString["from"]} until {request.QueryString["until"]} requested");
        return (200, "application/json", new JObject { ["from"] = request.QueryString["from"], ["until"] = request.QueryString["until"], ["accepted"] = true }.ToString());
    }
}
