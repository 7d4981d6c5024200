using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Salary.Data.Repository;
using Velviria.Modules.Salary.Data.Repository.Contracts;
using Velviria.Modules.Salary.Data.Service;
using Velviria.Modules.Salary.Data.Service.Contracts;

namespace Velviria.Tests.Salary;

/// <summary>The salary repository and service over the test database, with one role, workplace,
/// workshop, ruling and shift to hang personnel and contracts on.</summary>
public sealed class SalaryDb : IDisposable
{
    public TestDb Db { get; } = new(s => s
        .AddScoped<ISalaryRepository, SalaryRepository>()
        .AddScoped<ISalaryService, SalaryService>());
    public ISalaryService Service => Db.Get<ISalaryService>();
    public SalRoles Role = new() { Name = "کارگر" };
    public SalWorkPlaces Place = new() { Name = "کارخانه" };
    public SalWorkshops Shop = new() { Name = "کارگاه ۱" };
    public SalRulings Ruling = new() { UId = 1, Name = "حکم ۱۴۰۳", SalDef = new SalDefs { BaseMonthlySalary = 30_000_000, DailyPerf = 8 } };
    public SalShift Shift = new() { UId = 1, Name = "صبح", WorkingDays = WorkingDays.Saturday | WorkingDays.Sunday };

    public SalaryDb()
    {
        var user = new MainUsers { Name = "admin" };
        Db.Context.AddRange(user, Role, Place, Shop, Ruling, Shift);
        Db.Context.SaveChanges();
        ConstValues.User = user;
    }

    public SalPersonels Personel(string name)
    {
        var personel = new SalPersonels { SalRole = Role, WorkPlace = Place, Workshop = Shop, FatherName = "-" };
        Db.Context.Add(new FloatPersons { FloatItem = new FloatItems { Name = name, FloatType = FloatTypes.Person }, Personels = [personel] });
        Db.Context.SaveChanges();
        return personel;
    }

    public SalContracts Contract(SalPersonels personel, string code, DateTime from, DateTime until) => Service.InsertPersonelContract(new SalContracts
    {
        Code = code, FromDate = from, UntilDate = until, PersonelId = personel.Id, Ruling = Ruling, RulingId = Ruling.Id,
        Shift = Shift, ShiftId = Shift.Id, SalDef = new SalDefs { BaseMonthlySalary = 30_000_000, DailyPerf = 8 }
    });

    /// <summary>The service over a new context, to read what was really stored.</summary>
    public ISalaryService Fresh() => new SalaryService(new SalaryRepository(Db.NewContext()));

    public void Dispose() => Db.Dispose();
}
