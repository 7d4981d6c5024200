using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Tests.Shared;

/// <summary>
/// The shared TestDb with the shared repositories and services registered by the real
/// Velviria.Libs.Data.Shared.DI.RegsiterData, a user and a fiscal year in ConstValues, and seed
/// helpers. The Dapper connection is left empty: its T-SQL paths are not run here.
/// </summary>
public sealed class SharedDb : IDisposable
{
    private readonly TestDb db = new(s =>
    {
        TestDb.AddShared(s);
    });
    private TrCats cat;
    private TrUnits unit;
    public DatabaseContext Context => db.Context;
    public T Get<T>() => db.Get<T>();
    public DatabaseContext NewContext() => db.NewContext();
    public MainUsers User { get; }
    public MainSaleMali SaleMali { get; }
    public FloatGroups Group { get; }
    public FloatItems Ali { get; }
    public TrWarehouses Warehouse { get; }

    public SharedDb()
    {
        User = new MainUsers { Name = "admin" };
        SaleMali = new MainSaleMali { UID = 1, Desc = "1403", From = new DateTime(2024, 3, 20), Until = new DateTime(2025, 3, 20) };
        Group = new FloatGroups { Name = "مشتریان", FloatType = FloatTypes.Person };
        Ali = new FloatItems { Name = "علی", FloatType = FloatTypes.Person };
        Warehouse = new TrWarehouses { Name = "انبار مرکزی" };
        Context.AddRange(User, SaleMali, Group, Ali, Warehouse);
        Context.SaveChanges();
        ConstValues.User = User;
        ConstValues.SaleMali = SaleMali;
    }

    public AccAccounts Account(string code, string desc)
    {
        var account = new AccAccounts { Code = code, Desc = desc };
        Context.Add(account);
        Context.SaveChanges();
        return account;
    }

    /// <summary>A product in one category (whose stock account is given, if any) and one unit.</summary>
    public TrProducts Product(string name, AccAccounts catAccount = null)
    {
        cat ??= new TrCats { Name = "کالا", RelatedAccount = catAccount };
        unit ??= new TrUnits { Name = "عدد", ConvertRatio = 1 };
        var product = new TrProducts { Name = name, Cat = cat, BaseUnit = unit };
        Context.Add(product);
        Context.SaveChanges();
        return product;
    }

    public TrBuyFactors Buy(DateTime date, params (TrProducts product, decimal quantity, decimal price)[] rows) => Save(new TrBuyFactors
    {
        Date = date, Customer = Ali, User = User, SaleMali = SaleMali,
        BuyFactorArticles = rows.Select((a, i) => new TrBuyFactorArticles { Row = i + 1, Product = a.product, Quantity = a.quantity, Price = a.price, TotalPrice = a.quantity * a.price, FinalPrice = a.quantity * a.price, Unit = unit, UserUnit = unit, Warehouse = Warehouse }).ToList()
    });

    public TrSellFactors Sell(DateTime date, params (TrProducts product, decimal quantity, decimal price)[] rows) => Save(new TrSellFactors
    {
        Date = date, Customer = Ali, User = User, SaleMali = SaleMali,
        Articles = rows.Select((a, i) => new TrSellFactorArticles { Row = i + 1, Product = a.product, Quantity = a.quantity, Price = a.price, TotalPrice = a.quantity * a.price, FinalPrice = a.quantity * a.price, Unit = unit, UserUnit = unit, Warehouse = Warehouse }).ToList()
    });

    public T Save<T>(T entity) where T : class
    {
        Context.Add(entity);
        Context.SaveChanges();
        return entity;
    }

    public void Dispose() => db.Dispose();
}
