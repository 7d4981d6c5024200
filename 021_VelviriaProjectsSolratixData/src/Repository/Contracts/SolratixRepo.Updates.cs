/*
 * Saves and reads patient, staff, service, turn and surgery records. Write methods take an entity,
 * mark it on the shared Entity Framework context with Add, Update or Remove, and commit at once
 * with SaveChangesAsync, so each call is its own save. The Has… queries report whether a row is
 * still referenced by other tables, so a caller can check them before the matching Remove method.
 * Most reads go through LINQ on the context. The patient search list uses raw SQL through Dapper
 * on the connection field. SendCounterTurns loads turns by id, stamps the current user and time on
 * them, and sets them to waiting.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velviria.Models.Helpers;
using Dapper;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts
{
    public partial class SolratixRepo : ISolratixRepo
    {
        #region Actions
        public async Task<AkSurgeryReport> UpdateOrInsertSurgeryReport(AkSurgeryReport preReport)
        {
            // An Id of 0 marks a new report, which is inserted with AddAsync. Any other Id is
            // treated as an existing row, and Update marks every property as modified. The same
            // instance is returned either way.
            if (preReport.Id == 0)
            {
                await context.Set<AkSurgeryReport>().AddAsync(preReport);
                await context.SaveChangesAsync();
            }
            else
            {
                context.Set<AkSurgeryReport>().Update(preReport);
                await context.SaveChangesAsync();
            }
            return preReport;
        }
        public async Task<AkPatients> UpdatePatient(AkPatients patient)
        {
            // Update attaches the detached patient and also attaches any entities reachable from
            // it. Reachable entities with a set key are marked Modified and those with a default
            // key are marked Added, so related objects on the patient may be written too.
            context.Update(patient);
            await context.SaveChangesAsync();

            return patient;
        }

        public async Task<AkPermissionGroups> UpdatePermissionGroup(AkPermissionGroups permissionGroup)
        {
            context.Update(permissionGroup);
            await context.SaveChangesAsync();

            return permissionGroup;
        }

        public async Task<AkPersonels> UpdatePersonel(AkPersonels editedPersonel)
        {
            context.Update(editedPersonel);
            await context.SaveChangesAsync();

            return editedPersonel;
        }

        public async Task<AkServices> UpdateService(AkServices service)
        {
            context.Update(service);
            await context.SaveChangesAsync();
            return service;
        }

        public async Task<AkSurgery> UpdateSurgery(AkSurgery surgery)
        {
            context.Update(surgery);
            await context.SaveChangesAsync();
            return surgery;
        }

        public async Task<AkSurgeryCounters> UpdateSurgeryCounter(AkSurgeryCounters counter)
        {
            context.Update(counter);
            await context.SaveChangesAsync();

            return counter;
        }

        public async Task<AkTurns> UpdateTurn(AkTurns turn)
        {
            context.Update(turn);
            await context.SaveChangesAsync();

            return turn;
        }

        public async Task UpdateTurns(IEnumerable<AkTurns> enumerable)
        {
            // All turns are marked in one call and committed by a single SaveChangesAsync, so they
            // are saved together.
            context.UpdateRange(enumerable);
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through an
        /// ISolratixRepo reference. A null request counts every patient. Otherwise each filter is
        /// skipped when its field is empty. Phone uses IsNullOrWhiteSpace, so a phone of only
        /// spaces is ignored while other fields made of spaces still filter. For example, Name
        /// "Ali" with all other fields empty counts patients whose Name contains "Ali". UId must
        /// match exactly.
        /// </summary>
        int ISolratixRepo.GetAllPatientsCount(PatientFindRequest req)
        {
            if (req == null)
            {
                return context.Set<AkPatients>().Count();
            }
            else
            {
                return context.Set<AkPatients>().Where(a =>
                    (string.IsNullOrEmpty(req.Mobile) || a.Mobile.Contains(req.Mobile))
                    && (string.IsNullOrEmpty(req.Name) || a.Name.Contains(req.Name))
                    && (string.IsNullOrWhiteSpace(req.Phone) || a.Phone.Contains(req.Phone))
                    && (string.IsNullOrEmpty(req.NationalCode) || a.NationalCode.Contains(req.NationalCode))
                    && (!req.UId.HasValue || a.UId == req.UId)
                ).Count();
            }
        }

        public async Task<bool> HasAnyPermissionGroup(int groupId)
        {
            // True when at least one personnel record still points at the group.
            return await context.Set<AkPersonels>().AnyAsync(a => a.PermissionGroupId == groupId);
        }

        public async Task RemovePermissionGroup(AkPermissionGroups group)
        {
            context.Set<AkPermissionGroups>().Remove(group);
            await context.SaveChangesAsync();
        }

        public async Task<bool> HasAnyServiceUsed(int serviceId)
        {
            // The three link tables are checked in order, and the method stops at the first hit.
            // That means one to three queries, and false only after all three find nothing.
            if (await context.Set<AkDoctorServices>().AnyAsync(a => a.ServiceId == serviceId))
                return true;
            if (await context.Set<AkTurnServices>().AnyAsync(a => a.ServiceId == serviceId))
                return true;
            if (await context.Set<AkSurgeryServices>().AnyAsync(a => a.ServiceId == serviceId))
                return true;

            return false;
        }

        public async Task RemoveService(AkServices service)
        {
            context.Set<AkServices>().Remove(service);
            await context.SaveChangesAsync();
        }

        public async Task<bool> HasDoctorUsed(int doctorId)
        {
            // A doctor counts as used when any turn references them.
            return await context.Set<AkTurns>().AnyAsync(a => a.DoctorId == doctorId);
        }

        public async Task RemoveDoctor(AkDoctors doctor)
        {
            context.Set<AkDoctors>().Remove(doctor);
            await context.SaveChangesAsync();
        }

        public async Task<bool> HasPatientTurnInDate(int patientId, DateTime date, int sectionId, int doctorId)
        {
            // Only the date part is compared, so any time on the same day matches. The turn must
            // also have at least one service whose service belongs to sectionId, so a turn with no
            // services never matches.
            return await context.Set<AkTurns>().AnyAsync(a => a.PatientId == patientId && a.DoctorId == doctorId
                    && a.Date.Date == date.Date && a.Services.Any(x => x.Service.SectionId == sectionId));
        }
        public async Task<bool> HasPatientSurgeryInDate(int patientId, DateTime dt)
        {
            return await context.Set<AkSurgery>().AnyAsync(a => a.PatientId == patientId && a.Date.Date == dt.Date);
        }
        public void CorrectTurnTypes()
        {

        }

        public async Task<AkPreSurgeryTasks> UpdatePreSurgeryTask(AkPreSurgeryTasks preSurgeryTask)
        {
            context.Set<AkPreSurgeryTasks>().Update(preSurgeryTask);
            await context.SaveChangesAsync();

            return preSurgeryTask;
        }

        public async Task<AkServiceSections> UpdateSection(AkServiceSections section)
        {
            context.Set<AkServiceSections>().Update(section);
            await context.SaveChangesAsync();

            return section;
        }

        public async Task RemoveSection(AkServiceSections section)
        {
            context.Set<AkServiceSections>().Remove(section);
            await context.SaveChangesAsync();
        }

        public async Task<Dictionary<string, string>> GetPatientMobiles()
        {
            try
            {
                // Keys are patient ids converted to strings. Mobile values are copied as stored,
                // including nulls.
                return await context.Set<AkPatients>()
                    .Select(a => new { id = a.Id, mobile = a.Mobile })
                    .ToDictionaryAsync(a => a.id.ToString(), a => a.mobile);

            }
            catch (Exception)
            {

                throw;
            }
        }

        public async Task<IEnumerable<string>> GetPatientNationalCodes()
        {
            // Distinct runs in the query, so each national code appears once, including a single
            // null if any patient lacks one.
            return await context.Set<AkPatients>().Select(a => a.NationalCode).Distinct().ToListAsync();
        }

        public async Task<PatientDto> GetPatient(int patientId)
        {
            // Returns null when no patient has this id. Otherwise the patient is wrapped in a
            // PatientDto.
            return await context.Set<AkPatients>()
                .Where(a => a.Id == patientId)
                .Include(a => a.Attachments)
                .ThenInclude(a => a.User)
                .Select(a => new PatientDto
                {
                    Patient = a
                }).FirstOrDefaultAsync();
        }

        public async Task<IEnumerable<PatientFindDto>> GetPatientsForSearch()
        {
            // The column aliases match PatientFindDto property names so Dapper can map them.
            // FullName joins Name and LastName with a space.
            var q = @"SELECT Id as PatientId, (Name + ' ' + LastName) as FullName, Mobile, NationalCode FROM AkPatients p";
            return await connection.QueryAsync<PatientFindDto>(q);
        }

        

        public async Task<bool> HasCompleteReceives(int id)
        {
            // SumAsync returns 0 for no rows, so a surgery with no services and no receipts counts
            // as complete (0 >= 0). With services priced 500 and 300 and receipts of 600, the
            // result is 600 >= 800, which is false.
            var totalPrice = await context.Set<AkSurgeryServices>().Where(a => a.SurgeryId == id).SumAsync(a => a.Price);
            var receivedPrice = await context.Set<AkSurgeryReceives>().Where(a => a.SurgeryId == id).SumAsync(a => a.Amount);

            return receivedPrice >= totalPrice;
        }

        /// <summary>
        /// Fills each turn's service prices and receipts from the database (see SetPrice), which
        /// TurnDto's totals are computed from.
        /// </summary>
        public async Task<List<TurnDto>> GetFinancialTurns(IEnumerable<TurnDto> turns) => await SetPrice(turns);

        public async Task SendCounterTurns(IEnumerable<int> turnIds)
        {
            // Ids with no matching turn are skipped without error.
            var turns = await context.Set<AkTurns>().Where(a => turnIds.Contains(a.Id)).ToListAsync();
            // The personnel record for ConstValues.User.Id becomes the counter recorded on each
            // turn.
            var counter = await GetPersonel(ConstValues.User.Id);
            turns.ForEach(a =>
            {
                // DateTime.Now is read separately for the date and for the time of day, so the two
                // values come from slightly different instants.
                a.CounterDate = DateTime.Now;
                a.CounterId = counter.Id;
                a.CounterTime = DateTime.Now.TimeOfDay;
                a.TurnMode = AkTurnModes.Waiting; // بیمار در مرحله انتظار قرار می گیرد
            });
            // The loaded turns are already tracked. UpdateRange marks every property modified, and
            // one save commits all of them.
            context.Set<AkTurns>().UpdateRange(turns);
            await context.SaveChangesAsync();
        }

        public async Task<List<AkSurgeryServices>> GetSurgeryServices(IEnumerable<int> surgeryIds)
        {
            // Each service row is loaded with its Service and that service's Section.
            return await context.Set<AkSurgeryServices>()
                .Where(a => surgeryIds.Contains(a.SurgeryId))
                .Include(a => a.Service)
                .ThenInclude(a => a.Section)
                .ToListAsync();
        }

        public async Task<List<AkSurgeryReceives>> GetSurgeryReceives(IEnumerable<int> surgeryIds)
        {
            // Each receipt is loaded with its User.
            return await context.Set<AkSurgeryReceives>()
                .Where(a => surgeryIds.Contains(a.SurgeryId))
                .Include(a => a.User)
                .ToListAsync();
        }

        public async Task<IEnumerable<SurgeryReceiveDto>> GetSurgeryReceives(int surgeryId)
        {
            var res = await context.Set<AkSurgeryReceives>().Where(a => a.SurgeryId == surgeryId).Select(a => new SurgeryReceiveDto()
            {
                Receive = a
            }).ToListAsync();

            // Row is the 1-based position in the list, so three receipts get 1, 2 and 3. The query
            // has no ordering, so the numbering follows the order the database returns.
            res.ForEach(a =>
            {
                a.Row = res.IndexOf(a) + 1;
            });

            return res;
        }

        #endregion
    }
}
