using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Xunit;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace Velviria.Tests.Trade;

// The services behind the trade screens N–Z (units, sell havales and their list, transfer list, renumbering,
// service factors, the cash desk, the net sales and sales review reports), resolved as ITradeModule registers them.
[Collection("ConstValues")]
public class TradeScreensBTests
{
    private static readonly DateTime Day1 = new(2024, 5, 1), Day2 = new(2024, 5, 2), Day3 = new(2024, 5, 3);

    [Fact]
    public async Task A_unit_needs_a_name_and_stays_while_a_product_or_a_child_unit_uses_it()
    {
        using var db = new TradeDb();
        var products = db.Get<IProductService>();
        db.Product("شیر", 1);

        var nameless = products.InsertUnit(new TrUnits());
        var box = products.InsertUnit(new TrUnits { Name = "جعبه", ConvertRatio = 12 }).Payload;
        var pack = products.InsertUnit(new TrUnits { Name = "بسته", ConvertRatio = 6, ParentUnitId = box.Id }).Payload;

        Assert.Equal(ResponseStatus.Error, nameless.Status);
        Assert.False(await products.IsUnitAllowToRemove(db.Unit.Id));
        Assert.False(await products.IsUnitAllowToRemove(box.Id));
        Assert.True(await products.IsUnitAllowToRemove(pack.Id));
        await products.RemoveUnit(pack.Id);
        Assert.Equal(["جعبه", "عدد"], (await products.GetUnits()).Payload.Select(a => a.Name).Order());
    }

    [Fact]
    public async Task Sell_havales_are_listed_apart_from_factors_and_a_removed_one_leaves_the_list()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Opening(milk, db.Main, 10, 100);
        var sell = db.Get<ISellService>();
        await db.Sell(Day1, db.Main, (milk, 1, 150));
        var havale = await sell.InsertSellFactor(new TrSellFactors
        {
            UId = sell.GetLatestSellFactorUId(), Date = Day2, CustomerId = db.Ali.Id, FloatGroupId = db.Group.Id, UserId = db.User.Id,
            SaleMaliId = db.SaleMali.Id, Status = SellFactorStatuses.Opened,
            Articles = [new TrSellFactorArticles { Row = 1, ProductId = milk.Id, Quantity = 2, Price = 150, TotalPrice = 300, FinalPrice = 300, UnitId = db.Unit.Id, UserUnitId = db.Unit.Id, WarehouseId = db.Main.Id }]
        });
        var opened = new SellFactorFindRequest { Status = SellFactorStatuses.Opened };

        Assert.Equal([havale.Id], (await sell.GetAllSellFactors(opened)).Select(a => a.SellFactor.Id));
        sell.RemoveSellFactor(havale);
        Assert.Empty(await sell.GetAllSellFactors(opened));
        Assert.Single(await sell.GetAllSellFactors(new SellFactorFindRequest()));
    }

    [Fact]
    public async Task A_removed_transfer_leaves_the_transfer_list()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Opening(milk, db.Main, 10, 100);
        var sell = db.Get<ISellService>();
        async Task<TrWarehouseTransfers> Transfer(DateTime day) => await sell.AddWarehouseTransfer(new TrWarehouseTransfers
        {
            UId = sell.GetLatestWarehouseTransferUId(), SourceWarehouseId = db.Main.Id, DestinationWarehouseId = db.Shop.Id,
            Date = day, UserId = db.User.Id, SaleMaliId = db.SaleMali.Id,
            TransferArticles = [new TrWarehouseTransferArticles { Row = 1, ProductId = milk.Id, Quantity = 1, UnitId = db.Unit.Id, UserUnitId = db.Unit.Id }]
        }, new Dictionary<int, double> { [milk.Id] = 100 });
        var first = await Transfer(Day1);
        var second = await Transfer(Day2);

        sell.RemoveWarehouseTransfer(first);

        Assert.Equal([second.UId], (await sell.GetAllWarehouseTransfers(new SellFactorFindRequest())).Select(a => a.WarehouseTransfer.UId));
    }

    [Fact]
    public async Task Renumbering_gives_informal_factors_numbers_in_date_order_and_leaves_formal_ones()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Opening(milk, db.Main, 10, 100);
        var late = await db.Sell(Day3, db.Main, (milk, 1, 150));
        var early = await db.Sell(Day1, db.Main, (milk, 1, 150));
        var formal = await db.Sell(Day2, db.Main, (milk, 1, 150));
        formal.IsFormal = true;
        formal.UId = 40;
        await db.Get<ISellService>().UpdateSellFactors([formal]);

        await db.Get<ISellService>().ReOredrFactors(false, true);

        var uIds = db.NewContext().TrSellFactors.ToDictionary(a => a.Id, a => a.UId);
        Assert.Equal((1, 2, 40), (uIds[early.Id], uIds[late.Id], uIds[formal.Id]));
    }

    [Fact]
    public async Task A_service_factor_is_listed_and_counted_until_it_is_removed()
    {
        using var db = new TradeDb();
        var sell = db.Get<ISellService>();
        var repair = new TrServices { Name = "تعمیر", UId = 1, UnitId = db.Unit.Id, Account = new AccAccounts { Code = "6101", Desc = "درآمد خدمات" } };
        db.Context.Add(repair);
        db.Context.SaveChanges();

        var factor = await sell.InsertServiceFactor(new TrServiceFactors
        {
            UId = sell.GetLatestServiceFactorUId(), Date = Day1, CustomerId = db.Ali.Id, FloatGroupId = db.Group.Id, UserId = db.User.Id,
            SaleMaliId = db.SaleMali.Id, ServiceFactorArticles = [new TrServiceFactorArticles { Row = 1, ServiceId = repair.Id, Service = repair, Quantity = 2, Price = 500 }]
        });

        Assert.Equal(1, sell.GetAllServiceFactorsCount(new SellFactorFindRequest()));
        Assert.Equal(1000, (await sell.GetAllServiceFactors(new SellFactorFindRequest())).Single().ServiceFactor.ServiceFactorArticles.Sum(a => a.TotalPrice));
        sell.RemoveServiceSellFactor(factor);
        Assert.Equal(0, sell.GetAllServiceFactorsCount(new SellFactorFindRequest()));
    }

    [Fact]
    public async Task The_sales_review_keeps_the_period_and_only_the_chosen_goods()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        var cheese = db.Product("پنیر", 2);
        db.Opening(milk, db.Main, 10, 100);
        db.Opening(cheese, db.Main, 10, 100);
        await db.Sell(Day1, db.Main, (milk, 2, 150), (cheese, 1, 300));
        await db.Sell(Day3, db.Main, (milk, 5, 150));
        var report = db.Get<ITradeReportService>();

        var all = await report.GetReviewSellReport(new ReviewSellReq(Day1, Day2, [], [], [], []));
        var milkOnly = await report.GetReviewSellReport(new ReviewSellReq(Day1, Day3, [db.Group.Id], [db.Ali.Id], [], [milk.Id]));

        Assert.Equal(2, all.Count);
        Assert.Equal([2m, 5m], milkOnly.Select(a => a.Quantity).Order());
        Assert.All(milkOnly, a => Assert.Equal("علی", a.FloatItem.Name));
    }
    [Fact]
    public async Task The_cash_desk_offers_goods_of_cashier_groups_and_its_sale_lowers_stock()
    {
        using var db = new TradeDb();
        var cafe = new TrCats { UId = 2, Name = "کافه", IsRoot = true, Level = 1, IncludeInCashier = true };
        db.Context.Add(cafe);
        db.Context.SaveChanges();
        db.Product("شیر", 1);
        var coffee = db.Product("قهوه", 2);
        var tea = db.Product("چای", 3);
        coffee.CatId = tea.CatId = cafe.Id;
        tea.DeactiveInCashier = true;
        db.Context.SaveChanges();
        db.Opening(coffee, db.Shop, 10, 100);
        var sell = db.Get<ISellService>();

        var offered = await db.Get<IProductService>().GetCashierProducts();
        await sell.InsertSimpleSellFactor(new TrSellFactors
        {
            UId = sell.GetLatestSellFactorUId(), Date = Day1, CustomerId = db.Ali.Id, FloatGroupId = db.Group.Id, UserId = db.User.Id,
            SaleMaliId = db.SaleMali.Id, IsCash = true,
            Articles = [new TrSellFactorArticles { Row = 1, ProductId = coffee.Id, Quantity = 3, Price = 200, TotalPrice = 600, FinalPrice = 600, UnitId = db.Unit.Id, UserUnitId = db.Unit.Id, WarehouseId = db.Shop.Id }]
        });

        Assert.Equal([coffee.Id], offered.Select(a => a.Id));
        Assert.Equal(7, (await db.Get<IAvgPriceService>().GetProductMojudis(new AvgPriceRequest { ProductIds = [coffee.Id], WarehouseId = db.Shop.Id }))[coffee.Id]);
    }

    [Fact]
    public async Task The_net_sales_report_gives_a_row_per_customer_with_the_latest_factor()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        db.Opening(milk, db.Main, 10, 100);
        await db.Sell(Day1, db.Main, (milk, 2, 150));
        var latest = await db.Sell(Day2, db.Main, (milk, 1, 150));

        var row = Assert.Single(await db.Get<ISellService>().GetPoorSellReport(new SellFactorFindRequest { FromDate = Day1, UntilDate = Day3 }));

        Assert.Equal((1, "علی", 450m, latest.Id), (row.Row, row.Person, row.Sell, row.SellFactorId));
    }
}
