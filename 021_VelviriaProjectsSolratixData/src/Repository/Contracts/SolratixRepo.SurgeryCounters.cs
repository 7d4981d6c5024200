/*
 * Lists surgery counters that match a find request, with each counter's items, their pre-surgery
 * task, surgery, patient and doctor, and its manager's user loaded through a split query. The
 * request takes one of two filter paths, one for managers and one for staff. Both paths share
 * optional inclusive date bounds and status filters, and they number the results after loading.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Dapper;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts
{
    public partial class SolratixRepo : ISolratixRepo
    {
        public async Task<IEnumerable<SurgeryCounterDto>>  CounterList(CounterFindRequest req)
        {
            // Only a true FromManagers takes the manager path; null and false both fall to the
            // staff path.
            if (req.FromManagers == true)
            {
                // PersonelId is optional here. A counter passes if its manager matches, or if no
                // status filter is given and the counter's status is Sent, whatever its manager.
                // Dates compare by calendar day only, with both bounds inclusive. Row is set in
                // memory after loading and follows list order: three results get Row 1, 2 and 3.
                return (await context.AkSurgeryCounters.Where((a) => 
                (req.PersonelId == null || a.CounterId == req.PersonelId)
                && (req.FromTime == null || a.Date.Date >= req.FromTime.GetValueOrDefault().Date) 
                && (req.UntilTime == null ||  a.Date.Date <= req.UntilTime.GetValueOrDefault().Date)
                && (req.Status == null || a.CounterStatus == req.Status)
                &&(a.ManagerId == req.ManagerId ||  (req.Status == null && a.CounterStatus == AkReportStatuses.Sent)))
                .Include((a) => a.CounterItems)
                .ThenInclude((a) => a.PreSurgeryTask)
                .ThenInclude((a) => a.Surgery)
                .ThenInclude((a) => a.Patient)
                .Include((a) => a.CounterItems)
                .ThenInclude((a) => a.PreSurgeryTask)
                .ThenInclude((a) => a.Surgery)
                .ThenInclude((a) => a.Doctor)
                .Include((a) => a.Manager).ThenInclude((a) => a.User)
                .Select((a) => new SurgeryCounterDto { Counter = a })
                .AsSplitQuery()
                .ToListAsync())
                .Select((a, i) => new SurgeryCounterDto { Counter = a.Counter, Row = i + 1 })
                .ToList();
            }
            else
            {
                // Staff path: CounterId must equal PersonelId, and here ManagerId is the optional
                // filter.
                return (await context.AkSurgeryCounters.Where((a) =>
                 a.CounterId == req.PersonelId
                && (req.FromTime == null || a.Date.Date >= req.FromTime.GetValueOrDefault().Date)
                && (req.UntilTime == null || a.Date.Date <= req.UntilTime.GetValueOrDefault().Date)
                && (req.Status == null || a.CounterStatus == req.Status)
                && (req.ManagerId == null || a.ManagerId == req.ManagerId))
                .Include((a) => a.CounterItems)
                .ThenInclude((a) => a.PreSurgeryTask)
                .ThenInclude((a) => a.Surgery)
                .ThenInclude((a) => a.Patient)
                .Include((a) => a.CounterItems)
                .ThenInclude((a) => a.PreSurgeryTask)
                .ThenInclude((a) => a.Surgery)
                .ThenInclude((a) => a.Doctor)
                .Include((a) => a.Manager).ThenInclude((a) => a.User)
                .Select((a) => new SurgeryCounterDto { Counter = a })
                .AsSplitQuery()
                .ToListAsync())
                .Select((a, i) => new SurgeryCounterDto { Counter = a.Counter, Row = i + 1 })
                .ToList();
            }
    }
    }
}
