/*
 * Reads surgery and turn records for the repository in two ways. A filtered, paged surgery list
 * runs raw SQL through Dapper on the SqlConnection. Single records are loaded by id through Entity
 * Framework on the DatabaseContext, together with their related entities. GetSurgeries flattens
 * each surgery into one SQL row and splits it back into linked entity objects. The other methods
 * return null when no record matches the id.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Helpers;
using Velviria.Projects.Solratix.Data.Dtos;
using Dapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts
{
    public partial class SolratixRepo : ISolratixRepo
    {
        /// <summary>
        /// Entity Framework context behind the single-record lookups below.
        /// </summary>
        private readonly DatabaseContext context;
        /// <summary>
        /// In this file it serves only the Dapper query in GetSurgeries.
        /// </summary>
        private readonly SqlConnection connection;

        /// <summary>
        /// The properties of req are bound by name to the SQL parameters, including Skip, Take and
        /// Statuses. Dapper expands the Statuses list for the IN clause.
        /// </summary>
        public async Task<IEnumerable<SurgeryDto>> GetSurgeries(TurnFindRequest req)
        {
            // The CTE groups by surgery so that joins to services and checklists, which repeat a
            // surgery once per match, collapse to one row. Because s.Id is grouped, MIN of the
            // cast flags just returns each surgery's own value. MIN(ch.Id) keeps the lowest
            // checklist id, and the outer query joins back that single checklist. A null filter is
            // skipped, and Desc is also skipped when empty. Paging runs after grouping, newest
            // CreatedAt first. Each repeated Id alias starts the next object for Dapper's default
            // split on Id.
            var get =  @"WITH DistinctSurgeries AS (
    SELECT 
        s.Id AS SurgId, 
        s.CreatedAt, 
        s.Date,  
        s.Time, 
        s.Status, 
        s.[Desc], 
        MIN(CAST(s.IsCompleteCheckList AS INT)) AS IsCompleteCheckList, 
        MIN(CAST(s.IsCompletePayment AS INT)) AS IsCompletePayment,
        p.Id AS PatientId, 
        p.Name AS PatientName, 
        p.LastName AS PatientLastName, 
        p.NationalCode, 
        p.Mobile,
        c.Id AS ClinicId, 
        c.Name AS ClinicName,
        d.Id AS DoctorId, 
        d.Name AS DoctorName,
        per.Id AS PersonelId,
        u.Id AS UserId, 
        u.Name AS UserName,
        MIN(ch.Id) AS CheckListId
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
    WHERE s.IsDeleted = 0 AND
        (@SectionName IS NULL OR sec.Name LIKE '%' + @SectionName + '%')
        AND (@ServiceName IS NULL OR ser.Name LIKE '%' + @ServiceName + '%')
        AND (@UserName IS NULL OR u.Name LIKE '%' + @UserName + '%')
        AND (@DoctorName IS NULL OR d.Name LIKE '%' + @DoctorName + '%')
        AND (@FromTime IS NULL OR s.Date >= @FromTime)
        AND (@UntilTime IS NULL OR s.Date <= @UntilTime)
        AND (@PatientId IS NULL OR s.PatientId = @PatientId)
        AND (@ClinicId IS NULL OR s.ClinicId = @ClinicId)
        AND (@Desc IS NULL OR @Desc = '' OR s.[Desc] LIKE '%' + @Desc + '%')
        AND (@SurgeryStatus IS NULL OR s.Status = @SurgeryStatus)
        AND (s.Status IN @Statuses)
    GROUP BY 
        s.Id, s.CreatedAt, s.Date, s.Time, s.Status, s.[Desc],
        p.Id, p.Name, p.LastName, p.NationalCode, p.Mobile,
        c.Id, c.Name,
        d.Id, d.Name,
        per.Id,
        u.Id, u.Name
)
SELECT 
    ds.SurgId AS Id, 
    ds.Date, 
    ds.Time, 
    ds.Status, 
    ds.[Desc], 
    CAST(ds.IsCompleteCheckList AS BIT) AS IsCompleteCheckList, 
    CAST(ds.IsCompletePayment AS BIT) AS IsCompletePayment,
    ds.PatientId AS Id, 
    ds.PatientName AS Name, 
    ds.PatientLastName AS LastName, 
    ds.NationalCode, 
    ds.Mobile,
    ds.ClinicId AS Id, 
    ds.ClinicName AS Name,
    ds.DoctorId AS Id, 
    ds.DoctorName AS Name,
    ds.PersonelId AS Id,
    ds.UserId AS Id, 
    ds.UserName AS Name,
    ds.CheckListId AS Id, 
    ch.SurgeryId, 
    ch.FinancialWithdrawal, 
    ch.SubmittingTestResult, 
    ch.ConfirmingTestResult, 
    ch.CTScan, 
    ch.Sonography, 
    ch.Radiology, 
    ch.ConsultantForm, 
    ch.SurgicalConsentForm
FROM DistinctSurgeries ds
LEFT JOIN AkSurgeryCheckList ch ON ch.Id = ds.CheckListId
ORDER BY ds.CreatedAt DESC
OFFSET @Skip ROWS
FETCH NEXT @Take ROWS ONLY;

";

            // The map attaches the seven split objects to the surgery, setting User only when a
            // personnel row exists. DistinctBy keeps the first row per Id. Row counts from 1
            // within the returned page and ignores Skip, so with Skip 20 the first item still gets
            // Row 1.
            return (await connection.QueryAsync<AkSurgery, AkPatients, AkClinics, AkDoctors, AkPersonels, MainUsers, AkSurgeryCheckList, AkSurgery>
                (get, (s, p, c, d, per, u, ch) => { s.Patient = p; s.Clinic = c; s.Doctor = d; s.Personel = per; if (per != null) per.User = u; s.SurgeryCheckList = ch; return s; }, req))
                .DistinctBy(a => a.Id).Select((a, i) => new SurgeryDto() { Surgery = a, Row = i + 1 }).ToList();
        }

        public async Task<SurgeryDto> GetFullSurgery(int surgeryId)
        {
            // Loads the surgery with its patient, services and sections, checklist, receives with
            // users, pre-surgery tasks and doctor services, all in one query. It returns null when
            // the id is not found.
            return await context.AkSurgery.Where(a => a.Id == surgeryId)
                .Include(a => a.Patient)
                .Include(a => a.Personel)
                .Include(a => a.SurgeryServices).ThenInclude(a => a.Service).ThenInclude(a => a.Section)
                .Include(a => a.SurgeryCheckList)
                .Include(a => a.SurgeryReceives).ThenInclude(a => a.User)
                .Include(a => a.PreSurgeryTasks).ThenInclude(a => a.Counter)
                .Include(a => a.Doctor).ThenInclude(a => a.DoctorServices)
                .Select(a => new SurgeryDto() { Surgery = a })
                .FirstOrDefaultAsync();
        }

        public async Task<AkSurgery> GetSurgery(int refSurgeryId)
        {
            // A lighter load holding only the services with their service rows and the doctor.
            return await context.Set<AkSurgery>().Where(a => a.Id == refSurgeryId)
                .Include(a => a.SurgeryServices).ThenInclude(a => a.Service)
                .Include(a => a.Doctor)
                .FirstOrDefaultAsync();
        }

        public async Task<AkSurgeryReport> GetSurgeryReport(int surgeryId)
        {
            // Returns the first report stored for the surgery, or null when it has none.
            return await context.Set<AkSurgeryReport>().Where(a => a.SurgeryId == surgeryId).FirstOrDefaultAsync();
        }

        public async Task<TurnDto> GetTurn(int turnId)
        {
            // AsSplitQuery sends separate SQL for the included collections, so services, receives
            // and descs do not multiply each other's rows in a single join.
            return await context.Set<AkTurns>().Where(a => a.Id == turnId)
                .Include(a => a.Services).ThenInclude(a => a.Service).ThenInclude(a => a.Section)
                .Include(a => a.Receives).ThenInclude(a => a.User)
                .Include(a => a.Doctor)
                .Include(a => a.Patient)
                .Include(a => a.Descs)
                .Select(a => new TurnDto() { Turn = a })
                .AsSplitQuery()
                .FirstOrDefaultAsync();
        }

    }
}
