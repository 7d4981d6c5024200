using System.Collections.Specialized;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Repositories.User;
using Velviria.Libs.Data.Shared.Repositories.User.Contracts;
using Velviria.Libs.Data.Shared.Services.User;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Org.Entities;
using Velviria.Modules.Shared.Data.Repository;
using Velviria.Modules.Shared.Data.Repository.Contracts;
using Xunit;

namespace Velviria.Tests.Launcher;

// The launcher's start as App.RegisterTypes and MainWindowViewModel wire it: the organizations
// database before a company is chosen, then the company's services (Velviria.Libs.Data.DI, here
// TestDb, and Velviria.Libs.Data.Shared.DI) with DbInitializer.SeedData; the dialogs after the
// login save as the logged-in user (ConstValues.User, set by the shell).
[Collection("ConstValues")]
public class LauncherStartTests
{
    private static TestDb StartedCompany()
    {
        var db = new TestDb(s => Velviria.Libs.Data.Shared.DI.RegsiterData(s));
        db.Get<DbInitializer>().SeedData();
        ConstValues.User = db.NewContext().MainUsers.Single();
        return db;
    }

    [Fact]
    public async Task The_company_dialog_lists_the_organizations_and_the_start_finds_the_chosen_ones_database()
    {
        using var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        var options = new DbContextOptionsBuilder<OrgDataContext>().UseSqlite(connection).Options;
        using (var c = new OrgDataContext(options))
        {
            c.Database.EnsureCreated();
            c.Organizations.Add(new Organizations { Id = 2, Name = "شعبه دو", DbName = "Velviria-2" });
            c.SaveChanges();
        }
        var services = new ServiceCollection();
        services.AddScoped(_ => new OrgDataContext(options));
        services.AddScoped<IOrgRepository, OrgRepository>();
        var orgRepo = services.BuildServiceProvider().GetRequiredService<IOrgRepository>();

        var organizations = (await orgRepo.GetOrganizations()).ToList();

        Assert.Equal([(1, "نمونه", "Velviria"), (2, "شعبه دو", "Velviria-2")], organizations.Select(a => (a.Id, a.Name, a.DbName)));
        var chosen = organizations[1];
        Assert.Equal("Velviria-2", (await orgRepo.GetOrganizations()).First(a => a.Id == chosen.Id).DbName);
    }

    [Fact]
    public void The_login_offers_the_seeded_admin_whose_role_carries_every_permission_and_the_fiscal_years()
    {
        using var db = StartedCompany();
        var userRepo = db.Get<ISharedUserRepository>();

        var admin = Assert.Single(userRepo.GetUsers());
        var saleMali = Assert.Single(userRepo.GetSaleMalis());

        // The login dialog's rule: the password must equal the stored one, and a fiscal year be chosen.
        Assert.Equal((1, true, "1401"), (admin.Password, admin.IsSuperAdmin, saleMali.Desc));
        // What the shell keeps as ConstValues.Permissions for its menu checks.
        var permissions = admin.Role?.RolePermissions?.Select(a => a.Permission).Select(a => a.PermissionEnum).ToList();
        Assert.Equal(db.NewContext().MainPermissions.Count(), permissions.Count);
        Assert.Contains(PermissionEnums.DefineAccounts, permissions);
        // The menu's check for "گزارش فروش خالص" (PoorSellReportView).
        Assert.Contains(PermissionEnums.PoorSaleReport, permissions);
    }

    [Fact]
    public async Task A_fiscal_year_is_added_and_then_edited_in_the_fiscal_year_dialog()
    {
        using var db = StartedCompany();
        var service = db.Get<ISharedUserService>();

        var added = service.InsertSaleMali(new MainSaleMali { Desc = "1404", From = new DateTime(2025, 3, 21), Until = new DateTime(2026, 3, 20) });
        Assert.Equal(ResponseStatus.Success, added.Status);

        // The dialog edits the listed (tracked) year, then saves it.
        var listed = (await service.GetSaleMalis()).Single(a => a.Desc == "1401");
        listed.Desc = "1401 اصلاحی";
        listed.Until = new DateTime(2023, 3, 21);
        Assert.Equal(ResponseStatus.Success, service.UpdateSaleMali(listed).Status);

        var stored = db.NewContext().MainSaleMali.OrderBy(a => a.UID).ToList();
        Assert.Equal([(1, "1401 اصلاحی", new DateTime(2023, 3, 21)), (2, "1404", new DateTime(2026, 3, 20))],
            stored.Select(a => (a.UID, a.Desc, a.Until.Value)));
    }

    [Fact]
    public async Task A_role_is_added_with_chosen_permissions_then_edited_and_its_user_gets_the_new_ones()
    {
        using var db = StartedCompany();
        var service = db.Get<ISharedUserService>();
        var permissions = service.GetPermissions().ToList();
        List<MainRolePermissions> Selected(params PermissionEnums[] chosen)
            => permissions.Where(a => chosen.Contains(a.Permission.PermissionEnum)).Select(a => new MainRolePermissions { Permission = a.Permission }).ToList();

        var role = service.InsertRole(new MainRoles { Name = "حسابدار", RolePermissions = Selected(PermissionEnums.NewAcc, PermissionEnums.EditAcc), BuyCredit = 100 });
        service.InsertUser(new MainUsers { Name = "سارا", Password = 12, Role = role });

        role = service.GetRoles().Single(a => a.Name == "حسابدار");
        role.RolePermissions = Selected(PermissionEnums.ListAcc);
        role.BuyCredit = 200;
        service.UpdateRole(role);

        var user = (await new SharedUserService(new SharedUserRepository(db.NewContext())).GetUsers()).Single(a => a.Name == "سارا");
        Assert.Equal(200, user.Role.BuyCredit);
        Assert.Equal([PermissionEnums.ListAcc], user.Role.RolePermissions.Select(a => a.Permission.PermissionEnum));
    }

    [Fact]
    public async Task The_settings_dialog_changes_a_setting_and_adds_the_tax_of_a_fiscal_year()
    {
        using var db = StartedCompany();
        var service = db.Get<ISharedUserService>();
        var saleMali = (await service.GetSaleMalis()).Single();

        var settings = (await service.GetSettings()).ToList();
        settings.Single(a => a.Key == "CheckInventory").BoolValue = true;
        settings.Add(new MainSettings { Key = "Tax", DecimalValue = 10m / 100, SaleMaliId = saleMali.Id });
        await service.UpdateSettings(settings);

        var stored = db.NewContext().MainSettings.ToList();
        Assert.True(stored.Single(a => a.Key == "CheckInventory").BoolValue);
        Assert.Equal(0.1m, stored.Single(a => a.Key == "Tax" && a.SaleMaliId == saleMali.Id).DecimalValue);
    }

    [Fact]
    public void A_server_company_database_logs_in_with_the_user_and_password_of_the_settings()
    {
        var services = new ServiceCollection();
        Velviria.Libs.Data.DI.RegsiterData(services, new NameValueCollection { ["IsServer"] = "true", ["ServerDbUser"] = "velviria", ["ServerDbPassword"] = "pass-1" }, 1, "Velviria-2");
        using var scope = services.BuildServiceProvider().CreateScope();

        var connection = new SqlConnectionStringBuilder(scope.ServiceProvider.GetRequiredService<DatabaseContext>().Database.GetConnectionString());

        Assert.Equal(("Velviria-2", "velviria", "pass-1"), (connection.InitialCatalog, connection.UserID, connection.Password));
    }
}
