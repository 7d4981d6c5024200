using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Caldalin.Models.Repository;
using Velviria.Projects.Caldalin.Models.Repository.Contracts;
using Velviria.Projects.Caldalin.Models.Service;
using Velviria.Projects.Caldalin.Models.Service.Contracts;
using Xunit;

namespace Velviria.Tests.Caldalin;

// ConstValues (user, fiscal year) is static, so these tests run one at a time.
[Collection("ConstValues")]
public sealed class ChargeTests : IDisposable
{
    private readonly TestDb db = new(s =>
    {
        TestDb.AddShared(s);
        s.AddScoped<ICaldalinRepository, CaldalinRepository>();
        s.AddScoped<ICaldalinService, CaldalinService>();
    });
    private readonly MainUsers user = new() { Name = "admin" };
    private readonly MainSaleMali year = new() { UID = 1403, Desc = "1403" };
    private readonly FloatGroups blockA = new() { Name = "بلوک A", FloatType = FloatTypes.Person };
    private readonly FloatGroups blockB = new() { Name = "بلوک B", FloatType = FloatTypes.Person };
    private readonly AccAccounts residents = new() { Code = "1301", Desc = "ساکنین" };
    private readonly AccAccounts chargeIncome = new() { Code = "6101", Desc = "درآمد شارژ" };

    public ChargeTests()
    {
        db.Context.AddRange(user, year, blockA, blockB, residents, chargeIncome);
        db.Context.SaveChanges();
        ConstValues.User = user;
        ConstValues.SaleMali = year;
    }

    private ICaldalinService Service => db.Get<ICaldalinService>();

    private CaldalinPersons Unit(string name, FloatGroups group, decimal meter, string unitNo)
    {
        var unit = new CaldalinPersons
        {
            Meter = meter, UnitNo = unitNo,
            Person = new FloatPersons { Mobile = "0912", FloatItem = new FloatItems { Name = name, FloatType = FloatTypes.Person, ItemGroups = [new() { FloatGroup = group }] } }
        };
        db.Context.Add(unit);
        db.Context.SaveChanges();
        return unit;
    }

    /// <summary>As the charge dialog submits it: the group's units are charged area times unit price, after its voucher is posted.</summary>
    private async Task<CaldalinCharge> Charge(FloatGroups group, decimal unitPrice, DateTime date)
    {
        var persons = (await Service.GetPersons()).Where(a => a.Person.FloatItem.ItemGroups.Any(x => x.FloatGroupId == group.Id)).ToList();
        var total = persons.Sum(a => a.Meter) * unitPrice;
        var accounts = db.Get<ISharedAccountService>();
        var doc = new AccDocs { Cat = DocCats.Normal, DocDate = date, SaleMaliId = ConstValues.SaleMali.Id, UId = accounts.GetLatestDocUId() + 1, UserId = ConstValues.User.Id };
        doc = accounts.AddDoc(doc);
        return await Service.AddCharge(new CaldalinCharge
        {
            SaleMaliId = ConstValues.SaleMali.Id, DocId = doc.Id, BedAccountId = residents.Id, BesAccountId = chargeIncome.Id, FloatGroupId = group.Id,
            TotalMeters = persons.Sum(a => a.Meter), UnitPrice = unitPrice, TotalPrice = total, UserId = ConstValues.User.Id, Date = date, Desc = "شارژ",
            Persons = persons.Select(a => new CaldalinChargePersons { FloatItemId = a.Person.FloatItemId }).ToList()
        });
    }

    [Fact]
    public async Task The_units_are_listed_with_their_residents_and_groups()
    {
        Unit("علی", blockA, 85.25m, "1");
        Unit("رضا", blockB, 120, "2");

        var units = await Service.GetPersons();

        Assert.Equal([("علی", 85.25m, "1", "بلوک A"), ("رضا", 120m, "2", "بلوک B")],
            units.Select(a => (a.Person.FloatItem.Name, a.Meter, a.UnitNo, a.Person.FloatItem.ItemGroups.Single().FloatGroup.Name)));
    }

    [Fact]
    public async Task A_charge_books_the_groups_units_and_is_listed_for_its_fiscal_year_only()
    {
        Unit("علی", blockA, 80, "1");
        Unit("رضا", blockA, 120, "2");
        Unit("سارا", blockB, 100, "3");

        var charge = await Charge(blockA, 10_000, new DateTime(2024, 5, 1));

        var listed = Assert.Single(await Service.GetCharges());
        var stored = listed.CaldalinCharge;
        Assert.Equal((charge.Id, 200m, 2_000_000m, "بلوک A", "ساکنین", "درآمد شارژ"), (stored.Id, stored.TotalMeters, stored.TotalPrice, stored.FloatGroup.Name, stored.BedAccount.Desc, stored.BesAccount.Desc));
        Assert.Equal(["علی", "رضا"], stored.Persons.Select(a => a.FloatItem.Name));
        Assert.Equal(1, stored.Doc.UId);

        ConstValues.SaleMali = new MainSaleMali { Id = year.Id + 1 };
        Assert.Empty(await Service.GetCharges());
    }

    [Fact]
    public async Task Removing_a_charge_removes_it_and_its_units_but_leaves_its_voucher()
    {
        Unit("علی", blockA, 80, "1");
        var charge = await Charge(blockA, 10_000, new DateTime(2024, 5, 1));

        await Service.RemoveCharge((await Service.GetCharges()).Single().CaldalinCharge);

        using var read = db.NewContext();
        Assert.Equal((0, 0, 1), (await read.CaldalinCharges.CountAsync(), await read.CaldalinChargePersons.CountAsync(), await read.AccDocs.CountAsync(a => a.Id == charge.DocId)));
    }

    public void Dispose() => db.Dispose();
}
