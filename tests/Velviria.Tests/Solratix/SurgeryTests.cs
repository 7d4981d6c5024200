using Microsoft.EntityFrameworkCore;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Xunit;

namespace Velviria.Tests.Solratix;

public class SurgeryTests : IDisposable
{
    private readonly SolratixDb db = new();
    public void Dispose() => db.Dispose();

    private AkDoctors doctor;
    private AkPatients patient;
    private AkServices rhinoplasty, anesthesia;

    /// <summary>A surgery booked from a done visit, as AddSurgeryDViewModel builds it.</summary>
    private async Task<AkSurgery> Surgery(DateTime date, params AkSurgeryReceives[] receives)
    {
        doctor ??= await db.Doctor();
        patient ??= await db.Patient();
        rhinoplasty ??= await db.Service("Rhinoplasty", AkCategories.Surgery, 1000);
        anesthesia ??= await db.Service("Anesthesia", AkCategories.Surgery, 500);
        var visit = await db.Turn(patient, doctor, rhinoplasty, date.AddDays(-10), status: AkTurnStatuses.Done);
        return await db.Repo.InsertSurgery(new AkSurgery
        {
            Clinic = await db.Clinic(), Turn = visit, Patient = patient, Doctor = doctor, Date = date, Desc = "nose",
            Personel = await db.Context.AkPersonels.FirstOrDefaultAsync() ?? await db.Personel(db.User), Status = SurgeryStatuses.Waiting,
            SurgeryServices = [new() { ServiceId = rhinoplasty.Id, Price = 1000 }, new() { ServiceId = anesthesia.Id, Price = 500 }],
            SurgeryReceives = [.. receives],
            SurgeryCheckList = new AkSurgeryCheckList { CTScan = "requested" }
        });
    }

    private AkSurgeryReceives Receive(decimal amount, SurgeryReceiveTypes type) =>
        new() { Amount = amount, ReceiveType = type, CheckoutType = CheckoutTypes.Pos, Date = DateTime.Now, UserId = db.User.Id };

    [Fact]
    public async Task Surgery_is_stored_with_services_checklist_and_receipts_and_is_paid_once_receipts_cover_the_services()
    {
        var surgery = await Surgery(DateTime.Today.AddDays(7), Receive(600, SurgeryReceiveTypes.Deposit), Receive(100, SurgeryReceiveTypes.BinaePishPardakht));

        var dto = await db.Fresh().GetFullSurgery(surgery.Id);
        Assert.Equal((1500m, 500m, 1000m, false), (dto.TotalPrice, dto.TotalReceived, dto.TotalRemain, dto.IsPaid));
        Assert.Equal("Surgery section", dto.Services.First().Section);
        Assert.Equal("requested", dto.Surgery.SurgeryCheckList.CTScan);
        Assert.True(await db.Repo.HasSurgery(surgery.TurnId));
        Assert.True(await db.Repo.HasPatientSurgeryInDate(patient.Id, surgery.Date.AddHours(15)));

        surgery.SurgeryCheckList.Sonography = "done";
        surgery.IsCompleteCheckList = true;
        await db.Repo.UpdateSurgery(surgery);
        var stored = await db.Fresh().GetFullSurgery(surgery.Id);
        Assert.Equal(("done", true), (stored.Surgery.SurgeryCheckList.Sonography, stored.Surgery.IsCompleteCheckList));

        Assert.False(await db.Repo.HasCompleteReceives(surgery.Id));
        var cash = Receive(800, SurgeryReceiveTypes.Cash);
        cash.SurgeryId = surgery.Id;
        await db.Repo.AddSurgeryReceive(cash);
        Assert.True(await db.Repo.HasCompleteReceives(surgery.Id));
        Assert.Equal(3, (await db.Fresh().GetSurgeryReceives(surgery.Id)).Count());
    }

    [Fact]
    public async Task Pre_surgery_payments_list_only_confirmed_tasks_before_the_final_payment()
    {
        var surgery = await Surgery(DateTime.Today.AddDays(7));
        var lab = await db.Repo.InsertPreSurgeryTask(new AkPreSurgeryTasks { SurgeryId = surgery.Id, CounterId = db.User.Id, TaskType = PreSurgeryTaskTypes.Laboratory, Price = 80, Status = PreSurgeryTaskStatuses.Confirmed });
        await db.Repo.InsertPreSurgeryTask(new AkPreSurgeryTasks { SurgeryId = surgery.Id, CounterId = db.User.Id, TaskType = PreSurgeryTaskTypes.Photography, Price = 40, Status = PreSurgeryTaskStatuses.NotPaid });
        await db.Repo.InsertPreSurgeryTask(new AkPreSurgeryTasks { SurgeryId = surgery.Id, CounterId = db.User.Id, TaskType = PreSurgeryTaskTypes.FinalPayment, Price = 900, Status = PreSurgeryTaskStatuses.Confirmed });

        Assert.Equal([lab.Id], (await db.Fresh().GetPreSurgeryReceives(surgery.Id)).Select(a => a.Id));
        Assert.Equal([1, 2, 3], (await db.Fresh().GetSurgeryPreTasks(surgery.Id)).Select(a => a.Row));
    }

    [Fact]
    public async Task Surgeries_are_counted_by_status_and_doctor_and_only_planned_or_closed_ones_mark_the_patient()
    {
        var surgery = await Surgery(DateTime.Today.AddDays(7));
        Assert.False(db.Repo.PatientHasSurgery(patient.Id));
        Assert.Equal(1, db.Repo.GetAllSurgeriesCount(new TurnFindRequest { DoctorName = "Dr", ServiceName = "Anest" }));
        Assert.Equal(0, db.Repo.GetAllSurgeriesCount(new TurnFindRequest { Statuses = [(int)SurgeryStatuses.Done] }));

        surgery.Status = SurgeryStatuses.Plan;
        await db.Repo.UpdateSurgery(surgery);
        Assert.True(db.Fresh().PatientHasSurgery(patient.Id));
    }

    [Fact]
    public async Task Post_ups_follow_a_surgery_with_their_checklist_and_block_its_deletion()
    {
        var surgery = await Surgery(DateTime.Today.AddDays(-20));
        var consult = await db.Service("Consult", AkCategories.Consult);
        Assert.True(await db.Repo.CanSurgeryDeleted(surgery.Id));
        var first = await db.Repo.InsertTurn(new AkTurns { PatientId = patient.Id, DoctorId = doctor.Id, UserId = db.User.Id, Date = DateTime.Today.AddDays(-10), TurnType = AkTurnTypes.Surgery, TurnStatus = AkTurnStatuses.Done, RefSurgeryId = surgery.Id, Services = [new() { ServiceId = consult.Id }] });
        var second = await db.Repo.InsertTurn(new AkTurns { PatientId = patient.Id, DoctorId = doctor.Id, UserId = db.User.Id, Date = DateTime.Today.AddDays(5), TurnType = AkTurnTypes.Surgery, TurnStatus = AkTurnStatuses.InWaiting, RefSurgeryId = surgery.Id });

        var checkList = await db.Repo.UpdateOrInsertPostupCheckList(new AkPostupCheckList { TurnId = first.Id, CheckListType = AkPostupCheckListTypes.Phone });
        checkList.HasRisk = true;
        await db.Repo.UpdateOrInsertPostupCheckList(checkList);

        var repo = db.Fresh();
        Assert.Equal(2, (await repo.GetPostUps(surgery.Id)).Count);
        var details = await repo.GetPostUpDetails(surgery.Id);
        Assert.True(details.Single(a => a.PostUp.Id == first.Id).HasRisk);
        Assert.Equal(checkList.Id, (await repo.GetPostupCheckList(first.Id))?.Id);
        Assert.Equal("در حال انجام", await repo.GetPostupStatus(surgery.Id));
        Assert.True(await repo.HasPostupInDate(patient.Id, DateTime.Today.AddDays(5), doctor.Id));
        Assert.True(await repo.SurgeryHasPostup(surgery.Id));
        Assert.False(await repo.CanSurgeryDeleted(surgery.Id));

        second.TurnStatus = AkTurnStatuses.Done;
        await db.Repo.UpdateTurn(second);
        Assert.Equal("انجام شده", await db.Fresh().GetPostupStatus(surgery.Id));
    }

    [Fact]
    public async Task Deleting_a_surgery_flags_it_with_its_services_and_receipts()
    {
        var surgery = await Surgery(DateTime.Today.AddDays(3), Receive(100, SurgeryReceiveTypes.Deposit));

        await db.Repo.DeleteSurgery(surgery.Id);

        var context = db.NewContext();
        Assert.True((await context.AkSurgery.IgnoreQueryFilters().SingleAsync(a => a.Id == surgery.Id)).IsDeleted);
        Assert.All(await context.AkSurgeryServices.IgnoreQueryFilters().ToListAsync(), a => Assert.True(a.IsDeleted));
        Assert.All(await context.AkSurgeryReceives.IgnoreQueryFilters().ToListAsync(), a => Assert.True(a.IsDeleted));
        Assert.Equal(0, db.Repo.GetAllSurgeriesCount(new TurnFindRequest()));
    }

    [Fact]
    public async Task Laser_clinic_visits_of_an_operated_patient_become_post_ups_of_the_latest_surgery()
    {
        var older = await Surgery(DateTime.Today.AddDays(-30));
        var latest = await Surgery(DateTime.Today.AddDays(-5));
        var laser = await db.Service("Laser", AkCategories.Laser);
        var visit = await db.Turn(patient, doctor, laser, DateTime.Today, AkTurnTypes.Clinic);
        var stranger = await db.Turn(await db.Patient("Nima", "09130000000", "0022222222"), doctor, laser, DateTime.Today, AkTurnTypes.Clinic);

        await db.Repo.SendPostUpsFromTurns();

        var turns = await db.NewContext().AkTurns.ToDictionaryAsync(a => a.Id);
        Assert.Equal((AkTurnTypes.Surgery, latest.Id), (turns[visit.Id].TurnType, turns[visit.Id].RefSurgeryId));
        Assert.Equal((AkTurnTypes.Clinic, (int?)null), (turns[stranger.Id].TurnType, turns[stranger.Id].RefSurgeryId));
    }
}
