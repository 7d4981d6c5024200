using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Main;
using Xunit;

namespace Velviria.Tests.Solratix;

/// <summary>
/// The repository paths of the clinic screens (part 022) that the data tests leave out: a
/// patient's arrival (TurnComingDView) and the patient profile (PatientProfileDView), called as
/// their view models call them; and PermissionChecker, the screens' access rule.
/// </summary>
public class ClinicScreenTests : IDisposable
{
    private readonly SolratixDb db = new();
    public void Dispose()
    {
        PermissionChecker.SetPermissions(null);
        db.Dispose();
    }

    [Fact]
    public async Task Arrival_adds_the_receipt_to_the_turn_marks_it_done_and_makes_the_receiver_its_counter()
    {
        var receiver = await db.Personel(db.User);
        var service = await db.Service("Visit", price: 500);
        var turn = await db.Turn(await db.Patient(), await db.Doctor(), service, DateTime.Today.AddHours(9), status: AkTurnStatuses.Confirmed,
            receives: [db.Receive(100, CheckoutTypes.Cash)]);

        var dto = await db.Repo.GetTurn(turn.Id);
        var personel = await db.Repo.GetPersonel(ConstValues.User.Id);
        dto.Turn.TurnStatus = AkTurnStatuses.Done;
        dto.Turn.CounterId = personel.Id;
        dto.Turn.CounterDate = DateTime.Now;
        dto.Turn.Receives = [.. dto.Receives.Select(a => a.Receive),
            new AkTurnReceives { TurnId = turn.Id, Amount = 400, CheckoutType = CheckoutTypes.Pos, Reason = ReceiveReasons.Center, Date = DateTime.Now, UserId = db.User.Id }];
        await db.Repo.UpdateTurn(dto.Turn);

        var stored = await db.Fresh().GetTurn(turn.Id);
        Assert.Equal((AkTurnStatuses.Done, receiver.Id), (stored.Turn.TurnStatus, stored.Turn.CounterId));
        Assert.Equal((500m, 400m, 100m, true), (stored.TotalReceived, stored.Pos, stored.Cash, stored.IsPaid));
    }

    [Fact]
    public async Task Patient_profile_shows_the_patients_turns_surgeries_and_files_and_saves_the_edits()
    {
        var patient = await db.Patient("Sara");
        var doctor = await db.Doctor();
        var visit = await db.Turn(patient, doctor, await db.Service("Visit"), DateTime.Today, status: AkTurnStatuses.Done);
        await db.Turn(await db.Patient("Other", "09350000009", "0099999999"), doctor, await db.Service("Laser"), DateTime.Today);
        db.Context.Add(new AkPatientAttachments { PatientId = patient.Id, UserId = db.User.Id, Desc = "scan", DocUrl = "files/scan.pdf" });
        await db.Repo.InsertSurgery(new AkSurgery
        {
            Clinic = await db.Clinic(), TurnId = visit.Id, PatientId = patient.Id, DoctorId = doctor.Id, Date = DateTime.Today.AddDays(7),
            Personel = await db.Personel(db.User), SurgeryServices = [new() { ServiceId = visit.Services.Single().ServiceId, Price = 900 }]
        });

        var repo = db.Fresh();
        var profile = await repo.GetPatient(patient.Id);
        Assert.Equal("scan", Assert.Single(profile.Patient.Attachments).Desc);
        Assert.Equal(visit.Id, Assert.Single(await repo.GetPatientTurns(patient.Id)).Turn.Id);
        Assert.Equal(900m, Assert.Single(await repo.GetPatientSurgeries(patient.Id)).TotalPrice);

        profile.Patient.Mobile = "09121111111";
        profile.Patient.IsBlocked = true;
        await repo.UpdatePatient(profile.Patient);
        var saved = await db.Fresh().GetPatientByMobile("09121111111");
        Assert.Equal((patient.Id, true), (saved.Patient.Id, saved.Patient.IsBlocked));
    }

    // Views are matched by class name only, so these stand in for the screens of the same name.
    private class SendCounterDView { }
    private class PersonelEditCounterDView { }
    private class SurgeryListView { }
    private class ManagerCounterListView { }

    [Fact]
    public void Screens_open_by_the_personnels_flags_and_always_for_a_super_admin()
    {
        ConstValues.User = new MainUsers { IsSuperAdmin = false };
        PermissionChecker.SetPermissions(new AkPersonels { Permissions = AkPermissions.SEND_COUNTER | AkPermissions.TURN_LIST });
        // One flag covers the counter screens; views with no rule are open to everyone.
        Assert.True(PermissionChecker.HasPermission(typeof(SendCounterDView)));
        Assert.True(PermissionChecker.HasPermission(typeof(PersonelEditCounterDView)));
        Assert.True(PermissionChecker.HasPermission(typeof(ManagerCounterListView)));
        Assert.False(PermissionChecker.HasPermission(typeof(SurgeryListView)));
        // A combined flag needs every bit.
        Assert.True(PermissionChecker.HasPermission(AkPermissions.TURN_LIST));
        Assert.False(PermissionChecker.HasPermission(AkPermissions.TURN_LIST | AkPermissions.SURGERY_LIST));

        // A user who is not on the personnel list gets no flags.
        PermissionChecker.SetPermissions(null);
        Assert.False(PermissionChecker.HasPermission(typeof(SendCounterDView)));

        ConstValues.User.IsSuperAdmin = true;
        Assert.True(PermissionChecker.HasPermission(typeof(SurgeryListView)));
        Assert.True(PermissionChecker.HasPermission(AkPermissions.BoardOfDirectors));
    }
}
