using Mapster;
using MapsterMapper;
using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Argon;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Argon.Data;
using Velviria.Projects.Argon.Data.Repository;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Repository.Helpers;
using Velviria.Projects.Argon.Data.Services;
using Velviria.Projects.Argon.Data.Services.Contracts;

namespace Velviria.Tests.Argon;

/// <summary>
/// The shared TestDb with the gold exchange's repositories and services registered as the Argon
/// module needs them (its Mapster rules on the global config and a Mapper over it), a user, a
/// fiscal year in ConstValues, two persons and seed helpers. The Dapper connection is left empty:
/// the T-SQL paths are not run here.
/// </summary>
public sealed class ArgonDb : IDisposable
{
    static ArgonDb() => TypeAdapterConfig.GlobalSettings.Apply(new ArgonMappings());

    private readonly TestDb db = new(s => s
        .AddSingleton(TestDb.NoDapper)
        .AddSingleton<IMapper>(new Mapper())
        .AddSingleton<ArgonClient>()
        .AddScoped<IArgonRepo, ArgonRepo>()
        .AddScoped<IBuyRepo, BuyRepo>()
        .AddScoped<ISellRepo, SellRepo>()
        .AddScoped<ICommissionRepo, CommissionRepo>()
        .AddScoped<IOffsetRepo, OffsetRepo>()
        .AddScoped<IPersonRepository, PersonRepository>()
        .AddScoped<IArgonService, ArgonService>()
        .AddScoped<ICommissionService, CommissionService>()
        .AddScoped<IOffsetService, OffsetService>()
        .AddScoped<IPersonService, PersonService>()
        .AddScoped<IBalanceService, BalanceService>());

    public DatabaseContext Context => db.Context;
    public T Get<T>() => db.Get<T>();
    public MainUsers User { get; }
    public MainSaleMali SaleMali { get; }
    public FloatItems Ali { get; }
    public FloatItems Sara { get; }
    public TrProducts Gold { get; }
    public AccAccounts Bank { get; }
    public AccAccounts Cash { get; }
    private readonly TrUnits gram;
    private readonly TrWarehouses warehouse;

    public ArgonDb()
    {
        User = new MainUsers { Name = "admin" };
        SaleMali = new MainSaleMali { UID = 1, Desc = "1403", From = new DateTime(2024, 3, 20), Until = new DateTime(2025, 3, 20) };
        Ali = Person("علی", "0012345678", "09120000001");
        Sara = Person("سارا", "0087654321", "09120000002");
        gram = new TrUnits { Name = "گرم", ConvertRatio = 1 };
        warehouse = new TrWarehouses { Name = "خزانه" };
        Gold = new TrProducts { Name = "طلا", Cat = new TrCats { Name = "طلا" }, BaseUnit = gram };
        Bank = new AccAccounts { Code = "1101", Desc = "بانک" };
        Cash = new AccAccounts { Code = "2101", Desc = "کاربران" };
        Context.AddRange(User, SaleMali, Gold, warehouse, Bank, Cash);
        Context.SaveChanges();
        ConstValues.User = User;
        ConstValues.SaleMali = SaleMali;
    }

    private FloatItems Person(string name, string nationalCode, string mobile)
    {
        var item = new FloatItems { Name = name, FloatType = FloatTypes.Person };
        Context.Add(new FloatPersons { FloatItem = item, NationalCode = nationalCode, Mobile = mobile });
        return item;
    }

    /// <summary>The company buys gold from the person (the person sells).</summary>
    public TrBuyFactors Buy(FloatItems person, DateTime at, decimal grams, decimal price, string serial = null, MainSaleMali saleMali = null) => Save(new TrBuyFactors
    {
        Date = at, Time = at.TimeOfDay, Customer = person, User = User, SaleMali = saleMali ?? SaleMali, Serial = serial ?? Guid.NewGuid().ToString(),
        BuyFactorArticles = [new TrBuyFactorArticles { Row = 1, Product = Gold, Quantity = grams, Price = price, TotalPrice = grams * price, FinalPrice = grams * price, Unit = gram, UserUnit = gram, Warehouse = warehouse }]
    });

    /// <summary>The company sells gold to the person (the person buys).</summary>
    public TrSellFactors Sell(FloatItems person, DateTime at, decimal grams, decimal price) => Save(new TrSellFactors
    {
        Date = at, Time = at.TimeOfDay, Customer = person, User = User, SaleMali = SaleMali, Serial = Guid.NewGuid().ToString(),
        Articles = [new TrSellFactorArticles { Row = 1, Product = Gold, Quantity = grams, Price = price, TotalPrice = grams * price, FinalPrice = grams * price, Unit = gram, UserUnit = gram, Warehouse = warehouse }]
    });

    public ArgonCommissions Commission(FloatItems person, DateTime at, decimal commission, decimal price, ArgonCommissionTypes type = ArgonCommissionTypes.Commission) => Save(new ArgonCommissions
    {
        Serial = Guid.NewGuid(), CreatedDateTime = at, Commission = commission, Amount = commission * 100, Percentage = 1, Price = price,
        Coin = ArgonCoins.NobitexArgon, CommissionType = type, Person = person
    });

    public ArgOffsets Offset(FloatItems buyer, FloatItems seller, DateTime at, decimal grams, decimal price) =>
        Save(new ArgOffsets { Serial = Guid.NewGuid(), Date = at, Amount = grams, Price = price, Buyer = buyer, Seller = seller });

    public T Save<T>(T entity) where T : class
    {
        Context.Add(entity);
        Context.SaveChanges();
        return entity;
    }

    public void Dispose() => db.Dispose();
}
