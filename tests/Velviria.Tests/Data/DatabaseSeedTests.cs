using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Data;

public class DatabaseSeedTests
{
    [Fact]
    public void Seeding_a_new_company_fills_every_table_once()
    {
        using var db = new TestDb();
        db.Get<DbInitializer>().SeedData();

        var c = db.NewContext();
        Assert.Equal(new[] { "Avarez", "CheckInventory", "Tax" },
            c.Set<MainSettings>().Where(a => a.SettingScope == SettingScopes.Application).Select(a => a.Key).OrderBy(a => a).ToArray());
        Assert.True(c.AccAccounts.Count() > 100);
        var admin = c.MainUsers.Include(a => a.Role).ThenInclude(a => a.RolePermissions).Single();
        Assert.True(admin.IsSuperAdmin);
        Assert.Equal(c.MainPermissions.Count(), admin.Role.RolePermissions.Count);
        Assert.Single(c.TrUnits.Where(a => a.IsRoot));
        Assert.Single(c.FloatPersons.Where(a => a.FloatItem.Name == "سیستم"));
        Assert.True(c.MainProviences.Any() && c.MainCities.Any());
        Assert.True(c.SalRoles.Any());
        Assert.Single(c.MainSaleMali);

        var counts = Counts(c);
        db.Get<DbInitializer>().SeedData();
        Assert.Equal(counts, Counts(db.NewContext()));
    }

    [Fact]
    public void Cashier_seats_are_made_ten_per_warehouse()
    {
        using var db = new TestDb();
        db.Context.TrWarehouses.AddRange(new TrWarehouses { Name = "A" }, new TrWarehouses { Name = "B" });
        db.Context.SaveChanges();
        db.Get<DbInitializer>().SeedData();

        var seats = db.NewContext().TrCashierChairs.ToList();
        Assert.Equal(20, seats.Count);
        Assert.All(seats.GroupBy(a => a.WarehouseId), g => Assert.Equal(Enumerable.Range(1, 10), g.Select(a => a.Num).OrderBy(a => a)));
    }

    [Fact]
    public void A_restricted_parent_cannot_be_deleted_while_it_has_children()
    {
        using var db = new TestDb();
        db.Get<DbInitializer>().SeedData();
        var c = db.NewContext();
        var province = c.MainProviences.First(a => a.Cities.Any());
        c.MainProviences.Remove(province);
        Assert.ThrowsAny<DbUpdateException>(() => c.SaveChanges());
    }

    private static int[] Counts(DatabaseContext c) => new[]
    {
        c.Set<MainSettings>().Count(), c.AccAccounts.Count(), c.MainPermissions.Count(), c.MainUsers.Count(), c.MainRoles.Count(),
        c.TrUnits.Count(), c.FloatPersons.Count(), c.MainProviences.Count(), c.MainCities.Count(), c.SalRoles.Count(), c.MainSaleMali.Count()
    };
}
