using Microsoft.Extensions.DependencyInjection;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Events.Data.Models;
using Velviria.Modules.Events.Data.Repository;
using Xunit;

namespace Velviria.Tests.Events;

public class EventChequesTests
{
    [Fact]
    public async Task The_events_list_shows_every_cheque_with_its_bank_person_and_statuses()
    {
        using var db = new TestDb(s => s.AddScoped<IEventRepository, EventRepository>());
        var repo = db.Get<IEventRepository>();
        Assert.Empty(await repo.GetCheques(new FilterChequeRequest()));

        var account = new AccAccounts { Code = "1102", Desc = "اسناد دریافتنی" };
        var bank = new ExBanks { Name = "ملت", BankAccount = account, PayableAccount = account, UponReceptAccount = account };
        var person = new FloatItems { Name = "علی", FloatType = FloatTypes.Person };
        var user = new MainUsers { Name = "admin" };
        db.Context.AddRange(
            new ExCheques { UId = 1, Number = "111", Price = 500, ReceiptDate = new DateTime(2024, 6, 1), Bank = bank, Person = person,
                ChequeStatuses = [new ExChequeStatuses { ChequeStatus = ChequeStatuses.Vagozari, Row = 1, Date = new DateTime(2024, 6, 2), Account = account, User = user, Person = person }] },
            new ExCheques { UId = 2, Number = "222", Price = 700, ReceiptDate = new DateTime(2024, 7, 1) });
        db.Context.SaveChanges();

        var cheques = await new EventRepository(db.NewContext()).GetCheques(new FilterChequeRequest());

        Assert.Equal(2, cheques.Count);
        var first = cheques.Single(a => a.Cheque.Number == "111").Cheque;
        Assert.Equal("ملت", first.Bank.Name);
        Assert.Equal("علی", first.Person.Name);
        Assert.Equal(ChequeStatuses.Vagozari, Assert.Single(first.ChequeStatuses).ChequeStatus);
        Assert.Empty(cheques.Single(a => a.Cheque.Number == "222").Cheque.ChequeStatuses);
    }
}
