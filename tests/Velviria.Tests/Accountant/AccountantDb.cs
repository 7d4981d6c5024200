using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Repository;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Velviria.Modules.Accountant.Data.Services;

namespace Velviria.Tests.Accountant;

/// <summary>
/// The shared TestDb with the shared services (Velviria.Libs.Data.Shared.DI) and the accounting
/// repository and services as IAccountantModule registers them; a user and a fiscal year in
/// ConstValues, a small chart of accounts, a person group on the customers account and seed helpers.
/// </summary>
public sealed class AccountantDb : IDisposable
{
    private readonly TestDb db = new(s =>
    {
        TestDb.AddShared(s);
        s.AddScoped<IAccountRepository, AccountRepository>();
        s.AddScoped<AccountRepository>();
        s.AddScoped<IAccountService, AccountService>();
        s.AddScoped<IDocService, DocService>();
        s.AddScoped<IFloatService, FloatService>();
    });
    public DatabaseContext Context => db.Context;
    public DatabaseContext NewContext() => db.NewContext();
    public IAccountRepository Repo => db.Get<IAccountRepository>();
    public IAccountService Accounts => db.Get<IAccountService>();
    public IDocService Docs => db.Get<IDocService>();
    public IFloatService Floats => db.Get<IFloatService>();
    public MainSaleMali SaleMali;
    /// <summary>Assets (BS): 11 current assets > 1101 cash, 1102 customers. Income (PL): 41 sales > 4101. Expenses (PL): 61 > 6101.</summary>
    public AccAccounts Assets, Current, Cash, Customers, Income, Sales, SalesGoods, Expenses, Costs, Rent;
    public FloatGroups Customer;
    public FloatItems Ali, Reza;

    public AccountantDb()
    {
        var user = new MainUsers { Name = "admin" };
        SaleMali = new MainSaleMali { UID = 1403, Desc = "1403", From = new DateTime(2024, 3, 20), Until = new DateTime(2025, 3, 20) };
        Assets = Account("1", "دارایی", AccountNatures.Group, AccountTypes.BS);
        Current = Account("11", "دارایی جاری", AccountNatures.Kol, AccountTypes.BS, Assets);
        Cash = Account("1101", "صندوق", AccountNatures.Moein, AccountTypes.BS, Current);
        Customers = Account("1102", "حساب های دریافتنی", AccountNatures.Moein, AccountTypes.BS, Current);
        Income = Account("4", "درآمد", AccountNatures.Group, AccountTypes.PL);
        Sales = Account("41", "فروش", AccountNatures.Kol, AccountTypes.PL, Income);
        SalesGoods = Account("4101", "فروش کالا", AccountNatures.Moein, AccountTypes.PL, Sales);
        Expenses = Account("6", "هزینه", AccountNatures.Group, AccountTypes.PL);
        Costs = Account("61", "هزینه های اداری", AccountNatures.Kol, AccountTypes.PL, Expenses);
        Rent = Account("6101", "اجاره", AccountNatures.Moein, AccountTypes.PL, Costs);
        Customer = new FloatGroups { Name = "مشتریان", FloatType = FloatTypes.Person, GroupAccounts = [new FloatGroupAccounts { Account = Customers }] };
        Ali = new FloatItems { Name = "علی", FloatType = FloatTypes.Person, Person = new FloatPersons { UId = 1, Mobile = "09120000001" } };
        Reza = new FloatItems { Name = "رضا", FloatType = FloatTypes.Person, Person = new FloatPersons { UId = 2 } };
        Context.AddRange(user, SaleMali, Customer, Ali, Reza,
            new FloatItemGroups { FloatGroup = Customer, FloatItem = Ali }, new FloatItemGroups { FloatGroup = Customer, FloatItem = Reza });
        Context.SaveChanges();
        Context.ChangeTracker.Clear();
        ConstValues.User = user;
        ConstValues.SaleMali = SaleMali;
    }

    private AccAccounts Account(string code, string desc, AccountNatures nature, AccountTypes type, AccAccounts parent = null)
    {
        var account = new AccAccounts { Code = code, Desc = desc, Nature = nature, Type = type, Parent = parent };
        Context.Add(account);
        return account;
    }

    public static AccDocArticles Line(AccAccounts account, ArticleNature type, decimal amount, FloatItems person = null, FloatGroups group = null) => new()
    {
        AccountId = account.Id, Type = type, Amount = amount, Desc = account.Desc,
        FloatDocArticles = person == null ? [] : [new FloatDocArticles { FloatItemId = person.Id, FloatGroupId = group.Id }]
    };

    /// <summary>A document saved through the repository, as the document screen saves one.</summary>
    public async Task<AccDocs> Doc(DateTime date, params AccDocArticles[] lines) => await Doc(date, DocCats.Mixed, lines);

    public async Task<AccDocs> Doc(DateTime date, DocCats cat, params AccDocArticles[] lines)
    {
        var doc = new AccDocs
        {
            UId = Repo.GetLatestDocUId(SaleMali.Id) + 1, Cat = cat, DocDate = date, Desc = "سند", SaleMaliId = SaleMali.Id,
            UserId = ConstValues.User.Id, Children = lines.Select((a, i) => { a.Row = i + 1; return a; }).ToList()
        };
        await Repo.InsertDocAsync(doc);
        return doc;
    }

    public void Dispose() => db.Dispose();
}
