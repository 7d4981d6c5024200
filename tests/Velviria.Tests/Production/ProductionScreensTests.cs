using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Production;

/// <summary>The calls the production screens make, in their order, over the services as the module
/// and the launcher register them.</summary>
public class ProductionScreensTests
{
    [Fact]
    public async Task A_formula_saved_for_a_raw_product_makes_it_manufacturable_and_offers_it_for_production()
    {
        using var p = new ProductionDb();
        var dough = new TrProducts { Name = "خمیر", UId = 4, Cat = p.Raw, BaseUnit = p.Cake.BaseUnit, ProductType = ProductTypes.Raw };
        p.Db.Context.Add(dough);
        p.Db.Context.SaveChanges();
        var trade = p.Db.Get<ISharedTradeServices>();

        // As the formula dialog's Submit: product first, then the components, then the costs.
        dough.ProductType = ProductTypes.Manufacturable;
        dough = await trade.UpdateSimpleProduct(dough);
        await trade.UpdateProductComponents([new TrProductComponents { Name = "ساده", ComponentId = p.Flour.Id, Component = p.Flour, Quantity = 2, WarehouseId = p.Store.Id, Warehouse = p.Store }], dough.Id);
        await p.Service.InsertFormulaCosts([new PrFormulaCosts { FormulaName = "ساده", ProductId = dough.Id, Product = dough, AccountId = p.Labour.Id, Account = p.Labour, UnitPrice = 3 }]);

        var fresh = p.Db.Services.CreateScope().ServiceProvider.GetRequiredService<ISharedTradeServices>();
        var offered = (await fresh.GetProductionProducts()).Single(a => a.Product.Id == dough.Id);
        Assert.Equal(ProductTypes.Manufacturable, offered.Product.ProductType);
        Assert.Equal(("ساده", "آرد", 2m), offered.Product.ProductComponents.Select(a => (a.Name, a.Component.Name, a.Quantity)).Single());
        Assert.Contains(await p.Fresh().GetMultiDimProducts(), a => a.Product.Id == dough.Id);
        Assert.Equal(3, Assert.Single(await p.Fresh().GetCosts(dough.Id)).UnitPrice);
    }

    [Fact]
    public async Task The_list_pages_runs_newest_first_and_the_filter_narrows_by_date_reason_warehouse_and_user()
    {
        using var p = new ProductionDb();
        var runs = new List<PrProduction> { p.Run(1, 1), p.Run(2, 2), p.Run(3, 3) };
        runs[1].Date = new DateTime(2024, 7, 1);
        runs[2].Date = new DateTime(2024, 8, 1);
        runs[2].ProductionReason = ProductionReasons.Retail;
        await p.Service.InsertProductions(runs, withUId: false);
        var service = p.Fresh();

        var all = new SellFactorFindRequest { Skip = 2, Take = 2 };
        Assert.Equal(3, service.GetAllProductionsCount(all));
        Assert.Equal([1], (await service.GetProductions(all)).Select(a => a.Production.UId));

        // As the filter dialog builds it: an inclusive date range and the chosen reason, warehouse and user.
        var filter = new SellFactorFindRequest
        {
            FromDate = new DateTime(2024, 6, 15), UntilDate = new DateTime(2024, 8, 1), ProductionReason = ProductionReasons.ProductionLine,
            WarehouseId = p.Store.Id, UserId = runs[0].UserId, Skip = 0, Take = 20
        };
        Assert.Equal(1, service.GetAllProductionsCount(filter));
        Assert.Equal([2], (await service.GetProductions(filter)).Select(a => a.Production.UId));
        filter.ProductionReason = ProductionReasons.Retail;
        Assert.Equal([3], (await service.GetProductions(filter)).Select(a => a.Production.UId));
        filter.WarehouseId = p.Store.Id + 1;
        Assert.Equal(0, service.GetAllProductionsCount(filter));
    }
}
