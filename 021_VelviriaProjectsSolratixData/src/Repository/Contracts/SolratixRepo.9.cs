using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.Json;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Data.Repository;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers;
using Dapper;
using Velviria.Projects.Solratix.Models.Dtos;
using Velviria.Libs.Data.Repository.Filter;
using Velviria.Libs.Data.Repository.Filter.Conditions;
using Microsoft.EntityFrameworkCore;
using AkLeaveCalenders = Velviria.Models.Entities.AkLeaveCalenders;
using System.Linq.Expressions;
using Velviria.Libs.Data.Repository.Filter.Conditions.Options;
using Velviria.Libs.Data.Repository.Filter.Conditions.Conjunctions;
using Velviria.Projects.Solratix.Data.Dtos;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts;

public partial class SolratixRepo : ISolratixRepo
{
    /// <summary>
    /// Counts non-deleted receives (istatus 9 excluded) per month and turn within the date range; a
    /// filter id of 0 means "any", because the CASE turns both sides into 0.
    /// </summary>
    public async Task<IEnumerable<PersonelCounterDto>> CalcShifts(CounterFindRequest req)
    {
        string qry = @"select turnId as TurnId,
                    DATENAME(MONTH, [Date]) AS [Monthname], 
                    Datepart(month, Date) as [Month], 
                    Count(*) as Counter from Lvl0_Solratix.ak.TurnReceives
                    where istatus<>9
                    and Date between @start and @end
                    and ((
                 (Case when @personelId=0 then 0 else personelid end) = @personelId
                   and (Case when @typeId=0 then 0 else refTurnTypeId end) = @typeId
                   and (Case when @turnId=0 then 0 else turnId end) = @turnId)

                   or (
                 (Case when @personelId=0 then 0 else personelid end) = @personelId
                 and 
                 (Case when @turnId=0 then 0 else turnId end) = @turnId AND isPaid=1)

                   or ((Case when (@typeId=0) then 0 else refTurnTypeId end)=@typeId 
                   and 
                   (Case when @turnId=0 then 0 else turnId end) = @turnId
                   and
                   istatus=3)
                   )
                   group by DATENAME(MONTH, [Date]), Datepart(month, Date), turnid;  
                    ";


        // The end bound moves to the last second of the previous day and the start to the first
        // second of its day, so the BETWEEN range is inclusive on both ends in local time.
        if (req.end != null) req.end = req.end.Value.ToLocalTime().LastSecondPrevDay();
        if (req.start != null) req.start = req.start.Value.ToLocalTime().FirstZeroSecond();


        // Dapper runs on its own SqlConnection built from the EF connection string, so it takes no
        // part in any EF transaction.
        using var conn = new SqlConnection(context.Database.GetDbConnection().ConnectionString);
        // The request object itself supplies @start, @end, @personelId, @typeId and @turnId, so
        // its property names must match those parameters.
        var res = await conn.QueryAsync<PersonelCounterDto>(qry, req);
        return res;
    }

    /// <summary>
    /// Counts per month for one section; rows with type ids 62 to 65 are left out of the count.
    /// </summary>
    public async Task<IEnumerable<SurgeryCounterDto>> SurgeriesCounter(CounterFindRequest req)
    {
        string qry = @"select turnId as TurnId,
                    DATENAME(MONTH, [Date]) AS [MonthName], 
                    Datepart(month, Date) as [Month], 
                    Count(*) as Counter from Lvl0_Solratix.ak.TurnReceives
                    where istatus<>9
                    and Date between @start and @end
                    and sectionId = @categoryId
                    AND refTurnTypeId NOT IN (62,63,64,65)" +
                    "group by DATENAME(MONTH, [Date]), Datepart(month, Date), turnid;";

        if (req.end != null) req.end = req.end.Value.ToLocalTime().LastSecondPrevDay();
        if (req.start != null) req.start = req.start.Value.ToLocalTime().FirstZeroSecond();

        using var conn = new SqlConnection(context.Database.GetDbConnection().ConnectionString);
        var res = await conn.QueryAsync<SurgeryCounterDto>(qry, req);
        return res;
    }

    public async Task<List<TurnDto>> SetPrice(IEnumerable<TurnDto> turns)
    {
        var turnIds = turns.Select(turn => turn.Turn.Id).ToList();

        var list =
            await context.Set<AkTurns>()
                .Where(a => turnIds.Contains(a.Id))
                .Include(a => a.Services)
                .Include(a => a.Receives).ToListAsync();

        foreach (var item in turns)
        {
            var turn = list.FirstOrDefault(a => a.Id == item.Turn.Id);

            var turnServiceData = turn?.Services?.ToList();

            if (turnServiceData != null)
            {
                foreach (var service in item.Turn.Services)
                {
                    // First throws when a service on the incoming turn has no stored row with the
                    // same ServiceId.
                    service.Price = turnServiceData.First(a => a.ServiceId == service.Service.Id).Price;
                }
            }

            // Receives becomes null when the turn is not in the database, replacing whatever the
            // caller sent.
            item.Turn.Receives = list.FirstOrDefault(a => a.Id == item.Turn.Id)?.Receives?.ToList();
        }

        return turns.ToList();
    }

    public async Task<List<AkServiceSections>> GetServiceCategories(AkCategories? category)
    {
        // A null category returns every section together with its services.
        var res = await context.Set<AkServiceSections>()
            .Where(a => category == null || a.Category == category)
            .Include(a => a.Services)
            .AsSplitQuery()
            .ToListAsync();

        return res;
    }

    /// <summary>
    /// A null category returns every service.
    /// </summary>
    public async Task<List<AkServices>> FindServices(AkCategories? category)
    {
        var res = await context.AkServices
                   .Where(a => category == null || a.Section.Category == category)
                   .Include(a => a.Section)
                   .ToListAsync()
               ?? Enumerable.Empty<AkServices>().ToList();
        return res;
    }

    public async Task<Dictionary<string, string>> GetMobileNationalCodes()
    {
        var result = await context.Set<AkPatients>()
            .Where(a => !string.IsNullOrEmpty(a.Mobile) && !string.IsNullOrEmpty(a.NationalCode))
            .Select(a => new { a.Mobile, a.NationalCode })
            .Distinct()
            .AsNoTracking()
            .ToListAsync();

        // When one mobile number has several national codes, DistinctBy keeps only the first one
        // returned, so ToDictionary never sees a duplicate key.
        var data = result
            .DistinctBy(a => a.Mobile)
            .ToDictionary(a => a.Mobile, a => a.NationalCode);

        return data;
    }

    public async Task<List<PatientReceiveDto>> PatientReceive(int patientId)
    {
        var data = await context.Set<AkTurnReceives>()
            .Where(a => (a.TurnStatus == AkTurnStatuses.InService
                        || a.TurnStatus == AkTurnStatuses.Done
                        || a.TurnStatus == AkTurnStatuses.Removed
                        || a.TurnStatus == AkTurnStatuses.Reserved
                        || a.TurnStatus == AkTurnStatuses.ReserveCanceled)
                        && a.RefPatientId == patientId)

            .Select(a => new PatientReceiveDto
            {
                TurnId = a.TurnId,
                AppointmentDate = a.Date
            })
            .AsNoTracking()
            .ToListAsync();

        foreach (var item in data)
        {
            // Runs one query per appointment, awaited in sequence, because a DbContext cannot run
            // two queries at once.
            item.IsDone = await IsSurgeryDone(item.TurnId);
        }

        return data;
    }

    /// <summary>
    /// The latest turn for the surgery decides the text; with no matching turn the text is the
    /// in-progress one.
    /// </summary>
    private async Task<string?> IsSurgeryDone(int surgeryId)
    {
        var res = await context.Set<AkTurns>()
            .Where(a => a.RefSurgeryId == surgeryId)
            .OrderByDescending(a => a.Date)
            .FirstOrDefaultAsync();

        return res is { TurnStatus: AkTurnStatuses.Done } ? "انجام شده" : "در حال انجام";
    }
}
