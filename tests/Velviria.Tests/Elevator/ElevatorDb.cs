using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Elevator;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Elevator.Data.Repository;
using Velviria.Projects.Elevator.Data.Service;

namespace Velviria.Tests.Elevator;

/// <summary>
/// The shared TestDb with the shared services as Velviria.Libs.Data.Shared.DI registers them and
/// the elevator repository and service over them, a user and fiscal year in ConstValues, the
/// customers' float group (id 1, the one service vouchers tag) and seed helpers. The Dapper
/// connection is left empty: the repository's T-SQL paths are not run here.
/// </summary>
public sealed class ElevatorDb : IDisposable
{
    private readonly TestDb db = new(s =>
    {
        TestDb.AddShared(s);
        s.AddScoped<IElevatorRepo, ElevatorRepo>();
        s.AddScoped<IElevatorService, ElevatorService>();
    });
    public DatabaseContext Context => db.Context;
    public IElevatorService Service => db.Get<IElevatorService>();
    public T Get<T>() => db.Get<T>();
    public MainUsers User;
    public MainSaleMali SaleMali;
    public FloatGroups Customers;

    public ElevatorDb()
    {
        User = new MainUsers { Name = "admin" };
        SaleMali = new MainSaleMali { UID = 1403, Desc = "1403", From = new DateTime(2024, 3, 20), Until = new DateTime(2025, 3, 20) };
        Customers = new FloatGroups { Name = "مشتریان", FloatType = FloatTypes.Person };
        Context.AddRange(User, SaleMali, Customers);
        Context.SaveChanges();
        ConstValues.User = User;
        ConstValues.SaleMali = SaleMali;
    }

    public DatabaseContext NewContext() => db.NewContext();

    public FloatPersons Person(string name, string mobile = null)
    {
        var person = new FloatPersons { FloatItem = new FloatItems { Name = name, FloatType = FloatTypes.Person }, Mobile = mobile };
        Context.Add(person);
        Context.SaveChanges();
        return person;
    }

    public async Task<ElServiceman> Serviceman(string name) => await Service.InsertServiceman(new ElServiceman { Person = Person(name) });

    public AccAccounts Account(string code, string desc)
    {
        var account = new AccAccounts { Code = code, Desc = desc };
        Context.Add(account);
        Context.SaveChanges();
        return account;
    }

    /// <summary>The income account of the service item and the customers' selected float account a service voucher books to.</summary>
    public (AccAccounts income, AccAccounts customers) VoucherAccounts()
    {
        var income = Account("6101", "درآمد سرویس");
        var customers = Account("1301", "حساب های دریافتنی");
        Context.Add(new TrServices { Name = "سرویس دوره ای", UId = 1, Account = income, Unit = new TrUnits { Name = "عدد" } });
        Context.Add(new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.FloatAccount, Account = customers });
        Context.SaveChanges();
        return (income, customers);
    }

    /// <summary>A stored visit (with a bare voucher) of one serviceman to the given customers.</summary>
    public async Task<ElService> Visit(ElServiceman serviceman, DateTime date, ElServiceStatuses status, params (FloatPersons customer, bool isDone)[] customers)
    {
        var service = new ElService
        {
            UId = await Service.GetNextServiceUId(), Date = date, ServicemanId = serviceman.Id, Status = status,
            Doc = new AccDocs { UId = 1, DocDate = date, SaleMaliId = SaleMali.Id, UserId = User.Id },
            Articles = customers.Select(a => new ElServiceArticles { CustomerId = a.customer.Id, IsDone = a.isDone, Price = 100 }).ToList()
        };
        Context.Add(service);
        await Context.SaveChangesAsync();
        return service;
    }

    public void Dispose() => db.Dispose();
}
