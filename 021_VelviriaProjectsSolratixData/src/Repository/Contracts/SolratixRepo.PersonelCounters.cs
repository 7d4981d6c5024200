/*
 * Loads turn reports with their items and each item's turn details (doctor, services with section,
 * patient, receives), plus the manager's user, filtered by a find request. The manager flag picks
 * one of two filter sets, both loaded through Entity Framework Core as a split query. After
 * loading, rows are numbered in memory, so the numbers follow the order the database returned.
 */
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Helpers;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Models.Enums.Solratix;
using Dapper;
using Microsoft.EntityFrameworkCore;
using static Dapper.SqlMapper;
using System.Threading.Tasks;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts
{
    public partial class SolratixRepo : ISolratixRepo
    {
        /// <summary>
        /// Each report gets Row = its 1-based position in the result, and each item gets Row = its
        /// 1-based position within its own report. For example, the third item of the second report
        /// gets Row 3 inside a report with Row 2. No OrderBy is applied, so this numbering is not
        /// tied to date or id.
        /// </summary>
        public async Task<IEnumerable<PersonelCounterDto>> GetPersonelCounterAsync(CounterFindRequest req)
        {
            // Assigned in both branches below, so it is always set before the return.
            List<PersonelCounterDto> search;

            // Only an explicit true takes the manager branch; null or false falls through to the
            // counter branch.
            if(req.FromManagers == true)
            {
                // PersonelId is optional here. A report passes if its ManagerId equals
                // req.ManagerId, or if it has status None while the Status filter is null or None.
                // So with Status null, unassigned None reports from any manager are included. Date
                // bounds compare calendar days only, so both ends are inclusive of the whole day.
                // AsSplitQuery loads each included collection in its own SQL query instead of one
                // wide join.
                search = (await context.AkTurnReports
                        .Where(a => (req.PersonelId == null || a.CounterId == req.PersonelId)
                        && (req.FromTime == null || a.Date.Date >= req.FromTime.GetValueOrDefault().Date)
                        && (req.UntilTime == null || a.Date.Date <= req.UntilTime.GetValueOrDefault().Date)
                        && (req.Status == null || a.ReportStatus == req.Status)
                        && (a.ManagerId == req.ManagerId ||
                        ((req.Status == null || req.Status == AkReportStatuses.None) &&
                        a.ReportStatus == AkReportStatuses.None)))
                        .Include(a => a.ReportItems).ThenInclude(a => a.Turn)
                        .ThenInclude(a => a.Doctor)
                        .Include(a => a.ReportItems)
                        .ThenInclude(a => a.Turn).ThenInclude(a => a.Services)
                        .ThenInclude(a => a.Service).ThenInclude(a => a.Section)
                        .Include(a => a.ReportItems).ThenInclude(a => a.Turn)
                        .ThenInclude(a => a.Patient)
                        .Include(a => a.ReportItems).ThenInclude(a => a.Turn)
                        .ThenInclude(a => a.Receives)
                        .Include(a => a.Manager).ThenInclude(a => a.User)
                        .Include(a => a.ReportItems).ThenInclude(a => a.Turn)
                        .ThenInclude(a => a.Receives)
                        .Select(a => new PersonelCounterDto
                        {
                            Report = a,
                            Items = a.ReportItems.Select(a => new PersonelCounterItemDto
                            {
                                ReportItem = a
                            }).ToList()
                        })
                        .AsSplitQuery().ToListAsync())
                        .Select((a, i) => new PersonelCounterDto
                        {
                            Items = a.Items.Select((x, c) => new PersonelCounterItemDto
                            {
                                ReportItem = x.ReportItem,
                                Row = c + 1
                            }).ToList(),
                            Report = a.Report,
                            Row = i + 1
                        }).ToList();
            }
            else
            {
                // Here CounterId must equal req.PersonelId, and ManagerId is only an optional
                // filter. The other includes, the date and status filters, and the row numbering
                // match the manager branch.
                search = (await context.AkTurnReports
                        .Where(a => a.CounterId == req.PersonelId
                        && (req.FromTime == null || a.Date.Date >= req.FromTime.GetValueOrDefault().Date)
                        && (req.UntilTime == null || a.Date.Date <= req.UntilTime.GetValueOrDefault().Date)
                        && (req.Status == null || a.ReportStatus == req.Status)
                        && (req.ManagerId == null || a.ManagerId == req.ManagerId))
                        .Include(a => a.ReportItems).ThenInclude(a => a.Turn)
                        .ThenInclude(a => a.Doctor)
                        .Include(a => a.ReportItems)
                        .ThenInclude(a => a.Turn).ThenInclude(a => a.Services)
                        .ThenInclude(a => a.Service).ThenInclude(a => a.Section)
                        .Include(a => a.ReportItems).ThenInclude(a => a.Turn)
                        .ThenInclude(a => a.Patient)
                        .Include(a => a.Manager).ThenInclude(a => a.User)
                        .Include(a => a.ReportItems).ThenInclude(a => a.Turn)
                        .ThenInclude(a => a.Receives)
                        .Select(a => new PersonelCounterDto
                        {
                            Report = a,
                            Items = a.ReportItems.Select(a => new PersonelCounterItemDto
                            {
                                ReportItem = a
                            }).ToList()
                        })
                        .AsSplitQuery().ToListAsync())
                        .Select((a, i) => new PersonelCounterDto
                        {
                            Items = a.Items.Select((x, c) => new PersonelCounterItemDto
                            {
                                ReportItem = x.ReportItem,
                                Row = c + 1
                            }).ToList(),
                            Report = a.Report,
                            Row = i + 1
                        }).ToList();
            }

            // An empty list, not null, is returned when no report matches.
            return search;
        }
    }
}
