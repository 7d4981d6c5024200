using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Production.Data.Repository;
using Velviria.Modules.Production.Data.Repository.Contracts;
using Velviria.Modules.Production.Data.Service;
using Velviria.Modules.Production.Data.Service.Contracts;

namespace Velviria.Tests.Production;

/// <summary>
/// The production service over the test database with the shared data services; a cake made from
/// flour and sugar, whose category posts to its own account and whose components' category posts
/// through its parent's account. The Dapper connection is left empty: no T-SQL path runs here.
/// </summary>
public sealed class ProductionDb : IDisposable
{
    public TestDb Db { get; } = new(s =>
    {
        TestDb.AddShared(s);
        s.AddScoped<IProductionRepository, ProductionRepository>();
        s.AddScoped<IProductionService, ProductionService>();
    });
    public IProductionService Service => Db.Get<IProductionService>();
    public AccAccounts Products = new() { Code = "1401", Desc = "کالای ساخته شده" };
    public AccAccounts Materials = new() { Code = "1402", Desc = "مواد اولیه" };
    public AccAccounts Labour = new() { Code = "8101", Desc = "دستمزد تولید" };
    public TrCats Raw;
    public TrWarehouses Store = new() { Name = "انبار اصلی" };
    public TrProducts Cake, Flour, Sugar;

    public ProductionDb()
    {
        var user = new MainUsers { Name = "admin" };
        var saleMali = new MainSaleMali { UID = 1403, Desc = "1403", From = new DateTime(2024, 3, 20), Until = new DateTime(2025, 3, 20) };
        var unit = new TrUnits { Name = "عدد", IsRoot = true };
        var finished = new TrCats { Name = "محصولات", RelatedAccount = Products };
        Raw = new TrCats { Name = "آرد و شکر", ParentCat = new TrCats { Name = "مواد", RelatedAccount = Materials } };
        Cake = new TrProducts { Name = "کیک", UId = 1, Cat = finished, BaseUnit = unit, ProductType = ProductTypes.Manufacturable };
        Flour = new TrProducts { Name = "آرد", UId = 2, Cat = Raw, BaseUnit = unit, ProductType = ProductTypes.Raw };
        Sugar = new TrProducts { Name = "شکر", UId = 3, Cat = Raw, BaseUnit = unit, ProductType = ProductTypes.Raw };
        Db.Context.AddRange(user, saleMali, Labour, Store, Cake, Flour, Sugar);
        Db.Context.SaveChanges();
        ConstValues.User = user;
        ConstValues.SaleMali = saleMali;
    }

    /// <summary>A run of cakes as the production dialog builds it: per-unit prices and totals.</summary>
    public PrProduction Run(decimal quantity, int uId = 1) => new()
    {
        UId = uId, Date = new DateTime(2024, 6, 1), Desc = "بابت تولید", ProductionReason = ProductionReasons.ProductionLine,
        Product = Cake, ProductId = Cake.Id, Quantity = quantity, Warehouse = Store, WarehouseId = Store.Id,
        UserId = ConstValues.User.Id, SaleMaliId = ConstValues.SaleMali.Id, Price = 17, TotalPrice = 17 * quantity,
        ProductionArticles =
        [
            new() { Row = 1, Component = Flour, ComponentId = Flour.Id, Quantity = 2 * quantity, Warehouse = Store, WarehouseId = Store.Id, Price = 10, TotalPrice = 10 * quantity },
            new() { Row = 2, Component = Sugar, ComponentId = Sugar.Id, Quantity = quantity, Warehouse = Store, WarehouseId = Store.Id, Price = 5, TotalPrice = 5 * quantity },
        ],
        ProductionCosts = [new() { Account = Labour, AccountId = Labour.Id, UnitPrice = 2, TotalPrice = 2 * quantity }],
    };

    /// <summary>The service of a new scope, whose context sees only what was stored.</summary>
    public IProductionService Fresh() => Db.Services.CreateScope().ServiceProvider.GetRequiredService<IProductionService>();

    public void Dispose() => Db.Dispose();
}
