using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Xunit;

namespace Velviria.Tests.Solratix;

public class CounterTests : IDisposable
{
    private readonly SolratixDb db = new();
    public void Dispose() => db.Dispose();

    [Fact]
    public async Task Turn_counter_sent_by_staff_is_evaluated_by_its_manager()
    {
        var service = await db.Service("Visit", price: 400);
        var patient = await db.Patient();
        var doctor = await db.Doctor();
        var staff = await db.Personel(db.User);
        var manager = await db.Personel(await db.NewUser("Manager"), isManager: true);
        var other = await db.Personel(await db.NewUser("Other manager"), isManager: true);
        AkTurnReports Report(int day, params AkTurns[] turns) => new()
        {
            Counter = staff, Date = DateTime.Today.AddDays(day), ReportStatus = AkReportStatuses.Pending,
            ReportItems = [.. turns.Select(a => new AkTurnReportItems { TurnId = a.Id })]
        };
        var sent = await db.Turn(patient, doctor, service, DateTime.Today.AddDays(-2), receives: db.Receive(400, CheckoutTypes.Pos));
        var report = await db.Repo.InsertTurnReport(Report(-2, sent));
        await db.Repo.SendCounterTurns([sent.Id]);
        await db.Repo.InsertTurnReport(Report(-3, await db.Turn(patient, doctor, service, DateTime.Today.AddDays(-3))));
        var stamped = await db.NewContext().AkTurns.FindAsync(sent.Id);
        Assert.Equal((staff.Id, AkTurnModes.Waiting, DateTime.Today), (stamped.CounterId, stamped.TurnMode, stamped.CounterDate?.Date));

        var staffView = new CounterFindRequest { PersonelId = staff.Id, Skip = 0, Take = 1 };
        Assert.Equal(2, db.Repo.GetAllCountersCount(staffView));
        var page = Assert.Single(await db.Fresh().GetCounters(staffView));
        Assert.Equal(report.Id, page.Report.Id);
        var item = Assert.Single(page.Items);
        Assert.Equal((400m, "Visit", 400m), (item.Price, item.Service.Name, item.Turn.TotalReceived));
        Assert.Equal(1, db.Repo.GetAllCountersCount(new CounterFindRequest { PersonelId = staff.Id, FromTime = DateTime.Today.AddDays(-2) }));

        // Sent reports wait for review (Pending is None), and every manager sees those.
        Assert.Equal(2, db.Repo.GetAllCountersCount(new CounterFindRequest { FromManagers = true, ManagerId = other.Id }));

        report.ManagerId = manager.Id;
        report.ReportStatus = AkReportStatuses.Approved;
        report.ManagerResponseDate = DateTime.Now;
        await db.Repo.UpdateCounter(report);

        var approved = Assert.Single(await db.Fresh().GetCounters(new CounterFindRequest { FromManagers = true, ManagerId = manager.Id, Status = AkReportStatuses.Approved }));
        Assert.Equal((report.Id, "Manager"), (approved.Report.Id, approved.Report.Manager.User.Name));
        Assert.Equal(2, db.Repo.GetAllCountersCount(new CounterFindRequest { FromManagers = true, ManagerId = manager.Id }));
        Assert.Equal(1, db.Repo.GetAllCountersCount(new CounterFindRequest { FromManagers = true, ManagerId = other.Id }));
        Assert.Equal(1, db.Repo.GetAllCountersCount(new CounterFindRequest { PersonelId = staff.Id, ManagerId = manager.Id }));
    }

    [Fact]
    public async Task Send_counter_dialog_finds_the_present_visit_turns_of_its_day()
    {
        var day = DateTime.Today.AddDays(-2);
        await db.Turn(await db.Patient(), await db.Doctor(), await db.Service("Visit"), day, status: AkTurnStatuses.Present);
        // The search SendCounterDViewModel makes (GetTurns is T-SQL; its count takes the same filters).
        var find = new TurnFindRequest { FromTime = day, UntilTime = day, Status = AkTurnStatuses.Present, TurnMode = AkTurnModes.Normal, TurnType = AkTurnTypes.Treatment };
        Assert.Equal(1, db.Repo.GetAllTurnsCount(find));
    }

    [Fact]
    public async Task Surgery_payments_go_to_one_counter_which_its_manager_accepts()
    {
        var doctor = await db.Doctor();
        var patient = await db.Patient();
        var service = await db.Service("Rhinoplasty", AkCategories.Surgery, 1000);
        var staff = await db.Personel(db.User);
        var manager = await db.Personel(await db.NewUser("Manager"), isManager: true);
        var other = await db.Personel(await db.NewUser("Other manager"), isManager: true);
        var visit = await db.Turn(patient, doctor, service, DateTime.Today.AddDays(-5), status: AkTurnStatuses.Done);
        var surgery = await db.Repo.InsertSurgery(new AkSurgery { Clinic = await db.Clinic(), Turn = visit, Patient = patient, Doctor = doctor, Personel = staff, Date = DateTime.Today.AddDays(10) });
        AkPreSurgeryTasks PaidTask(PreSurgeryTaskTypes type, decimal price) => new() { SurgeryId = surgery.Id, CounterId = db.User.Id, TaskType = type, Price = price, PaymentDate = DateTime.Today.AddHours(9), Status = PreSurgeryTaskStatuses.Paid, CheckoutType = CheckoutTypes.CashBox };
        var photo = await db.Repo.InsertPreSurgeryTask(PaidTask(PreSurgeryTaskTypes.Photography, 40));
        await db.Repo.InsertPreSurgeryTask(PaidTask(PreSurgeryTaskTypes.Laboratory, 80));

        var find = new PreSurgeryFindRequest { Date = DateTime.Today, TaskType = PreSurgeryTaskTypes.Photography };
        var pending = Assert.Single(await db.Fresh().GetPreSurgeryTasks(find));
        Assert.Equal((photo.Id, 40m, "Sara Karimi"), (pending.PreSurgeryTask.Id, pending.Cash, pending.PatientFullName));

        var counter = await db.Repo.InsertSurgeryCounter(new AkSurgeryCounters
        {
            Counter = staff, Date = DateTime.Today, CounterType = PreSurgeryTaskTypes.Photography, CounterStatus = AkReportStatuses.None,
            CounterItems = [new AkSurgeryCounterItems { PreSurgeryTaskId = photo.Id }]
        });
        Assert.Empty(await db.Fresh().GetPreSurgeryTasks(find));
        Assert.False(await db.Repo.CanSurgeryDeleted(surgery.Id));

        var staffView = new CounterFindRequest { PersonelId = staff.Id, FromManagers = false };
        Assert.Equal(1, db.Repo.GetAllSurgeryCountersCount(staffView));
        var sent = Assert.Single(await db.Fresh().GetSurgeryCounters(staffView));
        Assert.Equal((40m, "Sara Karimi"), (sent.CounterItems.Single().Cash, sent.CounterItems.Single().PatientFullName));

        // A sent counter (None, which is Sent) is open to every manager until one answers it.
        var otherView = new CounterFindRequest { FromManagers = true, ManagerId = other.Id };
        Assert.Equal(1, db.Repo.GetAllSurgeryCountersCount(otherView));

        counter.ManagerId = manager.Id;
        counter.CounterStatus = AkReportStatuses.Accepted;
        counter.ManagerResponseDate = DateTime.Now;
        await db.Repo.UpdateSurgeryCounter(counter);
        var accepted = Assert.Single(await db.Fresh().GetSurgeryCounters(new CounterFindRequest { FromManagers = true, ManagerId = manager.Id, Status = AkReportStatuses.Accepted }));
        Assert.Equal((AkReportStatuses.Accepted, "Manager"), (accepted.Counter.CounterStatus, accepted.Counter.Manager.User.Name));
        Assert.Equal(0, db.Repo.GetAllSurgeryCountersCount(otherView));
    }
}
