/*
 * Reads clinic data through the EF Core context: doctors with their schedules and services,
 * holidays, patients found by mobile, by national code or by a filtered page, and a patient's
 * surgeries. Each query wraps the entity in a DTO whose single assigned property holds that entity
 * together with its loaded navigations. The GetLatest methods compute the next UId for their
 * table.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Projects.Solratix.Data.Dtos;
using Microsoft.EntityFrameworkCore;


namespace Velviria.Projects.Solratix.Data.Repository.Contracts
{
    public partial class SolratixRepo : ISolratixRepo
    {
        /// <summary>
        /// Loads every doctor with schedules and services, and each service with its section; there
        /// is no filter, so the whole table is returned.
        /// </summary>
        public async Task<IEnumerable<DoctorDto>> GetFullDoctors()
        {
            return await context.Set<AkDoctors>()
                .Include(a => a.DoctorSchedules)
                .Include(a => a.DoctorServices)
                .ThenInclude(a => a.Service)
                .ThenInclude(a => a.Section)
                .Select(a => new DoctorDto
                {
                    Doctor = a
                })
                .ToListAsync();
        }

        public async Task<IEnumerable<HolidayDto>> GetHolidays()
        {
            return await context.Set<AkHolidays>()
                .Select(a => new HolidayDto { Holiday = a })
                .ToListAsync();
        }

        /// <summary>
        /// Takes the highest clinic UId and adds one: with UIds 4 and 9 it returns 10, and with no
        /// clinics FirstOrDefaultAsync yields 0, so it returns 1.
        /// </summary>
        public async Task<int> GetLatestClinicUId()
        {
            return (await context.Set<AkClinics>().OrderByDescending(a => a.UId).Select(a => a.UId)
                .FirstOrDefaultAsync()) + 1;
        }

        public async Task<int> GetLatestDoctorUId()
        {
            return (await context.Set<AkDoctors>().OrderByDescending(a => a.UId).Select(a => a.UId)
                .FirstOrDefaultAsync()) + 1;
        }

        public async Task<int> GetLatestPatientUId()
        {
            return (await context.Set<AkPatients>().OrderByDescending(a => a.UId).Select(a => a.UId)
                .FirstOrDefaultAsync()) + 1;
        }

        public async Task<int> GetLatestPersonelUId()
        {
            return (await context.Set<AkPersonels>().OrderByDescending(a => a.UId).Select(a => a.UId)
                .FirstOrDefaultAsync()) + 1;
        }

        public async Task<int> GetLatestServiceUId()
        {
            return (await context.Set<AkServices>().OrderByDescending(a => a.UId).Select(a => a.UId)
                .FirstOrDefaultAsync()) + 1;
        }

        /// <summary>
        /// Both sides are trimmed and lowercased. A stored mobile starting with "0" is compared
        /// with the argument as given; any other stored mobile is compared with the argument minus
        /// its first character, so stored "9121234567" matches argument "09121234567". AsSplitQuery
        /// loads the two Turns branches in separate queries, and null comes back when nothing
        /// matches.
        /// </summary>
        public async Task<PatientDto?> GetPatientByMobile(string patientMobile)
             => (await context.Set<AkPatients>()
                 .Where(a => a.Mobile.StartsWith("0") ? 
                 (a.Mobile.Trim().ToLower() == patientMobile.Trim().ToLower()): 
                 (a.Mobile.Trim().ToLower() == patientMobile.Substring(1).Trim().ToLower()))
                 .Include(a => a.Turns)
                 .ThenInclude(a => a.Descs)
                 .ThenInclude(a => a.User)
                 .Include(a => a.Turns)
                 .ThenInclude(a => a.Services)
                 .ThenInclude(a => a.Service)
                 .ThenInclude(a => a.Section)
                 .Select(a => new PatientDto
                 {
                     Patient = a
                 })
                 .AsSplitQuery()
                 .FirstOrDefaultAsync());
        /// <summary>
        /// Same include graph as the mobile lookup; the national code is matched after trimming and
        /// lowercasing both sides, and the first match or null is returned.
        /// </summary>
        public async Task<PatientDto?> GetPatientByNationalCode(string patientNationalCode)
             => (await context.Set<AkPatients>()
                 .Where(a =>
                 (a.NationalCode.Trim().ToLower() == patientNationalCode.Trim().ToLower()))
                 .Include(a => a.Turns)
                 .ThenInclude(a => a.Descs)
                 .ThenInclude(a => a.User)
                 .Include(a => a.Turns)
                 .ThenInclude(a => a.Services)
                 .ThenInclude(a => a.Service)
                 .ThenInclude(a => a.Section)
                 .Select(a => new PatientDto
                 {
                     Patient = a
                 })
                 .AsSplitQuery()
                 .FirstOrDefaultAsync());

        /// <summary>
        /// Each filter applies only when its request field is set, and string fields match as
        /// substrings. Phone is also skipped when it is only whitespace, while the other strings
        /// are skipped only when null or empty. Results are newest first by CreatedAt; Skip 20 with
        /// Take 10 gives the 21st to 30th, and leaving both unset returns every match.
        /// </summary>
        public async Task<IEnumerable<PatientDto>> GetPatients(
            PatientFindRequest req)
             => await context.Set<AkPatients>()
             .Where(a =>
             (
             (string.IsNullOrEmpty(req.Mobile) || a.Mobile.Contains(req.Mobile)) &&
             (string.IsNullOrEmpty(req.Name) || a.Name.Contains(req.Name)) &&
             (string.IsNullOrWhiteSpace(req.Phone) || a.Phone.Contains(req.Phone)) &&
             (string.IsNullOrEmpty(req.NationalCode) || a.NationalCode.Contains(req.NationalCode)) &&
             (!req.UId.HasValue || a.UId == req.UId)
             ))
                 .Include(a => a.Attachments)
                 .OrderByDescending(a => a.CreatedAt)
                 .Skip(req.Skip ?? 0)
                 .Take(req.Take ?? int.MaxValue)
                 .Select(a => new PatientDto
                 {
                     Patient = a

                 })
                 .AsSplitQuery()
                 .ToListAsync();

        /// <summary>
        /// Loads the patient's surgeries with their services and sections, and their receives with
        /// the receiving user.
        /// </summary>
        public async Task<IEnumerable<SurgeryDto>> GetPatientSurgeries(int id)
        {
            var res = await context.Set<AkSurgery>()
                .Where(a => a.PatientId == id)
                .Include(a => a.SurgeryServices)
                .ThenInclude(a => a.Service)
                .ThenInclude(a => a.Section)
                .Include(a => a.SurgeryReceives)
                .ThenInclude(a => a.User)
                .Select(a => new SurgeryDto
                {
                    Surgery = a
                })
                .ToListAsync();

            // Numbers rows from 1 in the order the query returned them, so three surgeries get
            // rows 1, 2 and 3.
            res.ForEach(a => a.Row = res.IndexOf(a) + 1);

            return res ?? Enumerable.Empty<SurgeryDto>().ToList();
        }
    }
}
