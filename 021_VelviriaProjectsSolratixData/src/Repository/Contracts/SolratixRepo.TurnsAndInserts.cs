/*
 * Reads and writes turn, surgery and related clinic records in two ways: hand-written SQL run with
 * Dapper on `connection`, and EF Core queries and saves on `context`. The paged turn search joins
 * each turn to its patient, doctor, user, services, sections and notes, then folds the flat rows
 * back into one object per turn. The patient-id searches use the same kind of optional filters,
 * where a null parameter switches its condition off. Each insert, update or remove saves at once
 * with SaveChangesAsync and returns the instance it was given, so values EF writes back while
 * saving, such as generated keys, are on the returned object.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Dapper;
using Microsoft.EntityFrameworkCore;
using System.Data.SqlClient;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts;
public partial class SolratixRepo : ISolratixRepo
{
	/// <summary>
	/// Because the filters act on joined rows, a turn found by service, section or note text
	/// carries only the services and notes that matched. Row in each TurnDto counts from 1 within
	/// the page, not across the whole result.
	/// </summary>
	public async Task<List<TurnDto>> GetTurns(TurnFindRequest req)
	{
		// Paging runs over turns, not over joined rows: DENSE_RANK gives every service/note row of
		// a turn the same number, so a page holds up to Take whole turns with all their rows.
		var sql = @"WITH DistinctTurns AS (
    SELECT 
        t.Id AS TurnId,
        t.Date, 
        t.Time, 
        t.TurnStatus, 
        t.CreatedAt, 
        t.CallTime, 
        t.TurnMode, t.RefSurgeryId,
        p.Id AS PatientId, 
        p.Name AS PatientName, 
        p.LastName AS PatientLastName, 
        p.Mobile, 
        p.NationalCode,
        d.Id AS DoctorId, 
        d.Name AS DoctorName,
        s.Id AS ServiceId, 
        s.Name AS ServiceName,
        sec.Id AS SectionId, 
        sec.Name AS SectionName,
        u.Id AS UserId, 
        u.Name AS UserName,
        td.Id AS TurnDescId, 
        td.[Desc],
        DENSE_RANK() OVER (ORDER BY t.CreatedAt DESC, t.Id DESC) AS RowNum
    FROM AkTurns t
    LEFT JOIN AkPatients p ON p.Id = t.PatientId
    LEFT JOIN MainUsers u ON t.UserId = u.Id
    LEFT JOIN AkTurnServices ts ON ts.TurnId = t.Id
    LEFT JOIN AkServices s ON s.Id = ts.ServiceId
    LEFT JOIN AkServiceSections sec ON sec.Id = s.SectionId
    LEFT JOIN AkDoctors d ON d.Id = t.DoctorId
    LEFT JOIN AkTurnDescs td ON td.TurnId = t.Id
    WHERE t.TurnType = @TurnType AND t.IsDeleted = 0
        AND (@SectionName IS NULL OR sec.Name LIKE '%' + @SectionName + '%')
        AND (@ServiceName IS NULL OR s.Name LIKE '%' + @ServiceName + '%')
        AND (@UserName IS NULL OR u.Name LIKE '%' + @UserName + '%')
        AND (@DoctorName IS NULL OR d.Name LIKE '%' + @DoctorName + '%')
        AND (@FromTime IS NULL OR t.Date >= @FromTime)
        AND (@UntilTime IS NULL OR t.Date <= @UntilTime)
        AND (@PatientId IS NULL OR t.PatientId = @PatientId)
        AND (@Desc IS NULL OR @Desc = '' OR td.[Desc] LIKE '%' + @Desc + '%')
        AND (@Status IS NULL OR t.TurnStatus = @Status)
        AND (@TurnMode IS NULL OR t.TurnMode = @TurnMode)
    GROUP BY 
        t.Id, t.Date, t.Time, t.TurnStatus, t.CreatedAt, t.CallTime, t.TurnMode, t.RefSurgeryId,
        p.Id, p.Name, p.LastName, p.Mobile, p.NationalCode,
        d.Id, d.Name,
        s.Id, s.Name,
        sec.Id, sec.Name,
        u.Id, u.Name,
        td.Id, td.[Desc]
)
SELECT 
    TurnId AS Id, Date, Time, TurnStatus, CreatedAt, CallTime, TurnMode, RefSurgeryId,
    PatientId AS Id, PatientName AS Name, PatientLastName AS LastName, Mobile, NationalCode,
    DoctorId AS Id, DoctorName AS Name,
    ServiceId AS Id, ServiceName AS Name,
    SectionId AS Id, SectionName AS Name,
    UserId AS Id, UserName AS Name,
    TurnDescId AS Id, [Desc]
FROM DistinctTurns
WHERE RowNum > @Skip AND RowNum <= @Skip + @Take
ORDER BY RowNum;


";

		// These maps live for the whole query and are keyed by turn id. Dapper builds a new
		// AkTurns object for every row, so services and notes are gathered here rather than on any
		// single turn object.
		Dictionary<int, List<AkTurnServices>> turnServices = [];
		Dictionary<int, List<AkTurnDescs>> turnDescs = [];

		// Dapper splits each row on columns named Id by default, which is why the SQL aliases
		// every key column as Id. The SELECT must list Turn, Patient, Doctor, Service, Section,
		// User and Desc columns in the same order as these generic types.
		return [.. (await connection.QueryAsync<AkTurns, AkPatients, AkDoctors, AkServices, AkServiceSections, MainUsers, AkTurnDescs, AkTurns>(sql,
				(t, p, d, s, sec, u, td) =>
				{
					// Because of the LEFT JOINs, the patient and doctor objects may be null when
					// the turn has no matching row.
					t.Patient = p;
					t.Doctor = d;

					// s is null for a turn with no service rows. Such a turn still gets an empty
					// Services list further down.
					if (s != null)
					{

						if (sec != null)
						{
							s.Section = sec;
						}

						// Get or create the turn's service list. The same list object is then
						// shared by every row of that turn.
						if (!turnServices.TryGetValue(t.Id, out List<AkTurnServices>? ts))
						{
							ts = [];
							turnServices[t.Id] = ts;
						}

						// A service repeats once per note row. For example, a turn with 2 services
						// and 3 notes gives 6 rows, and each service is seen 3 times but added
						// only once.
						if (!ts.Any(x => x.Service.Id == s.Id))
						{
							// Only Service is set on this link object. Its other fields keep their
							// defaults.
							ts.Add(new AkTurnServices
							{
								Service = s
							});
						}
					}

					t.User = u;

					if (td != null)
					{
						if (!turnDescs.TryGetValue(t.Id, out List<AkTurnDescs>? descs))
						{
							descs = new List<AkTurnDescs>();
							turnDescs[t.Id] = descs;
						}

						// A note repeats once per service row, so it is added only when its Id is
						// not yet in the list.
						if (!descs.Any(x => x.Id == td.Id))
						{
							descs.Add(td);
						}
					}

					// Every row object of a turn points at the same shared lists. DistinctBy keeps
					// the first object of each turn, and that object still sees the services and
					// notes added by later rows. A turn with neither services nor notes gets fresh
					// empty lists instead.
					t.Services = (turnServices.TryGetValue(t.Id, out List<AkTurnServices>? tservices)) ? tservices : new List<AkTurnServices>();
					t.Descs = (turnDescs.TryGetValue(t.Id, out List<AkTurnDescs>? tdescs)) ? tdescs : new List<AkTurnDescs>();

					return t;
				},
				req))
				.DistinctBy(a => a.Id)
				.Select((a, i) => new TurnDto
				{
					Turn = a,
					Row = i + 1
				})];
	}

	/// <summary>
	/// Returns the distinct patient ids of matching turns, with no paging. Unlike GetTurns, it can
	/// also filter on the patient's mobile, national code and name. The name filter matches against
	/// "Name LastName", so a search spanning both names can still hit.
	/// </summary>
	public List<int> GetTurnPatients(TurnFindRequest req)
	{
		var sql = @"SELECT DISTINCT t.PatientId
FROM AkTurns t
	LEFT JOIN AkPatients p ON p.Id = t.PatientId
	LEFT JOIN MainUsers u ON t.UserId = u.Id
	LEFT JOIN AkTurnServices ts ON ts.TurnId = t.Id
		LEFT JOIN AkServices s ON s.Id = ts.ServiceId
			LEFT JOIN AkServiceSections sec ON sec.Id = s.SectionId
	LEFT JOIN AkDoctors d ON d.Id = t.DoctorId
	LEFT JOIN AkTurnDescs td ON td.TurnId = t.Id
WHERE t.TurnType = @TurnType 
AND (@SectionName IS NULL OR sec.Name LIKE '%' + @SectionName + '%')
AND (@ServiceName IS NULL OR s.Name LIKE '%' + @ServiceName + '%')
AND (@UserName IS NULL OR u.Name LIKE '%' + @UserName + '%')
AND (@DoctorName IS NULL OR d.Name LIKE '%' + @DoctorName + '%')
AND (@FromTime IS NULL OR t.Date >= @FromTime)
AND (@UntilTime IS NULL OR t.Date <= @UntilTime)
AND (@Mobile IS NULL OR p.Mobile LIKE '%' + @Mobile + '%')
AND (@NationalCode IS NULL OR p.NationalCode LIKE '%' + @NationalCode + '%')
AND (@PatientName IS NULL OR (p.Name + ' ' + p.LastName) LIKE '%' + @PatientName + '%' )
AND (@Desc IS NULL OR @DESC = '' OR td.[Desc] LIKE '%' + @Desc + '%')
AND (@Status IS NULL OR t.TurnStatus = @Status)
AND (@TurnMode IS NULL OR t.TurnMode = @TurnMode)
";

		// A result with no matches gives an empty list.
		return [.. connection.Query<int>(sql, req)];
	}

	/// <summary>
	/// Works like GetTurnPatients but over surgeries, filtering on surgery status and surgery
	/// notes. PatientInfo is matched against "Name LastName - Mobile - NationalCode". Under SQL
	/// Server's default NULL concatenation, a patient with any of those four fields null never
	/// matches once PatientInfo is given.
	/// </summary>
	public List<int> GetSurgeryPatients(TurnFindRequest req)
	{
		var sql = @"SELECT DISTINCT s.PatientId
FROM AkSurgery s
	LEFT JOIN AkClinics c ON c.Id = s.ClinicId 
	LEFT JOIN AkPatients p ON p.Id = s.PatientId
	LEFT JOIN AkPersonels per ON per.Id = s.PersonelId
		LEFT JOIN MainUsers u ON u.Id = per.UserId
	LEFT JOIN AkSurgeryCheckList ch ON ch.SurgeryId = s.Id
	LEFT JOIN AkDoctors d ON d.Id = s.DoctorId
	LEFT JOIN AkSurgeryServices ss ON ss.SurgeryId = s.Id
		LEFT JOIN AkServices ser ON ser.Id = ss.ServiceId
			LEFT JOIN AkServiceSections sec ON sec.Id = ser.SectionId
	WHERE
(@SectionName IS NULL OR sec.Name LIKE '%' + @SectionName + '%')
AND (@ServiceName IS NULL OR ser.Name LIKE '%' + @ServiceName + '%')
AND (@UserName IS NULL OR u.Name LIKE '%' + @UserName + '%')
AND (@DoctorName IS NULL OR d.Name LIKE '%' + @DoctorName + '%')
AND (@FromTime IS NULL OR s.Date >= @FromTime)
AND (@UntilTime IS NULL OR s.Date <= @UntilTime)
AND (@PatientId IS NULL OR s.PatientId = @PatientId)
AND (@PatientInfo IS NULL OR (p.Name + ' ' + p.LastName + ' - ' + p.Mobile + ' - ' + p.NationalCode) LIKE '%' + @PatientInfo + '%')
AND (@Desc IS NULL OR s.[Desc] LIKE '%' + @Desc + '%')
AND (@SurgeryStatus IS NULL OR s.Status = @SurgeryStatus)
";

		return [.. connection.Query<int>(sql, req)];
	}

	/// <summary>
	/// Returns every turn dated on dt's calendar day; the time part of both dates is ignored. Each
	/// turn comes with its services, each service and its section. The results are untracked, so
	/// changes made to them are not saved by a later SaveChangesAsync on this context.
	/// </summary>
	public async Task<List<AkTurns>> GetTurns(DateTime dt)
	{
		return await context.Set<AkTurns>()
							.Include(a => a.Services)
							.ThenInclude(a => a.Service)
							.ThenInclude(a => a.Section)
							.AsNoTracking()
							.Where(a => a.Date.Date == dt.Date)
							.ToListAsync();
	}

	/// <summary>
	/// The same day match and loading as GetTurns(DateTime), but over surgeries and their surgery
	/// services.
	/// </summary>
	public async Task<List<AkSurgery>> GetSurgeries(DateTime dt)
	{
		return await context.Set<AkSurgery>()
							.Include(a => a.SurgeryServices)
							.ThenInclude(a => a.Service)
							.ThenInclude(a => a.Section)
							.AsNoTracking()
							.Where(a => a.Date.Date == dt.Date)
							.ToListAsync();
	}

	/// <summary>
	/// Counts the patient's turns in Waiting status, whatever their date.
	/// </summary>
	public async Task<int> GetUncomingTurnsCount(int patientId)
	{
		return await context.Set<AkTurns>()
							.Where(a => a.PatientId == patientId && a.TurnStatus == AkTurnStatuses.Waiting)
							.CountAsync();
	}

	/// <summary>
	/// Returns one user per personnel record, so a user linked to two personnel records appears
	/// twice.
	/// </summary>
	public async Task<IEnumerable<MainUsers>> GetUsers()
	{
		return await context.Set<AkPersonels>()
							.Select(a => a.User)
							.ToListAsync();
	}

	/// <summary>
	/// True when at least one surgery references the given turn id.
	/// </summary>
	public async Task<bool> HasSurgery(int id)
	{
		return await context.Set<AkSurgery>()
							.AnyAsync(a => a.TurnId == id);
	}

	/// <summary>
	/// AddAsync marks the clinic, and any untracked entities reachable from it, as Added. The save
	/// then inserts them in one call.
	/// </summary>
	public async Task<AkClinics> InsertClinic(AkClinics clinic)
	{
		await context.AddAsync(clinic);
		await context.SaveChangesAsync();

		return clinic;
	}

	public async Task<AkDoctors> InsertDoctor(AkDoctors doctor)
	{
		await context.AddAsync(doctor);
		await context.SaveChangesAsync();

		return doctor;
	}

	public async Task<AkHolidays> InsertHoliday(AkHolidays holiday)
	{
		await context.AddAsync(holiday);
		await context.SaveChangesAsync();

		return holiday;
	}

	public async Task<AkPatients> InsertPatient(AkPatients patient)
	{
		await context.AddAsync(patient);
		await context.SaveChangesAsync();

		return patient;
	}

	public async Task<AkPermissionGroups> InsertPermissionGroup(AkPermissionGroups permissionGroup)
	{
		await context.AddAsync(permissionGroup);
		await context.SaveChangesAsync();

		return permissionGroup;
	}

	public async Task<AkPersonels> InsertPersonel(AkPersonels personel)
	{
		await context.AddAsync(personel);
		await context.SaveChangesAsync();

		return personel;
	}

	/// <summary>
	/// The position is linked to the unit through the navigation property, so EF fills its foreign
	/// key from the unit when saving.
	/// </summary>
	public async Task<AkPositions> InsertPosition(AkUnits unit, string position)
	{
		AkPositions pos = new()
		{
			Name = position,
			Unit = unit
		};

		await context.Set<AkPositions>().AddAsync(pos);
		await context.SaveChangesAsync();
		return pos;
	}

	public async Task<AkPreSurgeryTasks> InsertPreSurgeryTask(AkPreSurgeryTasks task)
	{
		await context.AddAsync(task);
		await context.SaveChangesAsync();

		return task;
	}

	public async Task<AkServiceSections> InsertSection(AkServiceSections section)
	{
		await context.AddAsync(section);
		await context.SaveChangesAsync();

		return section;
	}

	public async Task<AkServices> InsertService(AkServices service)
	{
		await context.AddAsync(service);
		await context.SaveChangesAsync();

		return service;
	}

	public async Task<AkSurgery> InsertSurgery(AkSurgery surgery)
	{
		await context.AddAsync(surgery);
		await context.SaveChangesAsync();

		return surgery;
	}

	public async Task<AkSurgeryCounters> InsertSurgeryCounter(AkSurgeryCounters counter)
	{
		await context.AddAsync(counter);
		await context.SaveChangesAsync();

		return counter;
	}

	public async Task<AkTurns> InsertTurn(AkTurns turn)
	{
		await context.AddAsync(turn);
		await context.SaveChangesAsync();

		return turn;
	}

	public async Task<AkTurnReports> InsertTurnReport(AkTurnReports report)
	{
		await context.AddAsync(report);
		await context.SaveChangesAsync();

		return report;
	}

	/// <summary>
	/// If the holiday is not tracked yet, Remove attaches it and marks it Deleted, so a detached
	/// instance with the right key is enough.
	/// </summary>
	public async Task RemoveHoliday(AkHolidays holiday)
	{
		context.Set<AkHolidays>().Remove(holiday);
		await context.SaveChangesAsync();
	}

	/// <summary>
	/// Update marks every property as modified, so all columns are written from the passed object,
	/// not just the changed ones.
	/// </summary>
	public async Task<AkClinics> UpdateClinic(AkClinics clinic)
	{
		context.Update(clinic);
		await context.SaveChangesAsync();

		return clinic;
	}

	/// <summary>
	/// Uses the same full-row Update pattern as UpdateClinic, applied to a turn report.
	/// </summary>
	public async Task<AkTurnReports> UpdateCounter(AkTurnReports report)
	{
		context.Set<AkTurnReports>().Update(report);
		await context.SaveChangesAsync();
		return report;
	}

	public async Task<AkDoctors> UpdateDoctor(AkDoctors editedDoctor)
	{
		context.Update(editedDoctor);
		await context.SaveChangesAsync();
		return editedDoctor;
	}

	/// <summary>
	/// Id 0 marks a new checklist. For example, Id 0 is inserted and gets its key filled in by the
	/// save, while Id 7 overwrites every column of row 7 through Update.
	/// </summary>
	public async Task<AkPostupCheckList> UpdateOrInsertPostupCheckList(AkPostupCheckList preCheckList)
	{
		if (preCheckList.Id == 0)
		{
			await context.Set<AkPostupCheckList>().AddAsync(preCheckList);
			await context.SaveChangesAsync();
		}
		else
		{
			context.Set<AkPostupCheckList>().Update(preCheckList);
			await context.SaveChangesAsync();
		}

		return preCheckList;
	}
}
