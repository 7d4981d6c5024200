using Velviria.Libs.Data.Shared.Repositories.User;
using Velviria.Libs.Data.Shared.Services.User;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Shared;

[Collection("ConstValues")]
public class SharedUserServiceTests
{
    [Fact]
    public async Task The_login_screen_lists_the_users_with_their_roles_and_every_fiscal_year()
    {
        using var db = new SharedDb();
        var service = db.Get<ISharedUserService>();
        var role = service.InsertRole(new MainRoles { Name = "صندوقدار" });
        service.InsertUser(new MainUsers { Name = "مریم", Password = 1234, Role = role });

        var added = service.InsertSaleMali(new MainSaleMali { Desc = "1404", From = new DateTime(2025, 3, 21), Until = new DateTime(2026, 3, 20) });

        Assert.Equal((ResponseStatus.Success, 2), (added.Status, added.Payload.UID));
        var fresh = new SharedUserService(new SharedUserRepository(db.NewContext()));
        Assert.Equal(["1403", "1404"], (await fresh.GetSaleMalis()).Select(a => a.Desc).OrderBy(a => a));
        var users = (await fresh.GetUsers()).ToList();
        Assert.Equal(["admin", "مریم"], users.Select(a => a.Name));
        Assert.Equal("صندوقدار", users.Single(a => a.Name == "مریم").Role.Name);
    }

    [Fact]
    public async Task Changed_settings_are_read_back_by_another_screen()
    {
        using var db = new SharedDb();
        db.Save(new MainSettings { Key = "Tax", SettingScope = SettingScopes.Application, DecimalValue = 9 });
        var service = db.Get<ISharedUserService>();

        var settings = (await service.GetSettings()).ToList();
        settings.Single(a => a.Key == "Tax").DecimalValue = 10;
        await service.UpdateSettings(settings);

        var fresh = new SharedUserService(new SharedUserRepository(db.NewContext()));
        Assert.Equal(10, (await fresh.GetSettings()).Single(a => a.Key == "Tax").DecimalValue);
    }

    [Fact]
    public void A_cashiers_settings_are_added_once_and_then_edited_in_place()
    {
        using var db = new SharedDb();
        var service = db.Get<ISharedUserService>();

        var settings = service.UpdateUserCashierSettings(new TrUserCashierSettings { UserId = db.User.Id, WarehouseId = db.Warehouse.Id });
        settings.FloatItemId = db.Ali.Id;
        service.UpdateUserCashierSettings(settings);

        var stored = Assert.Single(db.NewContext().TrUserCashierSettings);
        Assert.Equal((db.Warehouse.Id, db.Ali.Id), (stored.WarehouseId, stored.FloatItemId));
    }

    [Fact]
    public void A_fiscal_year_edited_away_from_the_context_that_read_it_is_saved()
    {
        using var db = new SharedDb();
        var service = new SharedUserService(new SharedUserRepository(db.NewContext()));

        var edited = new MainSaleMali { Id = db.SaleMali.Id, UID = 1, Desc = "1403 اصلاحی", From = db.SaleMali.From, Until = new DateTime(2025, 3, 19) };
        Assert.Equal(ResponseStatus.Success, service.UpdateSaleMali(edited).Status);

        var stored = Assert.Single(db.NewContext().MainSaleMali);
        Assert.Equal(("1403 اصلاحی", new DateTime(2025, 3, 19)), (stored.Desc, stored.Until));
    }

    [Theory]
    [InlineData(" ", "2025-03-21", "2026-03-20", "نام سال مالی نمی تواند خالی باشد")]
    [InlineData("1404", "2026-03-21", "2025-03-20", "تاریخ شروع سال مالی نمی تواند بعد از تاریخ پایان آن باشد")]
    public void A_fiscal_year_without_a_name_or_ending_before_it_starts_is_refused(string name, string from, string until, string message)
    {
        using var db = new SharedDb();

        var response = db.Get<ISharedUserService>().InsertSaleMali(new MainSaleMali { Desc = name, From = DateTime.Parse(from), Until = DateTime.Parse(until) });

        Assert.Equal((ResponseStatus.Error, message), (response.Status, response.Message));
        Assert.Single(db.NewContext().MainSaleMali);
    }
}
