/*
 * Reads turn, service and patient data through the EF Core context and shapes it for callers.
 * SetPrice fills incoming turn DTOs with stored service prices and receives, the two category
 * methods filter by an optional category, and the remaining methods build a
 * mobile-to-national-code map and a two-value status text for a surgery.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.Json;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers;
using Dapper;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using Velviria.Projects.Solratix.Data.Dtos;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts;

public partial class SolratixRepo : ISolratixRepo
{
    public async Task<List<TurnDto>> SetPrice(IEnumerable<TurnDto> turns)
    {
        // The ids let a single query load every matching turn together with its services and
        // receives.
        var turnIds = turns.Select(turn => turn.Turn.Id).ToList();

        var list =
            await context.Set<AkTurns>()
                .Where(a => turnIds.Contains(a.Id))
                .Include(a => a.Services)
                .Include(a => a.Receives).ToListAsync();

        foreach (var item in turns)
        {
            // When the id was not loaded, turn is null and the DTO's prices are left as they were.
            var turn = list.FirstOrDefault(a => a.Id == item.Turn.Id);

            var turnServiceData = turn?.Services?.ToList();

            if (turnServiceData != null)
            {
                foreach (var service in item.Turn.Services)
                {
                    // First throws when a DTO service has no stored row with the same ServiceId.
                    service.Price = turnServiceData.First(a => a.ServiceId == service.Service.Id).Price;
                }
            }

            // A turn that was not loaded sets Receives to null.
            item.Turn.Receives = list.FirstOrDefault(a => a.Id == item.Turn.Id)?.Receives?.ToList();
        }

        return turns.ToList();
    }

    public async Task<List<AkServiceSections>> GetServiceCategories(AkCategories? category)
    {
        // A null category skips the filter and returns all sections; AsSplitQuery loads their
        // services in a separate query.
        return await context.Set<AkServiceSections>()
            .Where(a => category == null || a.Category == category)
            .Include(a => a.Services)
            .AsSplitQuery()
            .ToListAsync();
    }

    public async Task<List<AkServices>> FindServices(AkCategories? category)
    {
        return await context.AkServices
                   .Where(a => category == null || a.Section.Category == category)
                   .Include(a => a.Section)
                   .ToListAsync()
               ?? Enumerable.Empty<AkServices>().ToList();
    }

    public async Task<Dictionary<string, string>> GetMobileNationalCodes()
    {
        var result = await context.Set<AkPatients>()
            .Where(a => !string.IsNullOrEmpty(a.Mobile) && !string.IsNullOrEmpty(a.NationalCode))
            .Select(a => new { a.Mobile, a.NationalCode })
            .Distinct()
            .AsNoTracking()
            .ToListAsync();

        // One mobile can have several national codes, so only the first pair per mobile is kept so
        // ToDictionary does not hit a duplicate key; for example, (m1, A) and (m1, B) give {m1:
        // A}.
        return result
            .DistinctBy(a => a.Mobile)
            .ToDictionary(a => a.Mobile, a => a.NationalCode);
    }

    private async Task<string?> GetLatestPostupStatus(int surgeryId)
    {
        var res = await context.Set<AkTurns>()
            .Where(a => a.RefSurgeryId == surgeryId)
            .OrderByDescending(a => a.Date)
            .FirstOrDefaultAsync();

        // Returns the first text only when the turn with the latest Date is Done, and the second
        // text when it is not done or no turn exists.
        return res is { TurnStatus: AkTurnStatuses.Done } ? "انجام شده" : "در حال انجام";
    }
}
