using Velviria.Models.Entities;
using Velviria.Models.Enums.Elevator;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Elevator.Data.Models.Inputs;
using Xunit;

namespace Velviria.Tests.Elevator;

// ConstValues (user, fiscal year) is static, so these tests run one at a time.
[Collection("ConstValues")]
public class CustomerTests
{
    [Fact]
    public async Task A_group_lists_its_members_and_the_rest_stay_outside_every_group()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        var sara = db.Person("سارا");

        var group = await db.Service.InsertPersonGroup(new ElPersonGroup { Name = "برج ها", Items = [new() { PersonId = ali.Id }] });
        group.Items.Add(new ElPersonGroupItem { PersonId = reza.Id });
        await db.Service.UpdatePersonGroup(group);

        Assert.Equal(["علی", "رضا"], db.Service.GetPersons(group.Id).Select(a => a.FloatItem.Name));
        Assert.Equal([sara.Id], (await db.Service.GetWithoutGroupPersons()).Select(a => a.Id));
        var groups = await db.Service.GetPersonGroups();
        Assert.Equal((1, "برج ها"), (groups.Single().Row, groups.Single().Item.Name));
        Assert.Equal(2, db.Service.GetAllPersonsCount(new CustomerFindRequest { GroupId = group.Id }));
        Assert.Equal(1, db.Service.GetAllPersonsCount(new CustomerFindRequest { GroupId = group.Id, PersonName = "رض" }));
        Assert.Equal(3, db.Service.GetAllPersonsCount(new CustomerFindRequest()));
    }

    [Fact]
    public async Task The_customer_list_shows_the_first_ending_running_contract_the_first_expiring_insurance_the_latest_service_and_the_remain()
    {
        using var db = new ElevatorDb();
        var today = DateTime.Today;
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        await db.Service.InsertContract(new ElContract { PersonId = ali.Id, Number = "old", StartDate = today.AddYears(-2), EndDate = today.AddYears(-1) });
        await db.Service.InsertContract(new ElContract { PersonId = ali.Id, Number = "long", StartDate = today.AddDays(-10), EndDate = today.AddDays(200) });
        await db.Service.InsertContract(new ElContract { PersonId = ali.Id, Number = "short", StartDate = today.AddDays(-10), EndDate = today.AddDays(30) });
        var device = await db.Service.InsertDevice(new ElPersonDevice { PersonId = ali.Id, Brand = "Otis" });
        foreach (var days in new[] { -5, 60, 20 })
            await db.Service.InsertInsurance(new ElDeviceInsurance { DeviceId = device.Id, StartDate = today.AddYears(-1), EndDate = today.AddDays(days) });
        var serviceman = await db.Serviceman("حسن");
        await db.Visit(serviceman, today.AddDays(-40), ElServiceStatuses.Closed, (ali, true));
        await db.Visit(serviceman, today.AddDays(-10), ElServiceStatuses.Closed, (ali, true));
        // The remain comes from the shared float service: debits (Bedehkar) minus credits (Bestankar).
        var account = db.Account("1301", "حساب های دریافتنی");
        db.Context.Add(new AccDocs
        {
            UId = 9, DocDate = today, SaleMaliId = db.SaleMali.Id, UserId = db.User.Id, Children =
            [
                new() { Account = account, Type = ArticleNature.Bedehkar, Amount = 500, FloatDocArticles = [new() { FloatGroupId = db.Customers.Id, FloatItemId = ali.FloatItemId }] },
                new() { Account = account, Type = ArticleNature.Bestankar, Amount = 200, FloatDocArticles = [new() { FloatGroupId = db.Customers.Id, FloatItemId = ali.FloatItemId }] },
            ]
        });
        await db.Context.SaveChangesAsync();

        var list = (await db.Service.GetCustomersWithDetails(new CustomerFindRequest())).ToList();

        // The serviceman is a person too, so three rows.
        Assert.Equal([1, 2, 3], list.Select(a => a.Row));
        var aliRow = list.Single(a => a.Person.Id == ali.Id);
        Assert.Equal("short", aliRow.ActiveContract.Item.Number);
        Assert.Equal(today.AddDays(20).ConvertMiladiToShamsi(), aliRow.FirstExpireInsuranceDate);
        Assert.Equal(today.AddDays(-10).ConvertMiladiToShamsi(), aliRow.LatestServiceDate);
        Assert.Equal("300 بد", aliRow.AccountRemainValue);
        var rezaRow = list.Single(a => a.Person.Id == reza.Id);
        Assert.False(rezaRow.HasActiveContract);
        Assert.Null(rezaRow.FirstExpireInsuranceDate);
        Assert.Null(rezaRow.LatestServiceDate);
        Assert.Equal("0 بس", rezaRow.AccountRemainValue);
    }

    [Fact]
    public async Task A_group_search_lists_only_its_members_matching_the_name()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        var alireza = db.Person("علیرضا");
        db.Person("علی اکبر");
        var group = await db.Service.InsertPersonGroup(new ElPersonGroup { Name = "برج ها", Items = [new() { PersonId = ali.Id }, new() { PersonId = alireza.Id }] });

        var list = await db.Service.GetCustomersWithDetails(new CustomerFindRequest { GroupId = group.Id, PersonName = "رضا" });

        Assert.Equal([alireza.Id], list.Select(a => a.Person.Id));
    }
}
