using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Xunit;

namespace Velviria.Tests.Shared;

[Collection("ConstValues")]
public class SharedProductionServiceTests
{
    [Fact]
    public async Task Real_runs_are_numbered_in_the_current_year_and_temporary_runs_keep_their_number()
    {
        using var db = new SharedDb();
        var cake = db.Product("کیک");
        var service = db.Get<ISharedProductionService>();
        PrProduction Run(decimal quantity) => new() { Date = new DateTime(2024, 5, 1), ProductId = cake.Id, Quantity = quantity, UserId = db.User.Id, WarehouseId = db.Warehouse.Id };

        var real = await service.InsertProductions([Run(1), Run(2)], true);
        var temp = (await service.InsertProductions([Run(3)], showMessage: false)).Single();

        Assert.Equal([(1, db.SaleMali.Id), (2, db.SaleMali.Id)], real.Select(a => (a.UId, a.SaleMaliId)));
        Assert.Equal(0, temp.UId);
        Assert.Equal(3, service.GetLatestProductionUId());
        await service.RemoveProductions([temp.Id]);
        Assert.Equal([1m, 2m], service.GetProductionMojudis(new MojudiFindRequest { ProductId = cake.Id }).OrderBy(a => a.UId).Select(a => a.Quantity));
    }

    [Fact]
    public async Task Production_stock_of_one_warehouse_leaves_out_the_others()
    {
        using var db = new SharedDb();
        var cake = db.Product("کیک");
        var shop = db.Save(new TrWarehouses { Name = "فروشگاه" });
        var service = db.Get<ISharedProductionService>();
        PrProduction Run(decimal quantity, TrWarehouses warehouse) => new() { Date = new DateTime(2024, 5, 1), ProductId = cake.Id, Quantity = quantity, UserId = db.User.Id, WarehouseId = warehouse.Id };

        await service.InsertProductions([Run(4, db.Warehouse), Run(6, shop)], true);

        Assert.Equal([6m], service.GetProductionMojudis(new MojudiFindRequest { ProductId = cake.Id, WarehouseId = shop.Id }).Select(a => a.Quantity));
    }
}
