/*
 * Read-only lookup queries over the shared EF Core `context` fetch turns, permission groups,
 * personnel, positions, check lists, pre-surgery tasks, service sections and components, and skin
 * consumes. Several queries wrap each entity in a DTO and give it a 1-based `Row` number in result
 * order. No method writes, and none depends on another being called first.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Projects.Solratix.Data.Dtos;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts
{
    public partial class SolratixRepo : ISolratixRepo
    {
        /// <summary>
        /// Loads a patient's turns with doctor, services (down to their section) and receives (with
        /// user). `AsSplitQuery` fetches these collections in separate SQL queries rather than one
        /// wide join.
        /// </summary>
        public async Task<IEnumerable<TurnDto>> GetPatientTurns(int id)
        {
            var res = await context.Set<AkTurns>().Where(a => a.PatientId == id)
                .Include(a => a.Doctor).Include(a => a.Services).ThenInclude(a => a.Service).ThenInclude(a => a.Section)
                .Include(a => a.Receives).ThenInclude(a => a.User)
                .Select(a => new TurnDto
                {
                    Turn = a
                }).AsSplitQuery().ToListAsync();
            // Numbers rows by list position, so three turns get rows 1, 2 and 3; `IndexOf` scans
            // the list for each element.
            res.ForEach(a => a.Row = res.IndexOf(a) + 1);
            return res;
        }

        public async Task<List<PermissionGroupDto>> GetPermissionGroups()
        {
            return await context.Set<AkPermissionGroups>().Select(a => new PermissionGroupDto
            {
                PermissionGroup = a
            }).ToListAsync();
        }

        public async Task<IEnumerable<PersonelDto>> GetPersonel()
        {
            return await context.AkPersonels.Include(a => a.Position).Include(a => a.PermissionGroup)
                .Include(a => a.User)
                .Select(a => new PersonelDto
                {
                    Person = a
                }).ToListAsync();
        }
 /// <summary>
        ///     Gets Personel by userId.
        /// </summary>
        /// <param name="userId">User unique id.</param>
        /// <returns>Returns Personel or NULL.</returns>
        public async Task<AkPersonels?> GetPersonel(int userId)
        {
            // Returns the first personnel row whose `UserId` matches, with its permission group,
            // or null if none matches.
            return await context.Set<AkPersonels>().Include(a => a.PermissionGroup).FirstOrDefaultAsync(a => a.UserId == userId);
        }

        /// <summary>
        ///     Gets Position by unit and name.
        /// </summary>
        public async Task<AkPositions?> GetPosition(AkUnits unit,string position)
        {
            // Both the stored name and the argument are trimmed before comparing, so " Nurse "
            // matches "Nurse" within the given unit.
            return await context.Set<AkPositions>().FirstOrDefaultAsync(a=>a.Unit ==unit && a.Name.Trim() == position.Trim());
        }
        /// <summary>
        ///     Gets all Positions.
        /// </summary>
        public async Task<List<AkPositions>> GetPositions()
        {
            return await context.Set<AkPositions>().ToListAsync();
        }

        public async Task<AkPostupCheckList?> GetPostupCheckList(int turnId)
        {
            // Returns the first check list for the turn, or null.
            return await context.Set<AkPostupCheckList>().FirstOrDefaultAsync(a => a.TurnId == turnId);
        }

        public async Task<List<PostUpDto>> GetPostUpDetails(int surgeryId)
        {
            // Post-ups are turns that point back to the surgery through `RefSurgeryId`.
            var res = await context.Set<AkTurns>()
                .Where(a => a.RefSurgeryId == surgeryId)
                .Include(a => a.PostupCheckList)
                .Select(a => new PostUpDto { PostUp = a }).ToListAsync();
            // Same 1-based numbering as patient turns.
            res.ForEach(a => a.Row = res.IndexOf(a) + 1);
            return res;
        }

        public async Task<List<TurnDto>> GetPostUps(int surgeryId)
        {
            return await context.Set<AkTurns>().Where(a => a.RefSurgeryId == surgeryId)
                .Select(a => new TurnDto { Turn=a })
                .ToListAsync();
        }

        public async Task<List<AkPreSurgeryTasks>> GetPreSurgeryReceives(int surgeryId)
        {
            // Keeps only confirmed tasks for the surgery and leaves out final-payment tasks.
            return await context.Set<AkPreSurgeryTasks>()
                .Where(a=>a.SurgeryId == surgeryId && a.TaskType != PreSurgeryTaskTypes.FinalPayment && a.Status == PreSurgeryTaskStatuses.Confirmed).ToListAsync();
        }

        public async Task<List<PreSurgeryTaskDto>> GetPreSurgeryTasks(PreSurgeryFindRequest req)
        {
            // Matches on the calendar day of `PaymentDate` and on task type, and keeps tasks not
            // yet tied to a counter item; `req.Date` must have a value. Row numbers come from the
            // in-memory `Select` index after loading, so rows run 1 to n.
            return (await context.Set<AkPreSurgeryTasks>().Where(a => a.PaymentDate.Value.Date == req.Date.Value.Date && a.TaskType == req.TaskType && a.SurgeryCounterItem == null)
                .Include(a => a.Surgery).ThenInclude(a => a.Patient).Include(a => a.Surgery).ThenInclude(a => a.Doctor)
                .Include(a=>a.SurgeryCounterItem)
                .ToListAsync()).Select((a, i) => new PreSurgeryTaskDto{PreSurgeryTask=a,Row = i + 1}).ToList();
        }

        public async Task<List<AkServiceSections>> GetSections()
        {
            return await context.Set<AkServiceSections>().ToListAsync();
        }

        public async Task<List<AkServiceComponents>> GetServiceComponents(IEnumerable<int> serviceIds)
        {
            // `Contains` becomes an SQL IN list; an empty `serviceIds` yields an empty result.
            return await context.AkServiceComponents.Where(a=>serviceIds.Contains(a.ServiceId))
                .Include(a=>a.Service).Include(a=>a.Product).ToListAsync();
        }

        public async Task<List<AkSkinTurnConsumes>> GetSkinConsumes(int id)
        {
            // Returns every consume recorded for the given turn id.
            return await context.AkSkinTurnConsumes.Where(a=>a.TurnId==id).ToListAsync();

        }
    }
}
