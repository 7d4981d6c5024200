using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Repository.Contracts;

namespace Velviria.Tests.Solratix;

/// <summary>
/// The shared TestDb (the program's DatabaseContext over in-memory SQLite) with the clinic
/// repository registered over it, and a few seed helpers. The Dapper connection is left empty:
/// the repository's T-SQL paths are not run here.
/// </summary>
public sealed class SolratixDb : IDisposable
{
    private readonly TestDb db = new(s => s.AddSingleton(TestDb.NoDapper).AddScoped<ISolratixRepo, SolratixRepo>());
    private readonly List<DatabaseContext> contexts = [];
    public DatabaseContext Context => db.Context;
    public ISolratixRepo Repo { get; }
    public MainUsers User { get; }

    public SolratixDb()
    {
        User = new MainUsers { Name = "پذیرش" };
        Context.MainUsers.Add(User);
        Context.SaveChanges();
        ConstValues.User = User;
        Repo = db.Get<ISolratixRepo>();
    }

    /// <summary>A fresh context on the same database, to read what was really stored.</summary>
    public DatabaseContext NewContext()
    {
        var context = db.NewContext();
        contexts.Add(context);
        return context;
    }

    /// <summary>A repository over a fresh context, as another screen of the program would read.</summary>
    public ISolratixRepo Fresh() => new SolratixRepo(NewContext(), TestDb.NoDapper);

    public async Task<AkServices> Service(string name, AkCategories category = AkCategories.Visit, decimal price = 100)
    {
        var section = await Context.AkServiceSections.FirstOrDefaultAsync(a => a.Category == category)
                      ?? await Repo.InsertSection(new AkServiceSections { Name = category + " section", Category = category });
        return await Repo.InsertService(new AkServices { UId = await Repo.GetLatestServiceUId(), Name = name, Section = section, BasePrice = price });
    }

    public async Task<AkDoctors> Doctor(string name = "Dr A") =>
        await Repo.InsertDoctor(new AkDoctors { UId = await Repo.GetLatestDoctorUId(), Name = name });

    public async Task<AkPatients> Patient(string name = "Sara", string mobile = "09120000001", string nationalCode = "0012345678") =>
        await Repo.InsertPatient(new AkPatients { UId = await Repo.GetLatestPatientUId(), Name = name, LastName = "Karimi", Mobile = mobile, NationalCode = nationalCode, Phone = "" });

    public async Task<AkPersonels> Personel(MainUsers user, bool isManager = false, AkPermissions permissions = AkPermissions.TURN_LIST)
    {
        var group = await Repo.InsertPermissionGroup(new AkPermissionGroups { Name = "group " + user.Name, Permissions = permissions });
        var position = await Repo.GetPosition(AkUnits.Reception, "Receptionist") ?? await Repo.InsertPosition(AkUnits.Reception, "Receptionist");
        return await Repo.InsertPersonel(new AkPersonels { UId = await Repo.GetLatestPersonelUId(), User = user, UserId = user.Id, Position = position, PermissionGroup = group, IsManager = isManager });
    }

    public async Task<MainUsers> NewUser(string name)
    {
        var user = new MainUsers { Name = name };
        Context.MainUsers.Add(user);
        await Context.SaveChangesAsync();
        return user;
    }

    public async Task<AkTurns> Turn(AkPatients patient, AkDoctors doctor, AkServices service, DateTime date,
        AkTurnTypes type = AkTurnTypes.Header, AkTurnStatuses status = AkTurnStatuses.None, params AkTurnReceives[] receives) =>
        await Repo.InsertTurn(new AkTurns
        {
            Patient = patient, Doctor = doctor, UserId = User.Id, Date = date, TurnType = type, TurnStatus = status,
            Services = [new AkTurnServices { ServiceId = service.Id, Price = service.BasePrice }],
            Descs = [], Receives = [.. receives]
        });

    public AkTurnReceives Receive(decimal amount, CheckoutTypes type) =>
        new() { Amount = amount, CheckoutType = type, Date = DateTime.Now, UserId = User.Id };

    public async Task<AkClinics> Clinic() =>
        await Repo.InsertClinic(new AkClinics { UId = await Repo.GetLatestClinicUId(), Name = "Main clinic" });

    public void Dispose()
    {
        contexts.ForEach(a => a.Dispose());
        db.Dispose();
    }
}
