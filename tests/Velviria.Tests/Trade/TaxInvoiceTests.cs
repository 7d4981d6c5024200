using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using Newtonsoft.Json;
using TaxCollectData.Library;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Transfer;
using Velviria.Libs.Data;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Xunit;

namespace Velviria.Tests.Trade;

/// <summary>
/// Tax invoices built from sell factors and sent through the tax authority's client (its stand-in
/// answers without any network call), and the TaxSender program run on a file made here.
/// </summary>
[Collection("ConstValues")]
public class TaxInvoiceTests
{
    private const string MemoryId = "A1B2C3";
    private const string EconomicCode = "14003456789";
    private static readonly string Key = RSA.Create(2048).ExportPkcs8PrivateKeyPem();

    [Fact]
    public async Task A_sell_factor_becomes_a_tax_invoice_that_the_authority_accepts()
    {
        using var db = new TradeDb();
        var (factor, tax) = await TaxableFactor(db);

        var invoice = tax.GetSellInvoice(new InvoiceInput(factor, PersonTypes.Person, EconomicCode, MemoryId, OldTxType.Add));
        var api = tax.GetTaxApi(MemoryId, Key);
        var sent = await tax.SendInvoices([invoice], api);

        // 2 × 150000 with 10 % VAT (Tax 9 % and Avarez 1 %).
        Assert.Equal((300000m, 30000m, 330000m, 1), (invoice.Header.Tprdis, invoice.Header.Tvam, invoice.Header.Tbill, invoice.Header.Ins));
        Assert.Equal("0012345678", invoice.Header.Bid);
        var packet = Assert.Single(sent);
        Assert.Null(packet.ErrorDetail);
        var status = Assert.Single(await tax.GetInvoiceStatus([packet.ReferenceNumber], api));
        Assert.Equal("SUCCESS", status.Status);
    }

    [Fact]
    public async Task An_edit_refers_to_the_latest_accepted_invoice_and_without_one_is_refused()
    {
        using var db = new TradeDb();
        var (factor, tax) = await TaxableFactor(db);
        var edit = new InvoiceInput(factor, PersonTypes.Person, EconomicCode, MemoryId, OldTxType.Edit);

        Assert.Equal("صورتحساب مرجع یافت نشد", Assert.Throws<Exception>(() => tax.GetSellInvoice(edit)).Message);

        var first = tax.GetSellInvoice(new InvoiceInput(factor, PersonTypes.Person, EconomicCode, MemoryId, OldTxType.Add));
        await db.Get<ISellService>().InsertTaxFactors([new TrTaxFactors
        {
            Row = 1, SellFactorId = factor.Id, UserId = db.User.Id, SendDate = DateTime.Now, IsSuccess = true,
            TaxId = first.Header.Taxid, TaxFactorStatus = TaxFactorStatuses.IsNotSend
        }]);
        factor = db.Get<ISellService>().ExplicitLoadTaxFactors([factor]).Single();

        var header = tax.GetSellInvoice(edit).Header;
        Assert.Equal((2, first.Header.Taxid), (header.Ins, header.Irtaxid));
    }

    [Fact]
    public async Task A_legal_buyer_without_an_economic_code_is_refused()
    {
        using var db = new TradeDb();
        var (factor, tax) = await TaxableFactor(db);

        Assert.Throws<InvalidOperationException>(() => tax.GetSellInvoice(new InvoiceInput(factor, PersonTypes.Legal, EconomicCode, MemoryId, OldTxType.Add)));
    }

    [Fact]
    public async Task The_tax_hub_finds_a_sent_formal_factor_by_its_reference_and_keeps_the_authoritys_status()
    {
        using var db = new TradeDb();
        var (factor, tax) = await TaxableFactor(db);
        await db.Sell(DateTime.Today, db.Main, (db.Product("ماست", 1), 1, 1000));
        var sell = db.Get<ISellService>();
        var api = tax.GetTaxApi(MemoryId, Key);
        var packet = (await tax.SendInvoices([tax.GetSellInvoice(new InvoiceInput(factor, PersonTypes.Person, EconomicCode, MemoryId, OldTxType.Add))], api)).Single();
        await sell.InsertTaxFactors([new TrTaxFactors { Row = 1, SellFactorId = factor.Id, UserId = db.User.Id, SendDate = DateTime.Now, ReferenceId = packet.ReferenceNumber, UId = packet.Uid, IsSuccess = true }]);

        Assert.Equal(1, sell.GetTaxSellFactorsCount(new TaxFactorFindRequest()));
        Assert.Empty(await sell.GetTaxSellFactors(new TaxFactorFindRequest { TaxReferenceId = "other" }));
        var row = (await sell.GetTaxSellFactors(new TaxFactorFindRequest { TaxReferenceId = packet.ReferenceNumber })).Single();
        var taxFactor = row.SellFactor.TaxFactors.Single();
        taxFactor.TaxStatus = (await tax.GetInvoiceStatus([taxFactor.ReferenceId], api)).Single().Status;
        await sell.UpdateTaxFactors([taxFactor]);

        Assert.Equal("SUCCESS", (await sell.GetSellTaxFactor(factor.Id)).TaxStatus);
    }

    [Fact]
    public void TaxSender_prints_one_response_per_invoice_of_its_file()
    {
        var file = Path.GetTempFileName();
        try
        {
            var generator = new TaxIdGenerator(new VerhoffProvider());
            var invoices = new[] { 1_000_000_101L, 1_000_000_102L }.Select(serial => Invoice(generator, serial)).ToList();
            File.WriteAllText(file, Uri.EscapeDataString(JsonConvert.SerializeObject(new { PrivateKey = Key, MemoryId }))
                                    + "$$$" + Uri.EscapeDataString(JsonConvert.SerializeObject(invoices)));

            var output = RunTaxSender(file);

            var responses = JsonConvert.DeserializeObject<List<PacketResponse>>(Uri.UnescapeDataString(output.Trim()));
            Assert.Equal(2, responses.Count);
            Assert.All(responses, a => Assert.Null(a.ErrorDetail));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void TaxSender_fails_on_a_file_that_does_not_exist()
    {
        var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

        var error = Assert.Throws<FileNotFoundException>(() => RunTaxSender(missing));

        Assert.Equal("the argument is " + missing, error.Message);
    }

    // A formal sell factor of 2 × 150000 to Ali, loaded as the tax screens load it, with the VAT
    // settings of the fiscal year.
    private static async Task<(TrSellFactors, ITaxService)> TaxableFactor(TradeDb db)
    {
        ConstValues.Settings =
        [
            new MainSettings { Key = "Tax", DecimalValue = 0.09m, SaleMaliId = db.SaleMali.Id },
            new MainSettings { Key = "Avarez", DecimalValue = 0.01m, SaleMaliId = db.SaleMali.Id }
        ];
        var milk = db.Product("شیر", 1);
        var factor = await db.Sell(DateTime.Today.AddDays(-1), db.Main, (milk, 2, 150000));
        factor.IsFormal = true;
        factor.Articles.Single().Tax = 27000;
        factor.Articles.Single().Avarez = 3000;
        db.Get<ISellService>().UpdateSellFactor(factor);
        return (db.Get<ISellService>().ExplicitLoadTaxFactors([factor]).Single(), db.Get<ITaxService>());
    }

    private static InvoiceDto Invoice(TaxIdGenerator generator, long serial)
    {
        var date = DateTime.UtcNow.Date.AddHours(-12);
        return new InvoiceDto
        {
            Header = new InvoiceHeaderDto
            {
                Taxid = generator.GenerateTaxId(MemoryId, serial, date), Indatim = new DateTimeOffset(date, TimeSpan.Zero).ToUnixTimeMilliseconds(),
                Inty = 2, Inno = serial.ToString("X10"), Inp = 1, Ins = 1, Tins = EconomicCode, Tob = 1, Bid = "0012345678",
                Tprdis = 100000, Tdis = 0, Tadis = 100000, Tvam = 10000, Todam = 0, Tbill = 110000, Setm = 1, Tax17 = 0
            },
            Body = [new InvoiceBodyDto { Sstid = "2330001234501", Sstt = "شیر", Mu = "164", Am = 1, Fee = 100000, Prdis = 100000, Dis = 0, Adis = 100000, Vra = 10, Vam = 10000, Tsstam = 110000 }],
            Payments = []
        };
    }

    // Runs the program's entry point and returns what it printed; its exception is rethrown as is.
    private static string RunTaxSender(string path)
    {
        var entry = Assembly.Load("TaxSender").EntryPoint;
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            entry.Invoke(null, [new[] { path }]);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
