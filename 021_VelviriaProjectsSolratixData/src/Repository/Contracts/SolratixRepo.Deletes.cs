/*
 * Repository methods for turns and surgeries: checking whether they can be deleted, soft-deleting
 * them with their child rows, turning clinic turns into post-surgery turns, editing pre-surgery
 * tasks and surgery receives, and building a doctor's daily surgery report. Most methods read and
 * write through the shared EF context and save at once. The report instead runs raw SQL through
 * Dapper on the shared connection. The Can…Deleted checks and the matching Delete… methods are
 * separate calls; the deletes do not run the checks themselves.
 */
using System.Data;
using System.Data.SqlClient;
using Dapper;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts;

public partial class SolratixRepo : ISolratixRepo
{
    public async Task SendPostUpsFromTurns()
    {
        // The Any() guard is needed because All() is true for a turn with no services, so without
        // it empty turns would also be reclassified.
        var invalidTurns = await context.Set<AkTurns>().Where(a => a.TurnType == AkTurnTypes.Clinic && a.Services.Any() && a.Services.All(x => x.Service.Section.Category == AkCategories.Laser)).Include(a => a.Services).ThenInclude(a => a.Service).ThenInclude(a => a.Section).ToListAsync();
        var patientIds = invalidTurns.Select(a => a.PatientId).Distinct().ToList();
        var surgeries = await context.Set<AkSurgery>().Where(a => patientIds.Contains(a.PatientId)).ToListAsync();
        var toUpdate = new List<AkTurns>();
        var toDelete = new List<AkTurns>();
        foreach (var turn in invalidTurns)
        {
            // Picks the patient's most recent surgery by Date; for example, surgeries dated March
            // 1 and May 5 give the May 5 surgery's Id.
            var lastSurgery = surgeries.OrderByDescending(x => x.Date).FirstOrDefault(a => a.PatientId == turn.PatientId);
            if (lastSurgery == null)
            {
                toDelete.Add(turn);
                continue;
            }
            // The turn becomes a surgery follow-up linked to that surgery, which is what
            // CanSurgeryDeleted and SurgeryHasPostup later look for through RefSurgeryId.
            turn.TurnType = AkTurnTypes.Surgery;
            turn.RefSurgeryId = lastSurgery.Id;
            toUpdate.Add(turn);
        }
        context.Set<AkTurns>().UpdateRange(toUpdate);
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Only surgeries in Plan or Closed status count; any other status returns false.
    /// </summary>
    public bool PatientHasSurgery(int id) => context.Set<AkSurgery>().Any(a => a.PatientId == id && (a.Status == SurgeryStatuses.Plan || a.Status == SurgeryStatuses.Closed));

    /// <summary>
    /// Soft-deletes the turn and its services and receives by setting IsDeleted, then saves once so
    /// all flags are written together. The turn must exist.
    /// </summary>
    public async Task DeleteTurn(int turnId)
    {
        var item = await context.Set<AkTurns>().FirstOrDefaultAsync(a => a.Id == turnId);
        item.IsDeleted = true;

        var services = await context.Set<AkTurnServices>().Where(a => a.TurnId == turnId).ToListAsync();
        if (services != null && services.Any())
            services.ForEach(a => a.IsDeleted = true);

        var receives = await context.Set<AkTurnReceives>().Where(a => a.TurnId == turnId).ToListAsync();
        if (receives != null && receives.Any())
            receives.ForEach(a => a.IsDeleted = true);

        await context.SaveChangesAsync();
    }

    /// <summary>
    /// A turn is deletable only when no report items and no surgery point to it.
    /// </summary>
    public async Task<bool> CanTurnDeleted(int turnId)
    {
        bool hasAnyCounterItems = await context.Set<AkTurnReportItems>().AnyAsync(a => a.TurnId == turnId);
        var hasAnySurgery = await context.Set<AkSurgery>().AnyAsync(a => a.TurnId == turnId);

        return !hasAnyCounterItems && !hasAnySurgery;
    }

    /// <summary>
    /// A surgery is deletable only when none of its pre-surgery tasks has counter items and no turn
    /// refers back to it as a post-op.
    /// </summary>
    public async Task<bool> CanSurgeryDeleted(int surgeryId)
    {
        var hasAnySurgeryCounterItem = await context.Set<AkSurgeryCounterItems>().AnyAsync(a => a.PreSurgeryTask.SurgeryId == surgeryId);
        var hasAnyPostup = await context.Set<AkTurns>().AnyAsync(a => a.RefSurgeryId == surgeryId);

        return !hasAnySurgeryCounterItem && !hasAnyPostup;
    }

    /// <summary>
    /// Same soft-delete pattern as DeleteTurn, applied to the surgery, its services and its
    /// receives. The surgery must exist.
    /// </summary>
    public async Task DeleteSurgery(int surgeryId)
    {
        var item = await context.Set<AkSurgery>().FirstOrDefaultAsync(a => a.Id == surgeryId);
        item.IsDeleted = true;

        var services = await context.Set<AkSurgeryServices>().Where(a => a.SurgeryId == surgeryId).ToListAsync();
        if (services != null && services.Any())
            services.ForEach(a => a.IsDeleted = true);

        var receives = await context.Set<AkSurgeryReceives>().Where(a => a.SurgeryId == surgeryId).ToListAsync();
        if (receives != null && receives.Any())
            receives.ForEach(a => a.IsDeleted = true);

        await context.SaveChangesAsync();
    }

    public async Task<bool> SurgeryHasPostup(int id) => await context.Set<AkTurns>().AnyAsync(a => a.RefSurgeryId == id);

    /// <summary>
    /// Row numbers start at 1 and follow the order in which the query returns the tasks.
    /// </summary>
    public async Task<IEnumerable<PreTaskDto>> GetSurgeryPreTasks(int id) => (await context.Set<AkPreSurgeryTasks>().Where(a => a.SurgeryId == id).ToListAsync()).Select((a, i) => new PreTaskDto() { PreTask = a, Row = i + 1 }).ToList();

    public async Task RemovePreTask(AkPreSurgeryTasks preTask)
    {
        context.Set<AkPreSurgeryTasks>().Remove(preTask);
        await context.SaveChangesAsync();
    }

    public async Task<AkSurgeryReceives> UpdateSurgeryReceive(AkSurgeryReceives receive)
    {
        context.Set<AkSurgeryReceives>().Update(receive);
        await context.SaveChangesAsync();
        return receive;
    }

    public async Task<AkSurgeryReceives> AddSurgeryReceive(AkSurgeryReceives pledge)
    {
        await context.Set<AkSurgeryReceives>().AddAsync(pledge);
        await context.SaveChangesAsync();
        return pledge;
    }

    public async Task RemoveSurgeryReceive(AkSurgeryReceives receive)
    {
        context.Set<AkSurgeryReceives>().Remove(receive);
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Compares calendar dates only, so any time on the same day matches.
    /// </summary>
    public async Task<bool> HasPatientSkinTurnInDate(int patientId, DateTime date) => await context.Set<AkTurns>().AnyAsync(a => a.TurnType == AkTurnTypes.Skin && a.Date.Date == date.Date && a.PatientId == patientId);

    public async Task<bool> HasPostupInDate(int patientId, DateTime date, int doctorId) => await context.Set<AkTurns>().AnyAsync(a => a.TurnType == AkTurnTypes.Surgery && a.Date.Date == date.Date && a.PatientId == patientId);

    public async Task<IEnumerable<DoctorSurgeryReportDto>> GetDoctorSurgeryReport(TurnFindRequest req)
    {
        // The inner join on the aggregated service names drops surgeries that have no services.
        // TotalPrice and ReceivedPrice come back NULL when there are no matching rows.
        string query = @$"SELECT s.Id, s.Time, serviceNames.ServiceNames, (p.Name + ' ' + p.LastName) PatientName, p.Mobile PatientMobile, p.PhotoUrl PatientImage,
	CASE WHEN EXISTS (SELECT 1 FROM AkPreSurgeryTasks WHERE TaskType = 1 AND SurgeryId = s.Id AND Status = 1) THEN 1 ELSE 0 END AS HasLab,
	CASE WHEN EXISTS (SELECT 1 FROM AkPreSurgeryTasks WHERE TaskType = 0 AND SurgeryId = s.Id AND Status = 1) THEN 1 ELSE 0 END AS HasPhotography,
	(SELECT SUM(Price) FROM AkSurgeryServices WHERE SurgeryId = s.Id) TotalPrice,
	(SELECT SUM(Amount) FROM AkSurgeryReceives WHERE SurgeryId = s.Id) ReceivedPrice
	FROM AkSurgery s
	JOIN (SELECT ss.SurgeryId, STRING_AGG(service.Name, ' ,') ServiceNames FROM AkSurgeryServices ss JOIN AkServices service ON service.ID = ss.ServiceId GROUP BY ss.SurgeryId)
		as serviceNames	ON serviceNames.SurgeryId = s.Id
	JOIN AkPatients p ON p.Id = s.PatientId
	WHERE CONVERT(DATE, s.Date) = @date AND DoctorId = @doctorId AND ClinicId = @clinicId AND s.Status = 3
";
        // Values are passed as Dapper parameters. A missing FromTime becomes the date of
        // default(DateTime), so the report then matches no surgeries on real dates.
        return await connection.QueryAsync<DoctorSurgeryReportDto>(query, new { date = req.FromTime.GetValueOrDefault().Date, doctorId = req.DoctorId, clinicId = req.ClinicId });
    }
}
