using Microsoft.EntityFrameworkCore;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Elevator;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Xunit;

namespace Velviria.Tests.Elevator;

[Collection("ConstValues")]
public class ContractAndDeviceTests
{
    [Fact]
    public async Task Contracts_are_kept_per_customer_and_a_period_lists_only_those_lying_wholly_inside_it()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        var first = await db.Service.InsertContract(new ElContract { PersonId = ali.Id, Number = "1", Price = 100, StartDate = new DateTime(2024, 4, 1), EndDate = new DateTime(2025, 3, 1) });
        var second = await db.Service.InsertContract(new ElContract { PersonId = ali.Id, Number = "2", Price = 100, StartDate = new DateTime(2025, 3, 2), EndDate = new DateTime(2026, 3, 1) });
        var rezas = await db.Service.InsertContract(new ElContract { PersonId = reza.Id, Number = "3", StartDate = new DateTime(2024, 6, 1), EndDate = new DateTime(2024, 12, 1) });
        first.Price = 120;
        await db.Service.UpdateContract(first);

        Assert.Equal([120m, 100m], (await db.NewContext().ElContracts.Where(a => a.PersonId == ali.Id).OrderBy(a => a.Id).ToListAsync()).Select(a => a.Price));
        Assert.Equal(["1", "2"], (await db.Service.GetCustomerContracts(ali.Id)).Select(a => a.Number));
        var dates = await db.Service.GetPersonContractDates();
        Assert.Equal([new DateRange(first.StartDate, first.EndDate, first.Id), new DateRange(second.StartDate, second.EndDate, second.Id)], dates[ali.Id]);

        var inPeriod = (await db.Service.GetContracts(new DateTime(2024, 3, 20), new DateTime(2025, 3, 20))).ToList();

        Assert.Equal([first.Id, rezas.Id], inPeriod.Select(a => a.Item.Id).Order());
        Assert.Equal(("1403/01/13", "1403/12/11"), (inPeriod.Single(a => a.Item.Id == first.Id).StartDate, inPeriod.Single(a => a.Item.Id == first.Id).EndDate));
        Assert.Equal("رضا", inPeriod.Single(a => a.Item.Id == rezas.Id).Item.Person.FloatItem.Name);
    }

    [Fact]
    public async Task The_plan_screen_lists_only_customers_with_a_contract_with_their_latest_contract_service_and_reservation()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        db.Person("بدون قرارداد");
        await db.Service.InsertContract(new ElContract { PersonId = ali.Id, StartDate = new DateTime(2024, 4, 1), EndDate = new DateTime(2025, 3, 1) });
        await db.Service.InsertContract(new ElContract { PersonId = ali.Id, StartDate = new DateTime(2025, 3, 2), EndDate = new DateTime(2026, 3, 1) });
        var serviceman = await db.Serviceman("حسن");
        await db.Visit(serviceman, new DateTime(2024, 5, 1), ElServiceStatuses.Closed, (ali, true));
        await db.Visit(serviceman, new DateTime(2024, 6, 1), ElServiceStatuses.Closed, (ali, true));
        await db.Service.AddCustomerToPlan(ali.Id, new DateTime(2024, 7, 1));
        await db.Service.AddCustomerToPlan(ali.Id, new DateTime(2024, 6, 1));

        var customer = Assert.Single(await db.Service.GetCustomers());

        Assert.Equal((1, ali.Id), (customer.Row, customer.Item.Id));
        // The contract with the latest end date, written end - start.
        Assert.Equal($"{new DateTime(2026, 3, 1).ConvertMiladiToShamsi()} - {new DateTime(2025, 3, 2).ConvertMiladiToShamsi()}", customer.LatestContractDate);
        Assert.Equal(new DateTime(2024, 6, 1).ConvertMiladiToShamsi(), customer.LatestServiceDate);
        Assert.Equal(new DateTime(2024, 7, 1).ConvertMiladiToShamsi(), customer.LatestReserveDate);
    }

    [Fact]
    public async Task Devices_and_their_insurances_are_listed_numbered_per_customer_and_device()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        var device = await db.Service.InsertDevice(new ElPersonDevice { PersonId = ali.Id, Brand = "Otis", Model = "Gen", Capacity = 6, Stops = 5 });
        await db.Service.InsertDevice(new ElPersonDevice { PersonId = reza.Id, Brand = "Kone", Model = "Mono", Capacity = 8, Stops = 10 });
        device.Model = "Gen2";
        device.Capacity = 8;
        await db.Service.UpdateDevice(device);
        var insurance = await db.Service.InsertInsurance(new ElDeviceInsurance { DeviceId = device.Id, Number = "A", StartDate = new DateTime(2024, 3, 20), EndDate = new DateTime(2025, 3, 20) });
        await db.Service.InsertInsurance(new ElDeviceInsurance { DeviceId = device.Id, Number = "B", StartDate = new DateTime(2025, 3, 21), EndDate = new DateTime(2026, 3, 20) });
        insurance.SellPrice = 900;
        await db.Service.UpdateInsurance(insurance);

        var devices = (await db.Service.GetCustomerDevices(ali.Id)).ToList();
        var row = Assert.Single(devices);
        Assert.Equal((1, "Otis Gen2/8-5"), (row.Row, row.DeviceName));
        Assert.Empty(await db.Service.GetCustomerDevices(db.Person("سارا").Id));
        Assert.Equal(["Otis Gen2/8-5", "Kone Mono/8-10"], (await db.Service.GetPersonDevices([ali.Id, reza.Id])).Select(a => a.DeviceName));

        var insurances = await db.Service.GetDeviceInsurances(device.Id);
        Assert.Equal([(1, "A", 900m), (2, "B", 0m)], insurances.Select(a => (a.Row, a.Item.Number, a.Item.SellPrice)));
        Assert.Equal(("1403/01/01", "1403/12/30"), (insurances[0].StartDate, insurances[0].EndDate));
        Assert.Empty(await db.Service.GetDeviceInsurances(device.Id + 100));
    }
}
