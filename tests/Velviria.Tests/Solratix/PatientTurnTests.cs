using Microsoft.EntityFrameworkCore;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Xunit;

namespace Velviria.Tests.Solratix;

public class PatientTurnTests : IDisposable
{
    private readonly SolratixDb db = new();
    public void Dispose() => db.Dispose();

    [Fact]
    public async Task Patients_are_found_by_filters_newest_first_and_paged()
    {
        await db.Patient("Sara", "09120000001", "0012345678");
        await db.Patient("Saman", "09350000002", "0087654321");
        await db.Patient("Ali", "09120000003", "0011111111");
        Assert.Equal(4, await db.Repo.GetLatestPatientUId());

        var repo = db.Fresh();
        Assert.Equal(["Ali", "Saman", "Sara"], (await repo.GetPatients(new PatientFindRequest())).Select(a => a.Patient.Name));
        var byMobile = new PatientFindRequest { Mobile = "0912" };
        Assert.Equal(["Ali", "Sara"], (await repo.GetPatients(byMobile)).Select(a => a.Patient.Name));
        Assert.Equal(2, repo.GetAllPatientsCount(byMobile));
        Assert.Equal(3, repo.GetAllPatientsCount(null));
        Assert.Equal(["Saman"], (await repo.GetPatients(new PatientFindRequest { Skip = 1, Take = 1 })).Select(a => a.Patient.Name));
        Assert.Equal("Saman", (await repo.GetPatientByNationalCode(" 0087654321 "))?.Patient.Name);
    }

    [Fact]
    public async Task Patient_is_found_by_mobile_with_or_without_the_leading_zero_stored()
    {
        await db.Patient("Sara", "09120000001");
        await db.Patient("Reza", "9351112222");
        var repo = db.Fresh();

        Assert.Equal("Sara", (await repo.GetPatientByMobile("09120000001"))?.Patient.Name);
        Assert.Equal("Reza", (await repo.GetPatientByMobile("09351112222"))?.Patient.Name);
        Assert.Null(await repo.GetPatientByMobile("9120000001"));
    }

    [Fact]
    public async Task Turn_is_stored_with_services_and_receipts_and_its_totals_follow_them()
    {
        var service = await db.Service("Visit", price: 500);
        var doctor = await db.Doctor();
        var patient = await db.Patient();
        var turn = await db.Turn(patient, doctor, service, DateTime.Today.AddHours(10), receives: [db.Receive(200, CheckoutTypes.Pos), db.Receive(100, CheckoutTypes.Cash)]);

        var dto = await db.Fresh().GetTurn(turn.Id);
        Assert.Equal("Visit section", dto.Service.Section.Name);
        Assert.Equal((500m, 300m, 200m, 100m, 200m, false), (dto.TotalPrice, dto.TotalReceived, dto.Pos, dto.Cash, dto.TotalRemain, dto.IsPaid));

        // GetTurns (T-SQL) hands over turns whose services carry only the service; the financial
        // pass fills in the stored prices and the receipts the totals are read from.
        var listed = new TurnDto { Turn = new AkTurns { Id = turn.Id, Services = [new AkTurnServices { Service = new AkServices { Id = service.Id } }] } };
        var financial = Assert.Single(await db.Fresh().GetFinancialTurns([listed]));
        Assert.Equal((500m, 300m), (financial.TotalPrice, financial.TotalReceived));

        var count = new TurnFindRequest { TurnType = AkTurnTypes.Header, ServiceName = "Vis", DoctorName = "Dr", Status = AkTurnStatuses.None };
        Assert.Equal(1, db.Repo.GetAllTurnsCount(count));
        Assert.Equal(0, db.Repo.GetAllTurnsCount(new TurnFindRequest { TurnType = AkTurnTypes.Skin }));
        Assert.Equal(0, db.Repo.GetAllTurnsCount(new TurnFindRequest { TurnType = AkTurnTypes.Header, Desc = "late" }));
    }

    [Fact]
    public async Task A_patient_gets_one_turn_per_day_with_a_doctor_in_a_section()
    {
        var visit = await db.Service("Visit", AkCategories.Visit);
        var laser = await db.Service("Laser", AkCategories.Laser);
        var drA = await db.Doctor("Dr A");
        var drB = await db.Doctor("Dr B");
        var patient = await db.Patient();
        await db.Turn(patient, drA, visit, DateTime.Today.AddHours(9));

        Assert.True(await db.Repo.HasPatientTurnInDate(patient.Id, DateTime.Today.AddHours(17), visit.SectionId, drA.Id));
        Assert.False(await db.Repo.HasPatientTurnInDate(patient.Id, DateTime.Today.AddDays(1), visit.SectionId, drA.Id));
        Assert.False(await db.Repo.HasPatientTurnInDate(patient.Id, DateTime.Today, visit.SectionId, drB.Id));
        Assert.False(await db.Repo.HasPatientTurnInDate(patient.Id, DateTime.Today, laser.SectionId, drA.Id));
    }

    [Fact]
    public async Task A_turn_in_a_counter_report_cannot_be_deleted_and_deleting_another_flags_its_rows()
    {
        var service = await db.Service("Visit");
        var doctor = await db.Doctor();
        var patient = await db.Patient();
        var reported = await db.Turn(patient, doctor, service, DateTime.Today);
        var other = await db.Turn(patient, doctor, service, DateTime.Today, receives: db.Receive(50, CheckoutTypes.Pos));
        await db.Repo.InsertTurnReport(new AkTurnReports { Counter = await db.Personel(db.User), Date = DateTime.Today, ReportItems = [new AkTurnReportItems { TurnId = reported.Id }] });

        Assert.False(await db.Repo.CanTurnDeleted(reported.Id));
        Assert.True(await db.Repo.CanTurnDeleted(other.Id));
        await db.Repo.DeleteTurn(other.Id);

        var context = db.NewContext();
        Assert.True((await context.AkTurns.IgnoreQueryFilters().SingleAsync(a => a.Id == other.Id)).IsDeleted);
        Assert.All(await context.AkTurnServices.IgnoreQueryFilters().Where(a => a.TurnId == other.Id).ToListAsync(), a => Assert.True(a.IsDeleted));
        Assert.All(await context.Set<AkTurnReceives>().IgnoreQueryFilters().Where(a => a.TurnId == other.Id).ToListAsync(), a => Assert.True(a.IsDeleted));
        Assert.Null(await db.Fresh().GetTurn(other.Id));
        Assert.Equal(1, db.Repo.GetAllTurnsCount(new TurnFindRequest { TurnType = AkTurnTypes.Header }));
    }

    [Fact]
    public async Task Past_turns_still_awaiting_the_patient_expire_at_module_start()
    {
        var service = await db.Service("Visit");
        var doctor = await db.Doctor();
        var patient = await db.Patient();
        var missed = await db.Turn(patient, doctor, service, DateTime.Today.AddDays(-1).AddHours(16), status: AkTurnStatuses.Waiting);
        var done = await db.Turn(patient, doctor, service, DateTime.Today.AddDays(-1), status: AkTurnStatuses.Done);
        var today = await db.Turn(patient, doctor, service, DateTime.Today, status: AkTurnStatuses.Waiting);
        Assert.Equal(2, await db.Repo.GetUncomingTurnsCount(patient.Id));

        await db.Repo.SetExpireTurns();

        var statuses = await db.NewContext().AkTurns.ToDictionaryAsync(a => a.Id, a => a.TurnStatus);
        Assert.Equal(AkTurnStatuses.Expired, statuses[missed.Id]);
        Assert.Equal(AkTurnStatuses.Done, statuses[done.Id]);
        Assert.Equal(AkTurnStatuses.Waiting, statuses[today.Id]);
        Assert.Equal(1, await db.Fresh().GetUncomingTurnsCount(patient.Id));
    }

    [Fact]
    public async Task Skin_turn_is_one_per_day_and_records_what_its_service_consumed()
    {
        var service = await db.Service("Peeling", AkCategories.SkinHair, 300);
        var doctor = await db.Doctor();
        var patient = await db.Patient();
        var unit = new TrUnits { Name = "ml" };
        var product = new TrProducts { Name = "Acid", BaseUnit = unit, Cat = new TrCats { Name = "Skin" } };
        var warehouse = new TrWarehouses { Name = "Clinic" };
        db.Context.AddRange(product, warehouse, new AkServiceComponents { ServiceId = service.Id, Product = product, Warehouse = warehouse, Amount = 2 });
        await db.Context.SaveChangesAsync();
        var turn = await db.Turn(patient, doctor, service, DateTime.Today.AddHours(11), AkTurnTypes.Skin, AkTurnStatuses.Waiting);

        Assert.True(await db.Repo.HasPatientSkinTurnInDate(patient.Id, DateTime.Today));
        Assert.False(await db.Repo.HasPatientSkinTurnInDate(patient.Id, DateTime.Today.AddDays(1)));
        var day = Assert.Single(await db.Fresh().GetTurns(DateTime.Today));
        Assert.Equal(AkCategories.SkinHair, day.Services.Single().Service.Section.Category);

        var dto = await db.Repo.GetTurn(turn.Id);
        var component = Assert.Single(await db.Repo.GetServiceComponents(dto.Services.Select(a => a.Service.ServiceId)));
        dto.Turn.Consumes = [new AkSkinTurnConsumes { ServiceId = service.Id, ProductId = component.ProductId, WarehouseId = component.WarehouseId, Amount = 2.5m }];
        await db.Repo.UpdateTurn(dto.Turn);
        Assert.Equal(2.5m, Assert.Single(await db.Fresh().GetSkinConsumes(turn.Id)).Amount);
    }
}
