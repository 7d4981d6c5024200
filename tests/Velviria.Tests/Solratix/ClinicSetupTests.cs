using Microsoft.EntityFrameworkCore;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Xunit;

namespace Velviria.Tests.Solratix;

public class ClinicSetupTests : IDisposable
{
    private readonly SolratixDb db = new();
    public void Dispose() => db.Dispose();

    [Fact]
    public async Task Doctor_is_stored_with_schedule_and_services_and_removable_only_while_no_turn_uses_it()
    {
        var service = await db.Service("Visit");
        var doctor = await db.Repo.InsertDoctor(new AkDoctors
        {
            UId = await db.Repo.GetLatestDoctorUId(), Name = "Dr A",
            DoctorSchedules = [new AkDoctorSchedules { WorkingDays = WorkingDays.Saturday | WorkingDays.Monday, FromTime = TimeSpan.FromHours(9), UntilTime = TimeSpan.FromHours(13) }],
            DoctorServices = [new AkDoctorServices { ServiceId = service.Id }]
        });
        var unused = await db.Doctor("Dr B");
        await db.Turn(await db.Patient(), doctor, service, DateTime.Today);

        var stored = Assert.Single(await db.Fresh().GetFullDoctors(), a => a.Doctor.Id == doctor.Id);
        Assert.Equal("Visit", Assert.Single(stored.Services).Name);
        Assert.Equal("Saturday - Monday", Assert.Single(stored.Schedules).WorkingDays);
        Assert.Equal(3, await db.Repo.GetLatestDoctorUId());

        Assert.True(await db.Repo.HasDoctorUsed(doctor.Id));
        Assert.False(await db.Repo.HasDoctorUsed(unused.Id));
        await db.Repo.RemoveDoctor(unused);
        Assert.Equal([doctor.Id], (await db.Fresh().GetDoctors()).Select(a => a.Id));
    }

    [Fact]
    public async Task Services_are_listed_by_section_category_and_a_used_service_is_reported()
    {
        var visit = await db.Service("Visit", AkCategories.Visit);
        var laser = await db.Service("Laser face", AkCategories.Laser);
        var free = await db.Service("Laser body", AkCategories.Laser);
        await db.Repo.InsertDoctor(new AkDoctors { Name = "Dr A", DoctorServices = [new AkDoctorServices { ServiceId = visit.Id }] });

        var repo = db.Fresh();
        Assert.Equal(["Laser body", "Laser face"], (await repo.GetServices(AkCategories.Laser)).Select(a => a.Name).Order());
        Assert.Equal(3, (await repo.GetServices()).Count);
        var section = Assert.Single(await repo.GetFullSections(AkCategories.Laser));
        Assert.Equal(2, section.Services.Count);

        Assert.True(await db.Repo.HasAnyServiceUsed(visit.Id));
        Assert.False(await db.Repo.HasAnyServiceUsed(free.Id));
        await db.Repo.RemoveService(free);
        Assert.Equal([laser.Id], (await db.Fresh().GetServices(AkCategories.Laser)).Select(a => a.Id));
    }

    [Fact]
    public async Task Personel_is_stored_with_position_group_and_user()
    {
        var position = await db.Repo.InsertPosition(AkUnits.Clinic, "Nurse");
        Assert.Equal(position.Id, (await db.Repo.GetPosition(AkUnits.Clinic, " Nurse "))?.Id);
        Assert.Null(await db.Repo.GetPosition(AkUnits.Surgery, "Nurse"));

        var personel = await db.Personel(db.User, isManager: true);

        var repo = db.Fresh();
        var dto = Assert.Single(await repo.GetPersonel());
        Assert.Equal(AkUnits.Reception.GetDescription(), dto.Unit);
        Assert.True(dto.Person.IsManager);
        Assert.Equal(db.User.Name, dto.Person.User.Name);
        Assert.Equal(personel.Id, (await repo.GetPersonel(db.User.Id))?.Id);
        Assert.Equal(db.User.Name, Assert.Single(await repo.GetUsers()).Name);
        Assert.Equal(2, await repo.GetLatestPersonelUId());
    }

    [Fact]
    public async Task Permission_group_keeps_its_flags_and_cannot_be_dropped_while_personnel_use_it()
    {
        var used = await db.Repo.InsertPermissionGroup(new AkPermissionGroups { Name = "Reception", Permissions = AkPermissions.TURN_LIST | AkPermissions.ADD_SURGERY | AkPermissions.BoardOfDirectors });
        var spare = await db.Repo.InsertPermissionGroup(new AkPermissionGroups { Name = "Spare", Permissions = AkPermissions.Visit });
        var position = await db.Repo.InsertPosition(AkUnits.Reception, "Receptionist");
        await db.Repo.InsertPersonel(new AkPersonels { User = db.User, Position = position, PermissionGroup = used });

        var dto = Assert.Single(await db.Fresh().GetPermissionGroups(), a => a.PermissionGroup.Id == used.Id);
        Assert.Equal([AkPermissions.TURN_LIST, AkPermissions.ADD_SURGERY, AkPermissions.BoardOfDirectors], dto.Permissions.Select(a => a.Value));

        spare.Permissions |= AkPermissions.TurnAdd;
        await db.Repo.UpdatePermissionGroup(spare);
        Assert.True(await db.Repo.HasAnyPermissionGroup(used.Id));
        Assert.False(await db.Repo.HasAnyPermissionGroup(spare.Id));
        Assert.Equal(AkPermissions.Visit | AkPermissions.TurnAdd, (await db.NewContext().AkPermissionGroups.SingleAsync(a => a.Id == spare.Id)).Permissions);
        await db.Repo.RemovePermissionGroup(spare);
        Assert.Equal([used.Id], (await db.Fresh().GetPermissionGroups()).Select(a => a.PermissionGroup.Id));
    }

    [Fact]
    public async Task Holiday_is_listed_and_removed()
    {
        var doctor = await db.Doctor();
        var clinic = await db.Clinic();
        Assert.Equal(2, await db.Repo.GetLatestClinicUId());
        var holiday = await db.Repo.InsertHoliday(new AkHolidays { HolidayType = HolidayTypes.Doctor, DoctorId = doctor.Id, FromDate = new DateTime(2024, 3, 20), UntilDate = new DateTime(2024, 3, 22), Desc = "Nowruz" });

        var dto = Assert.Single(await db.Fresh().GetHolidays());
        Assert.Equal("1403/01/01", dto.FromDate);
        Assert.Equal(doctor.Id, dto.Holiday.DoctorId);
        Assert.Equal([clinic.Id], (await db.Fresh().GetClinics()).Select(a => a.Id));

        await db.Repo.RemoveHoliday(holiday);
        Assert.Empty(await db.Fresh().GetHolidays());
    }
}
