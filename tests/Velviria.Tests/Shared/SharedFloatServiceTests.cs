using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Shared;

[Collection("ConstValues")]
public class SharedFloatServiceTests
{
    [Fact]
    public async Task A_new_person_takes_the_next_code_and_is_found_by_its_group()
    {
        using var db = new SharedDb();
        var service = db.Get<ISharedFloatService>();

        var person = await service.InsertPerson(new FloatPersons { FloatItem = new FloatItems { Name = "رضا", FloatType = FloatTypes.Person }, Mobile = "09120000000" }, db.Group.Id);

        Assert.Equal(1, person.UId);
        var listed = Assert.Single(await service.GetFloatItemGroups(FloatTypes.Person));
        Assert.Equal((db.Group.Id, person.FloatItemId), (listed.FloatGroup.Id, listed.FloatItem.Id));
        Assert.Equal("09120000000", (await service.GetPerson(person.FloatItemId)).Mobile);
    }

    [Fact]
    public async Task A_float_remain_is_debits_minus_credits_of_the_asked_group_only()
    {
        using var db = new SharedDb();
        var account = db.Account("1301", "حساب های دریافتنی");
        var otherGroup = db.Save(new FloatGroups { Name = "تامین کنندگان", FloatType = FloatTypes.Person });
        var reza = db.Save(new FloatItems { Name = "رضا", FloatType = FloatTypes.Person });
        db.Save(new AccDocs
        {
            UId = 1, DocDate = new DateTime(2024, 5, 1), SaleMaliId = db.SaleMali.Id, UserId = db.User.Id,
            Children =
            [
                Line(account, ArticleNature.Bedehkar, 1000, db.Ali, db.Group),
                Line(account, ArticleNature.Bestankar, 400, db.Ali, db.Group),
                Line(account, ArticleNature.Bedehkar, 50, reza, otherGroup)
            ]
        });

        var remains = await db.Get<ISharedFloatService>().GetFloatRemains(new FloatRequest { FloatGroupId = db.Group.Id });

        Assert.Equal(new Dictionary<int, decimal> { [db.Ali.Id] = 600 }, remains);
    }

    [Fact]
    public void Float_items_asked_for_by_type_are_of_that_type_only()
    {
        using var db = new SharedDb();
        var project = db.Save(new FloatItems { Name = "پروژه شمال", FloatType = FloatTypes.Project });

        var service = db.Get<ISharedFloatService>();

        Assert.Equal([project.Id], service.GetFloatItems(FloatTypes.Project).Select(a => a.Id));
        Assert.Equal([db.Ali.Id, project.Id], service.GetFloatItems(null).Select(a => a.Id).OrderBy(a => a));
    }

    [Fact]
    public void The_cashier_falls_back_to_the_seeded_system_person()
    {
        using var db = new SharedDb();
        db.Get<DbInitializer>().SeedData();

        Assert.Equal("سیستم", db.Get<ISharedFloatService>().GetSystemPerson().FloatItem.Name);
    }

    private static AccDocArticles Line(AccAccounts account, ArticleNature type, decimal amount, FloatItems item, FloatGroups group) => new()
    {
        AccountId = account.Id, Type = type, Amount = amount,
        FloatDocArticles = [new FloatDocArticles { FloatItemId = item.Id, FloatGroupId = group.Id }]
    };
}
