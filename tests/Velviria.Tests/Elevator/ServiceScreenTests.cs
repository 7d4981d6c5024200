using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Elevator;
using Xunit;

namespace Velviria.Tests.Elevator;

/// <summary>The service calls of the add-service screen and of its item-details dialog that the other elevator tests leave out.</summary>
[Collection("ConstValues")]
public class ServiceScreenTests
{
    [Fact]
    public async Task The_add_service_screen_offers_contract_holders_and_takes_the_contract_covering_the_day()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        db.Person("بدون قرارداد");
        var running = await db.Service.InsertContract(new ElContract { PersonId = ali.Id, Number = "1", Price = 300, StartDate = new DateTime(2024, 4, 1), EndDate = new DateTime(2025, 3, 1) });
        await db.Service.InsertContract(new ElContract { PersonId = reza.Id, Number = "2", Price = 200, StartDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 4, 15) });
        var day = new DateTime(2024, 5, 1);

        var persons = await db.Service.GetFullPersons();
        Assert.Equal([ali.Id, reza.Id], persons.Select(a => a.Id).Order());

        // As ElAddServiceViewModel picks them: the contracts of the chosen customers whose range holds the day.
        var dates = await db.Service.GetPersonContractDates();
        var ids = dates.Where(a => a.Key == ali.Id || a.Key == reza.Id).SelectMany(a => a.Value.Where(e => e.From <= day && e.Until >= day)).Select(a => a.ContractId).ToList();
        var contract = Assert.Single(await db.Service.GetPersonContracts(ids));
        Assert.Equal((running.Id, ali.Id, 300m), (contract.Id, contract.PersonId, contract.Price));
    }

    [Fact]
    public async Task A_customers_earlier_services_come_with_their_serviceman_devices_and_parts()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        var hasan = await db.Serviceman("حسن");
        var device = await db.Service.InsertDevice(new ElPersonDevice { PersonId = ali.Id, Brand = "Otis", Model = "Gen", Capacity = 6, Stops = 5 });
        var product = new TrProducts { Name = "تسمه", UId = 1, BaseUnit = new TrUnits { Name = "عدد" }, Cat = new TrCats { Name = "قطعات" } };
        var warehouse = new TrWarehouses { Name = "انبار" };
        var service = await db.Visit(hasan, new DateTime(2024, 5, 1), ElServiceStatuses.Closed, (ali, true), (reza, true));
        var article = service.Articles.Single(a => a.CustomerId == ali.Id);
        article.ArticleDevices = [new ElServiceArticleDevices { DeviceId = device.Id, Description = "روغن کاری" }];
        article.ArticleProducts = [new ElServiceArticleProducts { Product = product, Warehouse = warehouse, Quantity = 2, Price = 50 }];
        await db.Context.SaveChangesAsync();

        var found = Assert.Single(await db.Service.GetCustomerServiceArticles(ali.Id));

        Assert.Equal((new DateTime(2024, 5, 1), "حسن"), (found.Service.Date, found.Service.Serviceman.Person.FloatItem.Name));
        Assert.Equal(("Otis", "روغن کاری"), (found.ArticleDevices.Single().Device.Brand, found.ArticleDevices.Single().Description));
        var part = found.ArticleProducts.Single();
        Assert.Equal(("تسمه", "عدد", "انبار", 2m, 50m), (part.Product.Name, part.Product.BaseUnit.Name, part.Warehouse.Name, part.Quantity, part.Price));
    }

    [Fact]
    public async Task The_item_details_dialog_offers_parts_with_their_unit()
    {
        using var db = new ElevatorDb();
        // Stored through another context, as the dialog finds the parts on opening.
        using (var other = db.NewContext())
        {
            other.Add(new TrProducts { Name = "تسمه", UId = 1, BaseUnit = new TrUnits { Name = "عدد" }, Cat = new TrCats { Name = "قطعات" } });
            other.SaveChanges();
        }

        var part = Assert.Single(await db.Get<ISharedTradeServices>().GetSimpleProducts());

        Assert.Equal("عدد", part.BaseUnit?.Name);
    }
}
