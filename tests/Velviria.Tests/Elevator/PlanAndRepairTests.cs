using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Elevator.Data.Models.Inputs;
using Xunit;

namespace Velviria.Tests.Elevator;

[Collection("ConstValues")]
public class PlanAndRepairTests
{
    [Fact]
    public async Task Customers_are_reserved_in_a_days_plan_and_taken_out_again()
    {
        using var db = new ElevatorDb();
        var day = new DateTime(2024, 5, 1);
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        await db.Service.AddCustomerToPlan(ali.Id, day.AddHours(9));
        await db.Service.AddCustomerToPlan(reza.Id, day);
        await db.Service.AddCustomerToPlan(ali.Id, day.AddDays(30));

        Assert.Equal([ali.Id, reza.Id], await db.Service.GetCustomerIdsInPlan(day));
        var plans = await db.Service.GetReservedPlans(ali.Id);
        Assert.Equal([(1, day.ConvertMiladiToShamsi()), (2, day.AddDays(30).ConvertMiladiToShamsi())], plans.Select(a => (a.Row, a.Date)));

        await db.Service.RemoveCustomerFromPlan(reza.Id, day);
        await db.Service.RemoveCustomerFromPlan(reza.Id, day);

        Assert.Equal([ali.Id], await db.Service.GetCustomerIdsInPlan(day));
        Assert.Empty(await db.Service.GetReservedPlans(reza.Id));
    }

    [Fact]
    public async Task Servicemen_are_listed_numbered_with_their_names()
    {
        using var db = new ElevatorDb();
        await db.Serviceman("حسن");
        await db.Serviceman("طاها");

        var servicemen = await db.Service.GetServicemen();

        Assert.Equal([(1, "حسن"), (2, "طاها")], servicemen.Select(a => (a.Row, a.Item.Person.FloatItem.Name)));
        Assert.Equal(["حسن", "طاها"], (await db.Service.GetSimpleServicemen()).Select(a => a.Person.FloatItem.Name));
    }

    [Fact]
    public async Task A_failure_report_is_numbered_stored_with_its_reason_and_unit_and_later_marked_fixed()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        var serviceman = await db.Serviceman("حسن");
        Assert.Equal(1, await db.Service.GetNextRepairUId());
        var reason = await db.Service.InsertRepairReason(new ElRepairReason { Description = "قطعی برق" });
        var unit = await db.Service.InsertRepairUnit(new ElRepairUnit { Name = "موتورخانه" });

        var repair = await db.Service.InsertRepair(new ElRepair
        {
            UId = 1, PersonId = ali.Id, AnnouncerName = "سرایدار", AnnouncerPhone = "09120000000", UnitNo = 4,
            PersonDescription = "آسانسور بین طبقات ماند", ReasonId = reason.Id, UnitId = unit.Id
        });
        repair.IsFixed = true;
        repair.ServicemanId = serviceman.Id;
        repair.RepairDate = new DateTime(2024, 5, 2);
        await db.Service.UpdateRepair(repair);

        Assert.Equal(2, await db.Service.GetNextRepairUId());
        Assert.Equal(["قطعی برق"], (await db.Service.GetRepairReasons()).Select(a => a.Description));
        Assert.Equal(["موتورخانه"], (await db.Service.GetRepairUnits()).Select(a => a.Name));
        var recent = Assert.Single(await db.Service.GetRecentRepairs(ali.Id));
        Assert.Equal((1, true, "قطعی برق", "موتورخانه", "حسن"), (recent.Row, recent.Item.IsFixed, recent.Item.Reason.Description, recent.Item.Unit.Name, recent.Item.Serviceman.Person.FloatItem.Name));
        Assert.Equal(new DateTime(2024, 5, 2).ConvertMiladiToShamsi(), recent.RepairDate);
    }

    [Fact]
    public async Task Failure_reports_are_found_by_report_day_customer_and_serviceman()
    {
        using var db = new ElevatorDb();
        var ali = db.Person("علی");
        var reza = db.Person("رضا");
        var hasan = await db.Serviceman("حسن");
        // A report's day is when it was stored (the context stamps CreatedAt); an edit keeps it.
        async Task<ElRepair> Report(int uId, FloatPersons person, DateTime at, int? servicemanId = null)
        {
            var repair = await db.Service.InsertRepair(new ElRepair { UId = uId, PersonId = person.Id, ServicemanId = servicemanId });
            repair.CreatedAt = at;
            return await db.Service.UpdateRepair(repair);
        }
        var early = await Report(1, ali, new DateTime(2024, 5, 1, 18, 0, 0), hasan.Id);
        var late = await Report(2, reza, new DateTime(2024, 5, 3));
        await Report(3, reza, new DateTime(2024, 5, 9));

        async Task<IEnumerable<int>> Find(ServiceFindRequest request) => (await db.Service.GetRepairs(request)).Select(a => a.Item.Id);

        var found = (await db.Service.GetRepairs(new ServiceFindRequest { From = new DateTime(2024, 5, 1), Until = new DateTime(2024, 5, 3) })).ToList();
        Assert.Equal([(1, early.Id), (2, late.Id)], found.Select(a => (a.Row, a.Item.Id)));
        Assert.Equal("1403/02/12", found[0].Date);
        Assert.Equal([late.Id], await Find(new ServiceFindRequest { Until = new DateTime(2024, 5, 3), CustomerId = reza.Id }));
        Assert.Equal([early.Id], await Find(new ServiceFindRequest { ServicemanId = hasan.Id }));
    }
}
