using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Exchequer.Data.Repository;
using Velviria.Modules.Exchequer.Data.Repository.Contracts;
using Velviria.Modules.Exchequer.Data.Service;
using Velviria.Modules.Exchequer.Data.Service.Contracts;

namespace Velviria.Tests.Exchequer;

/// <summary>
/// The shared TestDb with the shared services as Velviria.Libs.Data.Shared.DI registers them and
/// the treasury repository and service as the module registers them, a user and fiscal year in
/// ConstValues, the accounts and parties a receipt or payment books to, and seed helpers.
/// </summary>
public sealed class ExchequerDb : IDisposable
{
    private readonly TestDb db = new(s =>
    {
        TestDb.AddShared(s);
        s.AddScoped<IExchequerRepository, ExchequerRepository>();
        s.AddScoped<IExchequerService, ExchequerService>();
    });
    public DatabaseContext Context => db.Context;
    public IExchequerService Service => db.Get<IExchequerService>();
    public ISharedAccountService Accounts => db.Get<ISharedAccountService>();
    public AccAccounts Cash, ChequesInHand, ChequesPayable, Customers, Suppliers, Sending;
    public FloatGroups Group;
    public FloatItems Ali, Reza;

    public ExchequerDb()
    {
        var user = new MainUsers { Name = "admin" };
        var saleMali = new MainSaleMali { UID = 1403, Desc = "1403", From = new DateTime(2024, 3, 20), Until = new DateTime(2025, 3, 20) };
        Context.AddRange(user, saleMali);
        Cash = Account("1101", "صندوق");
        ChequesInHand = Account("1102", "اسناد دریافتنی");
        ChequesPayable = Account("2101", "اسناد پرداختنی");
        Customers = Account("1301", "حساب های دریافتنی");
        Suppliers = Account("2201", "حساب های پرداختنی");
        Sending = Account("1103", "اسناد در جریان وصول");
        Group = new FloatGroups { Name = "مشتریان", FloatType = FloatTypes.Person };
        Ali = new FloatItems { Name = "علی", FloatType = FloatTypes.Person };
        Reza = new FloatItems { Name = "رضا", FloatType = FloatTypes.Person };
        Context.AddRange(Group, Ali, Reza);
        Context.SaveChanges();
        ConstValues.User = user;
        ConstValues.SaleMali = saleMali;
    }

    private AccAccounts Account(string code, string desc)
    {
        var account = new AccAccounts { Code = code, Desc = desc };
        Context.Add(account);
        return account;
    }

    /// <summary>The treasury repository over a fresh context: it sees only what was saved.</summary>
    public IExchequerRepository Fresh() => new ExchequerRepository(db.NewContext());

    public DatabaseContext FreshContext() => db.NewContext();

    public ExReceiveArticles CashArticle(decimal price, FloatItems person) => new()
    {
        ReceiveType = ReceiveTypes.Cash, Price = price, Desc = "نقد", FromAccount = Cash, ToAccount = Customers,
        FloatGroup = Group, Person = person
    };

    public ExReceiveArticles ChequeArticle(decimal price, FloatItems person, string number) => new()
    {
        ReceiveType = ReceiveTypes.Cheque, Price = price, Desc = "چک", FromAccount = ChequesInHand, ToAccount = Customers,
        FloatGroup = Group, Person = person,
        Cheque = new ExCheques { UId = 1, Number = number, Price = price, BankName = "ملت", ReceiptDate = new DateTime(2024, 6, 1), FloatGroupId = Group.Id, PersonId = person.Id }
    };

    public async Task<ExReceives> Receive(int uId, params ExReceiveArticles[] articles) =>
        await Service.InsertReceive(new ExReceives
        {
            UId = uId, Date = new DateTime(2024, 5, 1), Desc = "دریافت " + uId, SaleMaliId = ConstValues.SaleMali.Id,
            UserId = ConstValues.User.Id, ReceiveArticles = [.. articles]
        });

    public void Dispose() => db.Dispose();
}
