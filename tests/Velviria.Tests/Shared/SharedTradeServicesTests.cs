using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Xunit;

namespace Velviria.Tests.Shared;

[Collection("ConstValues")]
public class SharedTradeServicesTests
{
    [Fact]
    public async Task Stock_is_the_opening_balance_plus_buys_minus_sells_for_products_that_moved()
    {
        using var db = new SharedDb();
        var (milk, _) = Moves(db);
        db.Product("پنیر");

        var stock = await db.Get<ISharedTradeServices>().GetProductMojudis(new AvgPriceRequest());

        Assert.Equal(new Dictionary<int, decimal> { [milk.Id] = 15 }, stock);
    }

    [Fact]
    public async Task The_average_price_weighs_the_opening_balance_and_the_buys_before_a_sale()
    {
        using var db = new SharedDb();
        var (milk, sellDate) = Moves(db);

        var avg = await db.Get<ISharedTradeServices>().GetAvgPrices(new AvgPriceRequest { ProductIds = [milk.Id], EndDate = sellDate });

        // 10 at 100 and 10 at 130 make 20 at 115; selling 5 leaves the average where it was.
        Assert.Equal(115, avg[milk.Id], 6);
    }

    [Fact]
    public async Task Saving_a_formula_removes_dropped_components_updates_kept_ones_and_adds_new_ones()
    {
        using var db = new SharedDb();
        var (cake, flour, sugar, egg) = (db.Product("کیک"), db.Product("آرد"), db.Product("شکر"), db.Product("تخم مرغ"));
        db.Save(new TrProductComponents { Name = "A", Product = cake, Component = flour, Warehouse = db.Warehouse, Quantity = 1 });
        db.Save(new TrProductComponents { Name = "A", Product = cake, Component = sugar, Warehouse = db.Warehouse, Quantity = 2 });

        await db.Get<ISharedTradeServices>().UpdateProductComponents(
        [
            new TrProductComponents { Name = "A", ComponentId = flour.Id, WarehouseId = db.Warehouse.Id, Quantity = 5 },
            new TrProductComponents { Name = "A", ComponentId = egg.Id, WarehouseId = db.Warehouse.Id, Quantity = 3 }
        ], cake.Id);

        var stored = db.NewContext().TrProductComponents.Where(a => a.ProductId == cake.Id).OrderBy(a => a.ComponentId).Select(a => new { a.ComponentId, a.Quantity }).ToList();
        Assert.Equal([new { ComponentId = flour.Id, Quantity = 5m }, new { ComponentId = egg.Id, Quantity = 3m }], stored);
    }

    /// <summary>Opening balance 10 at 100, a buy of 10 at 130, a sell of 5 the day after.</summary>
    private static (TrProducts milk, DateTime sellDate) Moves(SharedDb db)
    {
        var milk = db.Product("شیر");
        db.Save(new TrFPMojudi { Product = milk, Warehouse = db.Warehouse, SaleMali = db.SaleMali, Quantity = 10, Price = 100 });
        db.Buy(new DateTime(2024, 5, 1), (milk, 10, 130));
        db.Sell(new DateTime(2024, 5, 2), (milk, 5, 200));
        return (milk, new DateTime(2024, 5, 2));
    }
}
