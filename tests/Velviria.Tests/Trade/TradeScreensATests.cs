using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Xunit;
using ResponseStatus = Velviria.Models.Dtos.Common.Response.ResponseStatus;

namespace Velviria.Tests.Trade;

// The services behind the trade screens A–M (warehouses, categories, marketers, buy requests, stock counts, cashier chairs and daily reports),
// resolved as ITradeModule registers them.
[Collection("ConstValues")]
public class TradeScreensATests
{
    private static readonly DateTime Day1 = new(2024, 5, 1), Day2 = new(2024, 5, 2);

    [Fact]
    public async Task A_warehouse_needs_a_name_and_takes_the_next_number()
    {
        using var db = new TradeDb();
        var warehouses = db.Get<IWarehouseService>();

        var nameless = warehouses.InsertWarehouse(new TrWarehouses { UId = warehouses.GetLatestWarehouseUId().Payload });
        var added = warehouses.InsertWarehouse(new TrWarehouses { UId = warehouses.GetLatestWarehouseUId().Payload, Name = "انبار سوم" });

        Assert.Equal(ResponseStatus.Warning, nameless.Status);
        Assert.Equal(3, added.Payload.UId);
        Assert.Contains("انبار سوم", (await warehouses.GetWarehouses()).Payload.Select(a => a.Name));
    }

    [Fact]
    public void Categories_need_an_account_at_the_root_a_free_code_and_stop_at_the_third_level()
    {
        using var db = new TradeDb();
        var products = db.Get<IProductService>();
        var account = db.Account("1401", "موجودی کالا");
        TrCats Cat(int uId, TrCats parent) => new() { UId = uId, Name = "گروه " + uId, IsRoot = parent == null, ParentCatId = parent?.Id, ParentCat = parent };

        var noAccount = products.InsertCat(Cat(products.GetLatestCatUId(), null), products.GetCats().ToList());
        var rootCat = Cat(products.GetLatestCatUId(), null);
        rootCat.RelatedAccountId = account.Id;
        var root = products.InsertCat(rootCat, products.GetCats().ToList()).Payload;
        var child = products.InsertCat(Cat(products.GetLatestCatUId(), root), products.GetCats().ToList()).Payload;
        var grandChild = products.InsertCat(Cat(products.GetLatestCatUId(), child), products.GetCats().ToList()).Payload;
        var tooDeep = products.InsertCat(Cat(products.GetLatestCatUId(), grandChild), products.GetCats().ToList());
        var sameCode = products.InsertCat(Cat(root.UId, root), products.GetCats().ToList());

        Assert.Equal(ResponseStatus.Error, noAccount.Status);
        Assert.Equal(new byte[] { 1, 2, 3 }, new[] { root.Level, child.Level, grandChild.Level });
        Assert.Equal(ResponseStatus.Error, tooDeep.Status);
        Assert.Equal(ResponseStatus.Error, sameCode.Status);
        Assert.Equal(4, db.NewContext().TrCats.Count());
    }

    [Fact]
    public async Task Marketers_and_their_groups_are_numbered_in_turn_and_listed()
    {
        using var db = new TradeDb();
        var sell = db.Get<ISellService>();

        var group = await sell.InsertMarketerGroup(new TrMarketerGroups { UId = await sell.GetLatestMarketerGroupUId(), Name = "شمال" });
        var first = await sell.InsertMarketer(new TrMarketers { UId = await sell.GetLatestMarketerUId(), Name = "رضا", MarketerGroupItems = [new TrMarketerGroupItems { MarketerGroupId = group.Id }] });
        var second = await sell.InsertMarketer(new TrMarketers { UId = await sell.GetLatestMarketerUId(), Name = "مریم" });

        Assert.Equal((1, 1, 2), (group.UId, first.UId, second.UId));
        Assert.Equal(new[] { "رضا", "مریم" }, (await sell.GetAllMarketers()).Select(a => a.Marketer.Name));
        Assert.Equal("شمال", Assert.Single((await sell.GetMarketers()).First().MarketerGroupItems).MarketerGroup.Name);
    }

    [Fact]
    public void A_buy_request_is_bought_against_and_removing_that_buy_unlinks_it_but_keeps_the_bought_quantity()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        var buy = db.Get<IBuyService>();
        var line = new TrBuyRequestArticles { Row = 1, ProductId = milk.Id, Quantity = 12, Remain = 12, UnitId = db.Unit.Id, UserUnitId = db.Unit.Id };
        buy.InsertBuyRequest(new TrBuyRequests
        {
            UId = buy.GetLatestBuyRequestUId(), Date = Day1, ExpireDate = Day1.AddDays(7), RequesterId = db.User.Id, WarehouseId = db.Main.Id,
            SaleMaliId = db.SaleMali.Id, BuyRequestArticles = [line]
        });

        var factor = db.Buy(Day2, db.Main, (milk, 5, 100));
        line.Remain -= 5;
        buy.SetRequestResults([new TrBuyRequestResults { RequestArticleId = line.Id, ConfirmerId = db.User.Id, BuyFactorUId = factor.UId, Quantity = 5, IsBuyFactorExist = true }], [line]);
        var fromRequest = buy.IsFromRequest(factor.UId);
        buy.UpdateRequestResults(factor.UId);

        var request = Assert.Single(db.Get<IBuyService>().GetBuyRequests().ToList());
        Assert.Equal((1, 12m, 7m), (request.BuyRequest.UId, request.TotalRequestQuantity, request.TotalRemainQuantity));
        Assert.Equal(2, buy.GetLatestBuyRequestUId());
        Assert.True(fromRequest);
        Assert.False(buy.IsFromRequest(factor.UId));
        Assert.Equal(5, Assert.Single(buy.GetBuyRequestResults(request.BuyRequest.Id)).Result.Quantity);
    }

    [Fact]
    public async Task A_recount_of_the_same_warehouse_and_day_replaces_the_earlier_count()
    {
        using var db = new TradeDb();
        var (milk, cheese) = (db.Product("شیر", 1), db.Product("پنیر", 2));
        var warehouses = db.Get<IWarehouseService>();
        TrAnbargardani Count(TrProducts p, DateTime day, decimal quantity) =>
            new() { WarehouseId = db.Main.Id, ProductId = p.Id, UserId = db.User.Id, SaleMaliId = db.SaleMali.Id, Date = day, AGQuantity = quantity };

        await warehouses.InsertAnbargardani([Count(milk, Day1, 5), Count(cheese, Day1, 2)]);
        await warehouses.InsertAnbargardani([Count(milk, Day1, 7)]);
        await warehouses.InsertAnbargardani([Count(milk, Day2, 9)]);

        Assert.Equal(7, Assert.Single(await warehouses.GetAnbargardani(db.Main.Id, Day1)).AGQuantity);
        Assert.Equal(new[] { 1, 1 }, (await warehouses.GetAnbargardanis()).Select(a => a.Items.Count));
    }

    [Fact]
    public async Task Moving_a_chair_to_another_carries_its_lines_and_freeing_it_clears_the_reservation()
    {
        using var db = new TradeDb();
        var milk = db.Product("شیر", 1);
        var table1 = new TrCashierChairs { WarehouseId = db.Shop.Id, Num = 1, IsBusy = true, ReserverName = "علی", Articles = [new TrCashierChairArticles { ProductId = milk.Id, Quantity = 2, Price = 50 }] };
        var table2 = new TrCashierChairs { WarehouseId = db.Shop.Id, Num = 2 };
        db.Context.AddRange(table1, table2);
        db.Context.SaveChanges();
        var warehouses = db.Get<IWarehouseService>();

        await warehouses.UpdateChairArticleChairs(table1.Id, table2.Id);
        await warehouses.FreeChair(table1);

        var chairs = (await db.Get<IWarehouseService>().GetWarehouseChairs(db.Shop.Id)).ToList();
        using var read = db.NewContext();
        Assert.Equal(new[] { 1, 2 }, chairs.Select(a => a.Num));
        Assert.Equal((false, null), (read.TrCashierChairs.Find(table1.Id).IsBusy, read.TrCashierChairs.Find(table1.Id).ReserverName));
        Assert.Equal(2, Assert.Single(read.TrCashierChairArticles.ToList()).Quantity);
        Assert.Equal(table2.Id, read.TrCashierChairArticles.Single().ChairId);
    }

    [Fact]
    public async Task The_shops_orders_of_the_day_come_after_its_login_and_those_imported_before_are_left_out()
    {
        using var db = new TradeDb();
        var sell = db.Get<ISellService>();
        var day = new DateTime(2024, 6, 1);
        sell.InsertSellFactors([new TrSellFactors { UId = sell.GetLatestSellFactorUId(), Date = day, CustomerId = db.Ali.Id, FloatGroupId = db.Group.Id,
            UserId = db.User.Id, SaleMaliId = db.SaleMali.Id, Status = SellFactorStatuses.Temporary, ExternalFactor = new() { ExternalId = 1001 } }]);

        // As ExternalFactorsDViewModel asks the shop at the ExternalShopAddress setting for warehouse 18's orders of the day.
        var client = new RestClient(OutsideServersRun.Url);
        var login = new RestRequest("/api/v2/jwt/", Method.Post) { AlwaysMultipartFormData = true };
        login.AddParameter("username", "shop-user");
        login.AddParameter("password", "PASSWORD_PLACEHOLDER");
        var token = JObject.Parse((await client.ExecuteAsync(login)).Content)["data"]["access"].ToString();
        var request = new RestRequest("/api/v2/shopping-orders/by-business-site-domain/integrations/?domain=shop-branch-a&slug=SLUG_PLACEHOLDER_A&from_date=2024-06-01&to_date=2024-06-01&page_size=200", Method.Get);
        request.AddHeader("Authorization", "Bearer " + token);
        var orders = JsonConvert.DeserializeObject<VitrinDto>((await client.ExecuteAsync(request)).Content);
        var externals = await sell.GetExternalFactors(day);

        Assert.Equal(["1001", "1002"], orders.Data.Select(a => a.OrderId));
        Assert.Equal(["1002"], orders.Data.Where(a => !externals.Contains(int.Parse(a.OrderId))).Select(a => a.OrderId));
    }

    [Fact]
    public async Task The_cashier_daily_report_lists_only_the_chosen_warehouses()
    {
        using var db = new TradeDb();
        db.Context.AddRange(new TrCashierDailyReports { WarehouseId = db.Main.Id, UserId = db.User.Id, Date = Day1 },
            new TrCashierDailyReports { WarehouseId = db.Shop.Id, UserId = db.User.Id, Date = Day1 });
        db.Context.SaveChanges();

        var reports = await db.Get<ISellService>().GetCashDailyReports(new SellFactorFindRequest { FromDate = Day1, UntilDate = Day2, WarehouseIds = [db.Shop.Id] });

        Assert.Equal([db.Shop.Id], reports.Select(a => a.WarehouseId));
    }
}
