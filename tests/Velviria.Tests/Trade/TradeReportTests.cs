using System.Text.Json;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Xunit;

namespace Velviria.Tests.Trade;

[Collection("ConstValues")]
public class TradeReportTests
{
    private static readonly DateTime Day1 = new(2024, 5, 1), Day2 = new(2024, 5, 2), Day3 = new(2024, 5, 3);

    [Fact]
    public async Task The_group_ledger_starts_from_the_balance_before_the_period_and_runs_row_by_row()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Opening(milk, db.Main, 10, 100);
        db.Buy(Day1, db.Main, (milk, 5, 120));
        await db.Sell(Day2, db.Main, (milk, 3, 200));
        db.Buy(Day3, db.Main, (milk, 4, 110));

        var groups = await db.Get<IMojudiService>().GetGroupProductMojudi(new MojudiFindRequest { FromDate = Day2 }, [db.Main, db.Shop], [db.Ali]);

        var group = Assert.Single(groups);
        Assert.Equal(milk.Id, group.ProductId);
        // Opening 10 and the buy of the 1st are before the period: the sale starts from 15.
        Assert.Equal(new[] { (15d, 12d), (12d, 16d) }, group.Items.OrderBy(a => a.Row).Select(a => (a.PrePeriodQuantity, a.Mojudi)));
        Assert.Equal(1, group.GroupMojudi);
    }

    [Fact]
    public async Task A_warehouse_ledger_counts_a_transfer_in_as_input_and_a_transfer_out_as_output()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Opening(milk, db.Main, 10, 100);
        var sellService = db.Get<ISellService>();
        await sellService.AddWarehouseTransfer(new TrWarehouseTransfers
        {
            UId = 1, SourceWarehouseId = db.Main.Id, DestinationWarehouseId = db.Shop.Id, Date = Day1, UserId = db.User.Id, SaleMaliId = db.SaleMali.Id,
            TransferArticles = [new TrWarehouseTransferArticles { Row = 1, ProductId = milk.Id, Quantity = 4, UnitId = db.Unit.Id, UserUnitId = db.Unit.Id }]
        }, new Dictionary<int, double> { [milk.Id] = 100 });
        await db.Sell(Day2, db.Shop, (milk, 1, 200));
        var mojudi = db.Get<IMojudiService>();

        var shop = await mojudi.GetSimpleProductMojudi(new MojudiFindRequest { ProductId = milk.Id, WarehouseId = db.Shop.Id, FromDate = Day1 }, [db.Main, db.Shop], [db.Ali]);
        var main = await mojudi.GetSimpleProductMojudi(new MojudiFindRequest { ProductId = milk.Id, WarehouseId = db.Main.Id, FromDate = Day1 }, [db.Main, db.Shop], [db.Ali]);

        Assert.Equal(new[] { (true, 4d, 4d), (false, 1d, 3d) }, shop.Select(a => (a.IsInput, a.Quantity, a.Mojudi)));
        Assert.Equal("فروشگاه", shop[0].MojudiItem.WarehouseName);
        Assert.Equal(6, main.Last().Mojudi);
    }

    [Fact]
    public async Task The_product_ledger_and_the_grouped_report_with_an_empty_from_date_run_from_the_first_record()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Buy(Day1, db.Main, (milk, 5, 120));
        await db.Sell(Day2, db.Main, (milk, 3, 200));

        // The stock quantity screen sends null for an empty From box.
        var rows = await db.Get<IMojudiService>().GetSimpleProductMojudi(new MojudiFindRequest { ProductId = milk.Id }, [db.Main, db.Shop], [db.Ali]);

        Assert.Equal(new[] { (true, 5d, 5d), (false, 3d, 2d) }, rows.Select(a => (a.IsInput, a.Quantity, a.Mojudi)));
        var groups = await db.Get<IMojudiService>().GetGroupProductMojudi(new MojudiFindRequest(), [db.Main, db.Shop], [db.Ali]);
        Assert.Equal(new[] { 5d, 2d }, Assert.Single(groups).Items.OrderBy(a => a.Row).Select(a => a.Mojudi));
    }

    [Fact]
    public async Task The_product_detail_with_an_empty_from_date_starts_from_the_opening_stock()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Opening(milk, db.Main, 10, 100);
        db.Buy(Day1, db.Main, (milk, 5, 120));
        await db.Sell(Day2, db.Main, (milk, 3, 200));

        var rows = await db.Get<IMojudiService>().GetProductMojudiDetail(new MojudiFindRequest { ProductId = milk.Id });

        Assert.Equal(new[] { (10m, 15m), (15m, 12m) }, rows.Select(a => (a.PreQuantity, a.RealMojudi)));
    }

    [Fact]
    public async Task The_customer_sales_report_counts_a_factor_discount_once()
    {
        using var db = new TradeDb();
        db.Context.Add(new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.ReceivableDetail, Account = db.Account("1301", "حساب های دریافتنی") });
        var factor = await db.Sell(Day1, db.Main, (db.Product("شیر", 1), 2, 150), (db.Product("پنیر", 2), 1, 400));
        factor.Discount = 50;
        db.Context.SaveChanges();

        var row = Assert.Single(await db.Get<ISellService>().GetCustomerSellReport(new SellFactorFindRequest { FromDate = Day1, UntilDate = Day2 }));

        Assert.Equal((700m, 50m), (row.TotalSell, row.Discount));
    }

    [Fact]
    public async Task The_sales_breaking_report_lists_each_sold_line_and_an_unknown_kind_gives_null()
    {
        using var db = new TradeDb();
        var (milk, cheese) = (db.Product("شیر", 1), db.Product("پنیر", 2));
        await db.Sell(Day1, db.Main, (milk, 2, 150), (cheese, 1, 400));
        await db.Sell(Day3, db.Main, (milk, 9, 150));
        var reports = db.Get<ITradeReportService>();
        var request = new BreakingReportRequest { FromDate = Day1, UntilDate = Day2 };

        var rows = (await reports.GetProductBreakingReport(request, (int)TransactionType.Sale)).ToList();

        Assert.Equal(new[] { ("شیر", 2m, 300m), ("پنیر", 1m, 400m) }, rows.Select(a => (a.Product, a.Quantity, a.TotalPrice)));
        Assert.All(rows, a => Assert.Equal("علی", a.Person));
        Assert.Null(await reports.GetProductBreakingReport(request, 99));
    }

    [Fact]
    public async Task A_card_payment_is_sent_to_the_terminal_and_its_answer_returned()
    {
        using var db = new TradeDb();
        var device = new TrPosDevices { UId = 1, Name = "پایانه", Terminal = "T100", DeviceId = "D1", DeviceSerial = "S1", IpAddress = "127.0.0.1", PortNumber = 1024 };

        var answer = await db.Get<IPosService>().SendToPosAsync(device, 150000);

        using var json = JsonDocument.Parse(answer);
        Assert.Equal("00", json.RootElement.GetProperty("ResponseCode").GetString());
        Assert.Equal("150000", json.RootElement.GetProperty("Amount").GetString());
        Assert.Equal("T100", json.RootElement.GetProperty("TerminalId").GetString());
    }
}
