using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts
{
    public interface ISolratixRepo
    {
        #region Doctors, clinics, holidays
        Task<IEnumerable<DoctorDto>> GetFullDoctors();
        Task<List<AkDoctors>> GetDoctors();
        Task<int> GetLatestDoctorUId();
        Task<AkDoctors> InsertDoctor(AkDoctors doctor);
        Task<AkDoctors> UpdateDoctor(AkDoctors editedDoctor);
        Task<bool> HasDoctorUsed(int doctorId);
        Task RemoveDoctor(AkDoctors doctor);
        Task<List<AkClinics>> GetClinics();
        Task<int> GetLatestClinicUId();
        Task<AkClinics> InsertClinic(AkClinics clinic);
        Task<AkClinics> UpdateClinic(AkClinics clinic);
        Task<IEnumerable<HolidayDto>> GetHolidays();
        Task<AkHolidays> InsertHoliday(AkHolidays holiday);
        Task RemoveHoliday(AkHolidays holiday);
        #endregion

        #region Services and sections
        Task<List<AkServiceSections>> GetSections();
        Task<List<AkServiceSections>> GetFullSections(AkCategories? category = null);
        Task<List<AkServiceSections>> GetServiceCategories(AkCategories? category);
        Task<AkServiceSections> InsertSection(AkServiceSections section);
        Task<AkServiceSections> UpdateSection(AkServiceSections section);
        Task RemoveSection(AkServiceSections section);
        Task<List<AkServices>> GetServices(AkCategories? category = null);
        Task<List<AkServices>> FindServices(AkCategories? category);
        Task<int> GetLatestServiceUId();
        Task<AkServices> InsertService(AkServices service);
        Task<AkServices> UpdateService(AkServices service);
        Task<bool> HasAnyServiceUsed(int serviceId);
        Task RemoveService(AkServices service);
        Task<List<AkServiceComponents>> GetServiceComponents(IEnumerable<int> serviceIds);
        #endregion

        #region Personnel, positions, permission groups
        Task<IEnumerable<PersonelDto>> GetPersonel();
        Task<AkPersonels?> GetPersonel(int userId);
        Task<int> GetLatestPersonelUId();
        Task<AkPersonels> InsertPersonel(AkPersonels personel);
        Task<AkPersonels> UpdatePersonel(AkPersonels editedPersonel);
        Task<IEnumerable<MainUsers>> GetUsers();
        Task<AkPositions?> GetPosition(AkUnits unit, string position);
        Task<List<AkPositions>> GetPositions();
        Task<AkPositions> InsertPosition(AkUnits unit, string position);
        Task<List<PermissionGroupDto>> GetPermissionGroups();
        Task<AkPermissionGroups> InsertPermissionGroup(AkPermissionGroups permissionGroup);
        Task<AkPermissionGroups> UpdatePermissionGroup(AkPermissionGroups permissionGroup);
        Task<bool> HasAnyPermissionGroup(int groupId);
        Task RemovePermissionGroup(AkPermissionGroups group);
        #endregion

        #region Patients
        Task<IEnumerable<PatientDto>> GetPatients(PatientFindRequest req);
        int GetAllPatientsCount(PatientFindRequest req);
        Task<PatientDto> GetPatient(int patientId);
        Task<PatientDto?> GetPatientByMobile(string patientMobile);
        Task<PatientDto?> GetPatientByNationalCode(string patientNationalCode);
        Task<IEnumerable<PatientFindDto>> GetPatientsForSearch();
        Task<Dictionary<string, string>> GetPatientMobiles();
        Task<IEnumerable<string>> GetPatientNationalCodes();
        Task<Dictionary<string, string>> GetMobileNationalCodes();
        Task<int> GetLatestPatientUId();
        Task<AkPatients> InsertPatient(AkPatients patient);
        Task<AkPatients> UpdatePatient(AkPatients patient);
        Task<IEnumerable<TurnDto>> GetPatientTurns(int id);
        Task<IEnumerable<SurgeryDto>> GetPatientSurgeries(int id);
        bool PatientHasSurgery(int id);
        #endregion

        #region Turns
        Task<List<TurnDto>> GetTurns(TurnFindRequest req);
        int GetAllTurnsCount(TurnFindRequest req);
        List<int> GetTurnPatients(TurnFindRequest req);
        Task<List<AkTurns>> GetTurns(DateTime dt);
        Task<TurnDto> GetTurn(int turnId);
        Task<AkTurns> InsertTurn(AkTurns turn);
        Task<AkTurns> UpdateTurn(AkTurns turn);
        Task UpdateTurns(IEnumerable<AkTurns> enumerable);
        Task<bool> CanTurnDeleted(int turnId);
        Task DeleteTurn(int turnId);
        Task SetExpireTurns();
        Task<int> GetUncomingTurnsCount(int patientId);
        Task<bool> HasPatientTurnInDate(int patientId, DateTime date, int sectionId, int doctorId);
        Task<bool> HasPatientSkinTurnInDate(int patientId, DateTime date);
        Task<List<AkSkinTurnConsumes>> GetSkinConsumes(int id);
        Task<List<TurnDto>> GetFinancialTurns(IEnumerable<TurnDto> turns);
        Task<List<TurnDto>> SetPrice(IEnumerable<TurnDto> turns);
        void CorrectTurnTypes();
        #endregion

        #region Post-ups
        Task<List<TurnDto>> GetPostUps(int surgeryId);
        Task<List<PostUpDto>> GetPostUpDetails(int surgeryId);
        Task<string> GetPostupStatus(int surgeryId);
        Task<AkPostupCheckList?> GetPostupCheckList(int turnId);
        Task<AkPostupCheckList> UpdateOrInsertPostupCheckList(AkPostupCheckList preCheckList);
        Task<bool> HasPostupInDate(int patientId, DateTime date, int doctorId);
        Task<bool> SurgeryHasPostup(int id);
        Task SendPostUpsFromTurns();
        #endregion

        #region Surgeries
        Task<IEnumerable<SurgeryDto>> GetSurgeries(TurnFindRequest req);
        int GetAllSurgeriesCount(TurnFindRequest req);
        List<int> GetSurgeryPatients(TurnFindRequest req);
        Task<List<AkSurgery>> GetSurgeries(DateTime dt);
        Task<SurgeryDto> GetFullSurgery(int surgeryId);
        Task<AkSurgery> GetSurgery(int refSurgeryId);
        Task<AkSurgery> InsertSurgery(AkSurgery surgery);
        Task<AkSurgery> UpdateSurgery(AkSurgery surgery);
        Task<bool> HasSurgery(int id);
        Task<bool> HasPatientSurgeryInDate(int patientId, DateTime dt);
        Task<bool> CanSurgeryDeleted(int surgeryId);
        Task DeleteSurgery(int surgeryId);
        Task<bool> HasCompleteReceives(int id);
        Task<List<AkSurgeryServices>> GetSurgeryServices(IEnumerable<int> surgeryIds);
        Task<List<AkSurgeryReceives>> GetSurgeryReceives(IEnumerable<int> surgeryIds);
        Task<IEnumerable<SurgeryReceiveDto>> GetSurgeryReceives(int surgeryId);
        Task<AkSurgeryReceives> AddSurgeryReceive(AkSurgeryReceives pledge);
        Task<AkSurgeryReceives> UpdateSurgeryReceive(AkSurgeryReceives receive);
        Task RemoveSurgeryReceive(AkSurgeryReceives receive);
        Task<List<AkPreSurgeryTasks>> GetPreSurgeryReceives(int surgeryId);
        Task<List<PreSurgeryTaskDto>> GetPreSurgeryTasks(PreSurgeryFindRequest req);
        Task<IEnumerable<PreTaskDto>> GetSurgeryPreTasks(int id);
        Task<AkPreSurgeryTasks> InsertPreSurgeryTask(AkPreSurgeryTasks task);
        Task<AkPreSurgeryTasks> UpdatePreSurgeryTask(AkPreSurgeryTasks preSurgeryTask);
        Task RemovePreTask(AkPreSurgeryTasks preTask);
        Task<AkSurgeryReport> GetSurgeryReport(int surgeryId);
        Task<AkSurgeryReport> UpdateOrInsertSurgeryReport(AkSurgeryReport preReport);
        Task<IEnumerable<DoctorSurgeryReportDto>> GetDoctorSurgeryReport(TurnFindRequest req);
        #endregion

        #region Counters
        Task<List<PersonelCounterDto>> GetCounters(CounterFindRequest req);
        int GetAllCountersCount(CounterFindRequest req);
        Task<IEnumerable<PersonelCounterDto>> GetPersonelCounterAsync(CounterFindRequest req);
        Task<AkTurnReports> InsertTurnReport(AkTurnReports report);
        Task<AkTurnReports> UpdateCounter(AkTurnReports report);
        Task SendCounterTurns(IEnumerable<int> turnIds);
        Task<List<SurgeryCounterDto>> GetSurgeryCounters(CounterFindRequest req);
        int GetAllSurgeryCountersCount(CounterFindRequest req);
        Task<IEnumerable<SurgeryCounterDto>> CounterList(CounterFindRequest req);
        Task<AkSurgeryCounters> InsertSurgeryCounter(AkSurgeryCounters counter);
        Task<AkSurgeryCounters> UpdateSurgeryCounter(AkSurgeryCounters counter);
        #endregion
    }
}
