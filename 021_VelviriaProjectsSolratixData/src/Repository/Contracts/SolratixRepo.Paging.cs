// Constructor and the members the clinic module (022) calls that the other pieces do not hold.
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts;

public partial class SolratixRepo : ISolratixRepo
{
    public SolratixRepo(DatabaseContext context, DapperConnection sqlConnection)
    {
        this.context = context;
        this.connection = sqlConnection.GetConnection();
    }

    public async Task<List<AkClinics>> GetClinics() => await context.AkClinics.ToListAsync();

    public async Task<List<AkDoctors>> GetDoctors() => await context.AkDoctors.ToListAsync();

    public async Task<List<AkServices>> GetServices(AkCategories? category = null) => await FindServices(category);

    public async Task<List<AkServiceSections>> GetFullSections(AkCategories? category = null) => await GetServiceCategories(category);

    public async Task<string> GetPostupStatus(int surgeryId) => await GetLatestPostupStatus(surgeryId);

    /// <summary>
    /// Statuses a turn holds while the patient is still to be reached or to arrive: the booking
    /// statuses and the ones the follow-up calls of the turn lists work on.
    /// </summary>
    private static readonly AkTurnStatuses[] awaitingStatuses =
    [
        AkTurnStatuses.None, AkTurnStatuses.Default, AkTurnStatuses.NoAnswer, AkTurnStatuses.Waiting,
        AkTurnStatuses.WaitForConfirm, AkTurnStatuses.NoResponce, AkTurnStatuses.InWaiting
    ];

    /// <summary>
    /// A turn dated before today that is still awaiting the patient becomes Expired.
    /// </summary>
    public async Task SetExpireTurns()
    {
        var today = DateTime.Today;
        var turns = await context.AkTurns.Where(a => a.Date < today && awaitingStatuses.Contains(a.TurnStatus)).ToListAsync();
        if (turns.Count == 0) return;
        turns.ForEach(a => a.TurnStatus = AkTurnStatuses.Expired);
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Counts the turns GetTurns pages through, with the same filters.
    /// </summary>
    public int GetAllTurnsCount(TurnFindRequest req) => context.AkTurns.Count(t => t.TurnType == req.TurnType
        && ((req.SectionName == null && req.ServiceName == null) || t.Services.Any(s =>
            (req.SectionName == null || s.Service.Section.Name.Contains(req.SectionName))
            && (req.ServiceName == null || s.Service.Name.Contains(req.ServiceName))))
        && (req.UserName == null || t.User.Name.Contains(req.UserName))
        && (req.DoctorName == null || t.Doctor.Name.Contains(req.DoctorName))
        && (req.FromTime == null || t.Date >= req.FromTime)
        && (req.UntilTime == null || t.Date <= req.UntilTime)
        && (req.PatientId == null || t.PatientId == req.PatientId)
        && (string.IsNullOrEmpty(req.Desc) || t.Descs.Any(d => d.Desc.Contains(req.Desc)))
        && (req.Status == null || t.TurnStatus == req.Status)
        && (req.TurnMode == null || t.TurnMode == req.TurnMode));

    /// <summary>
    /// Counts the surgeries GetSurgeries pages through, with the same filters.
    /// </summary>
    public int GetAllSurgeriesCount(TurnFindRequest req) => context.AkSurgery.Count(s =>
        ((req.SectionName == null && req.ServiceName == null) || s.SurgeryServices.Any(ss =>
            (req.SectionName == null || ss.Service.Section.Name.Contains(req.SectionName))
            && (req.ServiceName == null || ss.Service.Name.Contains(req.ServiceName))))
        && (req.UserName == null || s.Personel.User.Name.Contains(req.UserName))
        && (req.DoctorName == null || s.Doctor.Name.Contains(req.DoctorName))
        && (req.FromTime == null || s.Date >= req.FromTime)
        && (req.UntilTime == null || s.Date <= req.UntilTime)
        && (req.PatientId == null || s.PatientId == req.PatientId)
        && (req.ClinicId == null || s.ClinicId == req.ClinicId)
        && (string.IsNullOrEmpty(req.Desc) || s.Desc.Contains(req.Desc))
        && (req.SurgeryStatus == null || s.Status == req.SurgeryStatus)
        && req.Statuses.Contains((int)s.Status));

    /// <summary>
    /// The filter of GetPersonelCounterAsync: the manager view (FromManagers) or the staff view.
    /// </summary>
    private IQueryable<AkTurnReports> FindTurnReports(CounterFindRequest req) => req.FromManagers == true
        ? context.AkTurnReports.Where(a => (req.PersonelId == null || a.CounterId == req.PersonelId)
            && (req.FromTime == null || a.Date.Date >= req.FromTime.GetValueOrDefault().Date)
            && (req.UntilTime == null || a.Date.Date <= req.UntilTime.GetValueOrDefault().Date)
            && (req.Status == null || a.ReportStatus == req.Status)
            && (a.ManagerId == req.ManagerId ||
                ((req.Status == null || req.Status == AkReportStatuses.None) && a.ReportStatus == AkReportStatuses.None)))
        : context.AkTurnReports.Where(a => a.CounterId == req.PersonelId
            && (req.FromTime == null || a.Date.Date >= req.FromTime.GetValueOrDefault().Date)
            && (req.UntilTime == null || a.Date.Date <= req.UntilTime.GetValueOrDefault().Date)
            && (req.Status == null || a.ReportStatus == req.Status)
            && (req.ManagerId == null || a.ManagerId == req.ManagerId));

    public int GetAllCountersCount(CounterFindRequest req) => FindTurnReports(req).Count();

    /// <summary>
    /// One page of turn counter reports, newest first, loaded as GetPersonelCounterAsync loads them.
    /// </summary>
    public async Task<List<PersonelCounterDto>> GetCounters(CounterFindRequest req)
    {
        var reports = await FindTurnReports(req)
            .OrderByDescending(a => a.Date).ThenByDescending(a => a.Id)
            .Skip(req.Skip ?? 0).Take(req.Take ?? int.MaxValue)
            .Include(a => a.ReportItems).ThenInclude(a => a.Turn).ThenInclude(a => a.Doctor)
            .Include(a => a.ReportItems).ThenInclude(a => a.Turn).ThenInclude(a => a.Services)
            .ThenInclude(a => a.Service).ThenInclude(a => a.Section)
            .Include(a => a.ReportItems).ThenInclude(a => a.Turn).ThenInclude(a => a.Patient)
            .Include(a => a.ReportItems).ThenInclude(a => a.Turn).ThenInclude(a => a.Receives)
            .Include(a => a.Manager).ThenInclude(a => a.User)
            .AsSplitQuery().ToListAsync();
        return reports.Select((a, i) => new PersonelCounterDto
        {
            Report = a,
            Row = i + 1,
            Items = a.ReportItems.Select((x, c) => new PersonelCounterItemDto { ReportItem = x, Row = c + 1 }).ToList()
        }).ToList();
    }

    /// <summary>
    /// The filter of CounterList: the manager view (FromManagers) or the staff view.
    /// </summary>
    private IQueryable<AkSurgeryCounters> FindSurgeryCounters(CounterFindRequest req) => req.FromManagers == true
        ? context.AkSurgeryCounters.Where(a => (req.PersonelId == null || a.CounterId == req.PersonelId)
            && (req.FromTime == null || a.Date.Date >= req.FromTime.GetValueOrDefault().Date)
            && (req.UntilTime == null || a.Date.Date <= req.UntilTime.GetValueOrDefault().Date)
            && (req.Status == null || a.CounterStatus == req.Status)
            && (a.ManagerId == req.ManagerId || (req.Status == null && a.CounterStatus == AkReportStatuses.Sent)))
        : context.AkSurgeryCounters.Where(a => a.CounterId == req.PersonelId
            && (req.FromTime == null || a.Date.Date >= req.FromTime.GetValueOrDefault().Date)
            && (req.UntilTime == null || a.Date.Date <= req.UntilTime.GetValueOrDefault().Date)
            && (req.Status == null || a.CounterStatus == req.Status)
            && (req.ManagerId == null || a.ManagerId == req.ManagerId));

    public int GetAllSurgeryCountersCount(CounterFindRequest req) => FindSurgeryCounters(req).Count();

    /// <summary>
    /// One page of surgery counters, newest first, loaded as CounterList loads them.
    /// </summary>
    public async Task<List<SurgeryCounterDto>> GetSurgeryCounters(CounterFindRequest req)
    {
        var counters = await FindSurgeryCounters(req)
            .OrderByDescending(a => a.Date).ThenByDescending(a => a.Id)
            .Skip(req.Skip ?? 0).Take(req.Take ?? int.MaxValue)
            .Include(a => a.CounterItems).ThenInclude(a => a.PreSurgeryTask).ThenInclude(a => a.Surgery).ThenInclude(a => a.Patient)
            .Include(a => a.CounterItems).ThenInclude(a => a.PreSurgeryTask).ThenInclude(a => a.Surgery).ThenInclude(a => a.Doctor)
            .Include(a => a.Manager).ThenInclude(a => a.User)
            .AsSplitQuery().ToListAsync();
        return counters.Select((a, i) => new SurgeryCounterDto { Counter = a, Row = i + 1 }).ToList();
    }
}
