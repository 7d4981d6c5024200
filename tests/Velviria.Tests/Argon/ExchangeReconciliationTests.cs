using Velviria.Models.Dtos.Common.Response;
using Velviria.Projects.Argon.Data;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Xunit;

namespace Velviria.Tests.Argon;

/// <summary>
/// ArgonService against the outside servers' stand-in, which answers as the exchange from the
/// records of its example data; the client is pointed at it as a run points the ArgonServerUrl setting.
/// </summary>
[Collection("ConstValues")]
public class ExchangeReconciliationTests
{
    private static (ArgonDb db, IArgonService service) Connect()
    {
        var db = new ArgonDb();
        var client = db.Get<ArgonClient>();
        client.EndPoint = new Uri(OutsideServersRun.Url + "graphql/");
        client.HttpClient.Timeout = TimeSpan.FromSeconds(10);
        return (db, db.Get<IArgonService>());
    }

    [Fact]
    public async Task Offset_invoices_of_the_exchange_are_read_from_the_items_of_its_answer()
    {
        var (db, service) = Connect();
        using var _ = db;

        var response = await service.GetInvoices(new DateTime(2024, 6, 1), new DateTime(2024, 6, 2), InvoiceTypes.Offset);

        Assert.Equal(ResponseStatus.Success, response.Status);
        var invoice = Assert.Single(response.Payload);
        Assert.Equal((Guid.Parse("9b2f7c1e-0d4a-4b8e-a1c3-5e6f7a8b9c0d"), new DateTime(2024, 6, 1, 14, 40, 0), "سارا احمدی", 0.75m, 4120000m, AssetPairs.ArgonIrt),
            (invoice.Id, invoice.FillDateTime, invoice.SellerName, invoice.Amount, invoice.Price, invoice.PairName));
    }

    [Fact]
    public async Task A_sell_factors_invoice_the_exchange_holds_is_returned_and_a_transaction_it_lacks_gives_its_message()
    {
        var (db, service) = Connect();
        using var _ = db;
        var serial = Guid.Parse("3f2504e0-4f89-11d3-9a0c-0305e82c3301");

        var found = await service.GetInvoice(serial, new DateTime(2024, 6, 1, 10, 15, 30));
        var refused = await service.GetTransaction(serial, TxTypes.Arbitrage);

        Assert.Equal(ResponseStatus.Success, found.Status);
        Assert.Equal((serial.ToString(), "نام خریدار", "علی رضایی"), (found.Payload.Serial, found.Payload.Data[0].Key, found.Payload.Data[0].Value));
        Assert.Equal((ResponseStatus.Exception, "خطا در عملیات :تراکنش یافت نشد"), (refused.Status, refused.Message));
    }

    [Fact]
    public async Task Receives_payments_deposits_and_withdraws_of_the_exchange_are_those_of_the_asked_days()
    {
        var (db, service) = Connect();
        using var _ = db;
        var day = new DateTime(2024, 6, 1);

        var receives = await service.GetReceives(day);
        var payments = await service.GetPayments(day);
        var deposits = await service.GetDeposits(day, day);
        var withdraws = await service.GetWithdraws(day, day.AddDays(2));

        Assert.Equal(["R-2001"], receives.Payload.Select(a => a.Serial));
        Assert.Equal(["P-3001"], payments.Payload.Select(a => a.Serial));
        Assert.Equal(("D-77", "علی رضایی", 5000000m), (deposits.Payload.Single().Id, deposits.Payload.Single().MemberName, deposits.Payload.Single().Amount));
        Assert.Equal(["W-31"], withdraws.Payload.Select(a => a.Id));
    }

    [Fact]
    public async Task Log_files_are_listed_and_a_files_lines_are_asked_by_its_name_without_the_folder()
    {
        var (db, service) = Connect();
        using var _ = db;

        var files = await service.GetLogFileNames(1, 1);
        var lines = await service.GetLogContent(files.Payload.Single().LogFile.FileName);

        Assert.Equal("logs\\2024-06-02.txt", files.Payload.Single().LogFile.FileName);
        Assert.Equal(["11:00 invoice 7c9e6679 filled"], lines.Payload);
    }
}
