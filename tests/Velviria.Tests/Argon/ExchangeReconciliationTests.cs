using Velviria.Models.Dtos.Common.Response;
using Velviria.Projects.Argon.Data;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Xunit;

namespace Velviria.Tests.Argon;

/// <summary>
/// ArgonService against a small GraphQL server of the test's own on 127.0.0.1 standing for the
/// exchange; the client is pointed at it as a run points the ArgonServerUrl setting.
/// </summary>
[Collection("ConstValues")]
public class ExchangeReconciliationTests
{
    private static (ArgonDb db, IArgonService service) Connect(FakeExchange exchange)
    {
        var db = new ArgonDb();
        var client = db.Get<ArgonClient>();
        client.EndPoint = exchange.Url;
        client.HttpClient.Timeout = TimeSpan.FromSeconds(10);
        return (db, db.Get<IArgonService>());
    }

    [Fact]
    public async Task Offset_invoices_of_the_exchange_are_read_from_the_items_of_its_answer()
    {
        using var exchange = new FakeExchange((operation, variables) => """
            {"data":{"invoices":{"total":1,"items":[{"id":"3f2504e0-4f89-11d3-9a0c-0305e82c3301","fillDateTime":"2024-06-01T10:15:30",
             "buyerName":"علی","sellerName":"سارا","amount":1.25,"pairName":"ArgonIrt","price":4100000.5}]}}}
            """);
        var (db, service) = Connect(exchange);
        using var _ = db;

        var response = await service.GetInvoices(new DateTime(2024, 6, 1), new DateTime(2024, 6, 2), InvoiceTypes.Offset);

        Assert.Equal(ResponseStatus.Success, response.Status);
        var invoice = Assert.Single(response.Payload);
        Assert.Equal((Guid.Parse("3f2504e0-4f89-11d3-9a0c-0305e82c3301"), new DateTime(2024, 6, 1, 10, 15, 30), "سارا", 1.25m, 4100000.5m, AssetPairs.ArgonIrt),
            (invoice.Id, invoice.FillDateTime, invoice.SellerName, invoice.Amount, invoice.Price, invoice.PairName));
        var request = Assert.Single(exchange.Requests);
        Assert.Equal(("GetInvoices", "OFFSET"), ((string)request["operationName"], (string)request["variables"]["invoiceType"]));
    }

    [Fact]
    public async Task A_transaction_the_exchange_confirms_is_returned_and_one_it_refuses_gives_its_message()
    {
        var serial = Guid.NewGuid();
        using var exchange = new FakeExchange((operation, variables) => (string)variables["txType"] == "HEDGING"
            ? """{"data":{"transaction":{"status":"SUCCESS","payload":{"serial":"S1","data":[{"key":"مبلغ","value":"900"}]}}}}"""
            : """{"data":{"transaction":{"status":"ERROR","message":"یافت نشد","payload":null}}}""");
        var (db, service) = Connect(exchange);
        using var _ = db;

        var found = await service.GetTransaction(serial, TxTypes.Hedging);
        var refused = await service.GetTransaction(serial, TxTypes.Arbitrage);

        Assert.Equal(ResponseStatus.Success, found.Status);
        Assert.Equal(("S1", "مبلغ", "900"), (found.Payload.Serial, found.Payload.Data[0].Key, found.Payload.Data[0].Value));
        Assert.Equal((ResponseStatus.Exception, "خطا در عملیات :یافت نشد"), (refused.Status, refused.Message));
        Assert.Equal(serial.ToString(), (string)exchange.Requests[0]["variables"]["guid"]);
    }

    [Fact]
    public async Task Deposits_of_the_exchange_are_read_and_an_answer_without_items_or_data_is_a_failure()
    {
        using var exchange = new FakeExchange((operation, variables) => operation switch
        {
            "GetDeposits" => """{"data":{"deposits":{"items":[{"id":"77","createdAt":"2024-06-01T09:00:00","memberName":"علی","amount":500000}]}}}""",
            "GetWithdraws" => """{"data":{"withdraws":{"count":0}}}""",
            _ => """{"data":null,"errors":[{"message":"bad query"}]}"""
        });
        var (db, service) = Connect(exchange);
        using var _ = db;

        var deposits = await service.GetDeposits(new DateTime(2024, 6, 1), new DateTime(2024, 6, 1));
        var withdraws = await service.GetWithdraws(new DateTime(2024, 6, 1), new DateTime(2024, 6, 1));
        var payments = await service.GetPayments(new DateTime(2024, 6, 1));

        Assert.Equal(("77", "علی", 500000m), (deposits.Payload.Single().Id, deposits.Payload.Single().MemberName, deposits.Payload.Single().Amount));
        Assert.Equal(ResponseStatus.Exception, withdraws.Status);
        Assert.Equal((ResponseStatus.Exception, "خطا در عملیات"), (payments.Status, payments.Message));
    }

    [Fact]
    public async Task Log_files_are_listed_and_a_files_lines_are_asked_by_its_name_without_the_folder()
    {
        using var exchange = new FakeExchange((operation, variables) => operation == "GetLogFileNames"
            ? """{"data":{"logFiles":[{"fileName":"logs\\2024-06-01.txt"}]}}"""
            : """{"data":{"logContent":["start","done"]}}""");
        var (db, service) = Connect(exchange);
        using var _ = db;

        var files = await service.GetLogFileNames(10, 20);
        var lines = await service.GetLogContent(files.Payload.Single().LogFile.FileName);

        Assert.Equal(["start", "done"], lines.Payload);
        Assert.Equal(("10", "20"), ((string)exchange.Requests[0]["variables"]["take"], (string)exchange.Requests[0]["variables"]["skip"]));
        Assert.Equal("2024-06-01.txt", (string)exchange.Requests[1]["variables"]["fileName"]);
    }
}
