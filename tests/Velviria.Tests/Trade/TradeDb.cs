using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Repository;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Tests.Trade;

/// <summary>
/// The shared TestDb with the shared services as Velviria.Libs.Data.Shared.DI registers them and the
/// trade repository and services as the trade module registers them; a user and fiscal year in
/// ConstValues, two warehouses, a customer with a national code, a unit and category with tax codes,
/// and helpers that record documents through the real services.
/// </summary>
public sealed class TradeDb : IDisposable
{
    private readonly TestDb db = new(s =>
    {
        TestDb.AddShared(s);
        s.AddScoped<ITradeRepository, TradeRepository>();
        s.AddScoped<IAvgPriceService, AvgPriceService>();
        s.AddScoped<IProductService, ProductService>();
        s.AddScoped<IBuyService, BuyService>();
        s.AddScoped<ISellService, SellService>();
        s.AddScoped<IMojudiService, MojudiService>();
        s.AddScoped<IWarehouseService, WarehouseService>();
        s.AddScoped<ITradeReportService, TradeReportService>();
        s.AddScoped<ITaxService, TaxService>();
        s.AddScoped<IPosService, PosService>();
    });

    public DatabaseContext Context => db.Context;
    public T Get<T>() => db.Get<T>();
    public DatabaseContext NewContext() => db.NewContext();
    public MainUsers User { get; }
    public MainSaleMali SaleMali { get; }
    public FloatGroups Group { get; }
    public FloatItems Ali { get; }
    public TrWarehouses Main { get; }
    public TrWarehouses Shop { get; }
    public TrCats Cat { get; }
    public TrUnits Unit { get; }

    public TradeDb()
    {
        User = new MainUsers { Name = "admin" };
        SaleMali = new MainSaleMali { UID = 1403, Desc = "1403", From = new DateTime(2024, 3, 20), Until = new DateTime(2025, 3, 20) };
        Group = new FloatGroups { Name = "مشتریان", FloatType = FloatTypes.Person };
        Ali = new FloatItems { Name = "علی", FloatType = FloatTypes.Person, Person = new FloatPersons { UId = 1, NationalCode = "0012345678" } };
        Main = new TrWarehouses { UId = 1, Name = "انبار مرکزی" };
        Shop = new TrWarehouses { UId = 2, Name = "فروشگاه" };
        Unit = new TrUnits { Name = "عدد", ConvertRatio = 1, TaxCode = "164" };
        Cat = new TrCats { UId = 1, Name = "لبنیات", IsRoot = true, Level = 1 };
        Context.AddRange(User, SaleMali, Group, Ali, Main, Shop, Unit, Cat);
        Context.Add(new FloatItemGroups { FloatItem = Ali, FloatGroup = Group });
        Context.SaveChanges();
        ConstValues.User = User;
        ConstValues.SaleMali = SaleMali;
    }

    public TrProducts Product(string name, int uId)
    {
        var product = new TrProducts { Name = name, UId = uId, CatId = Cat.Id, BaseUnitId = Unit.Id, TaxCode = "23300012345" + uId.ToString("00") };
        Context.Add(product);
        Context.SaveChanges();
        return product;
    }

    public void Opening(TrProducts product, TrWarehouses warehouse, decimal quantity, decimal price)
    {
        Context.Add(new TrFPMojudi { ProductId = product.Id, WarehouseId = warehouse.Id, SaleMaliId = SaleMali.Id, Quantity = quantity, Price = price });
        Context.SaveChanges();
    }

    public TrBuyFactors Buy(DateTime date, TrWarehouses warehouse, params (TrProducts product, decimal quantity, decimal price)[] rows) =>
        Get<IBuyService>().InsertBuyFactor(new TrBuyFactors
        {
            UId = Get<IBuyService>().GetLatestBuyFactorUId(), Date = date, CustomerId = Ali.Id, UserId = User.Id, SaleMaliId = SaleMali.Id,
            BuyFactorArticles = rows.Select((a, i) => new TrBuyFactorArticles
            {
                Row = i + 1, ProductId = a.product.Id, Quantity = a.quantity, Price = a.price, TotalPrice = a.quantity * a.price,
                FinalPrice = a.quantity * a.price, UnitId = Unit.Id, UserUnitId = Unit.Id, WarehouseId = warehouse.Id
            }).ToList()
        });

    public async Task<TrSellFactors> Sell(DateTime date, TrWarehouses warehouse, params (TrProducts product, decimal quantity, decimal price)[] rows) =>
        await Get<ISellService>().InsertSellFactor(new TrSellFactors
        {
            UId = Get<ISellService>().GetLatestSellFactorUId(), Date = date, Time = new TimeSpan(10, 0, 0), CustomerId = Ali.Id,
            FloatGroupId = Group.Id, UserId = User.Id, SaleMaliId = SaleMali.Id,
            Articles = rows.Select((a, i) => new TrSellFactorArticles
            {
                Row = i + 1, ProductId = a.product.Id, Quantity = a.quantity, Price = a.price, TotalPrice = a.quantity * a.price,
                FinalPrice = a.quantity * a.price, UnitId = Unit.Id, UserUnitId = Unit.Id, WarehouseId = warehouse.Id
            }).ToList()
        });

    public AccAccounts Account(string code, string desc)
    {
        var account = new AccAccounts { Code = code, Desc = desc };
        Context.Add(account);
        Context.SaveChanges();
        return account;
    }

    public void Dispose() => db.Dispose();
}
